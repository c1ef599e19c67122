/*
 * Scripts a tutorial that leads the player from the builder HUD into a battle and waits until a
 * battle is won. Configure queues steps on the base tutorial's timeline, and they run in the order
 * they are added. Custom steps read State (WIN_BATTLE_1, 2 or 3) to choose HUD permissions,
 * mission graphics and analytics events. Each wait-for-event step is paired with a Subscribe
 * method that attaches a handler, and every handler moves the timeline on by calling
 * TutorialManager.NextStep on _timeline. The getter methods are passed as delegates, so the UI
 * views are looked up only when a step runs.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using System;
using UnityEngine;
using UnityEngine.UI;
using TutorialState = ClashOfClickers.Documents.User.TutorialState;

namespace ClashOfClickers.Tutorial
{
    public class WinBattleTutorial : CocTutorial
    {
        public WinBattleTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        {

        }

        /// <summary>
        /// Conditions inside the AddSteps_Custom delegates read State when the step runs. The if
        /// around the prefight block reads State while the list is being built, so it decides
        /// whether those steps exist at all.
        /// </summary>
        protected override void Configure()
        {

            // Both waits come before the custom step because that step uses
            // BuilderHUDFreemiumBarScreenController.ScreenController, which has then been loaded
            // and has begun its transition.
            AddSteps_WaitScreenLoaded<ClashOfClickers.UI.BuilderHUDFreemiumBarScreenController>();
            AddSteps_WaitTransitionBegin<ClashOfClickers.UI.BuilderHUDFreemiumBarScreenController>();

            AddSteps_Custom(delegate (object a)
            {
                // Sets the freemium bar's sorting order to 81 in every state; each branch then
                // picks which HUD parts are shown and which menu buttons and building generation
                // are allowed. Later states unlock more flags: WIN_BATTLE_1 passes false for all
                // five menu buttons, while WIN_BATTLE_3 allows three of the five.
                CocScreenManager.Instance.ChangeScreenSortingOrder(BuilderHUDFreemiumBarScreenController.ScreenController, 81);

                if (State == TutorialState.WIN_BATTLE_1)
                {
                    BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsOnly(true);
                    ConfigAllowHudMenuButtons(false, false, false, false, false);
                    ConfigAllowGenerateOnBuildings(true, false, false, true);

                    // The mission text is the same in all three states; the counter starts at
                    // "0/1" and is set to "1/1" by AddSteps_CompleteMission near the end.
                    _screenController.InitTutorialMissionGraphic(Singleton<TextsInGameData>.Instance.TUTORIAL_MISSION_WINBATTLE, "0/1");

                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("06", "Goto_Battle_1");
                }
                else if (State == TutorialState.WIN_BATTLE_2)
                {
                    BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true);
                    ConfigAllowHudMenuButtons(false, true, true, false, false);
                    ConfigAllowGenerateOnBuildings(true, true, false, true);

                    _screenController.InitTutorialMissionGraphic(Singleton<TextsInGameData>.Instance.TUTORIAL_MISSION_WINBATTLE, "0/1");

                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("21", "Goto_Battle_2");
                }
                else if (State == TutorialState.WIN_BATTLE_3)
                {
                    BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true);
                    ConfigAllowHudMenuButtons(false, true, true, true, false);
                    ConfigAllowGenerateOnBuildings(true, true, true, true);

                    _screenController.InitTutorialMissionGraphic(Singleton<TextsInGameData>.Instance.TUTORIAL_MISSION_WINBATTLE, "0/1");

                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("51", "Goto_Battle_4");
                }
            });

            AddSteps_ShowMission();

            // The Perfect variant is also given the fight button graphic's transform, and the
            // matching Perfect disable step below receives the same transform.
            AddSteps_PerfectMaskAndPointControlInput(GetHUDFightButton, _tutorialData.GetPointer(0), GetHUDFightButtonTransform);
            // The timeline pauses here until the player presses the HUD fight button.
            AddSteps_WaitInput(GetHUDFightButton);

            AddSteps_PerfectDisableMaskAndPointer(GetHUDFightButtonTransform);

            // Input stays locked from here until a later AddSteps_UnlockInput step.
            AddSteps_LockInput();

            // The prefight screen is walked through only in WIN_BATTLE_3. The view is darkened and
            // its buttons disabled, the timeline waits for OnPrefightActive, and then the player
            // is pointed at the fight button again using pointer 1.
            if (State == TutorialState.WIN_BATTLE_3)
            {
                AddSteps_WaitScreenLoaded<ClashOfClickers.UI.BuilderPrefightScreenController>();

                AddSteps_Custom(delegate (object a)
                {
                    BuilderPrefightScreenView view = BuilderPrefightScreenController.ScreenController.View as BuilderPrefightScreenView;
                    view.ShowBlackBackground();
                    view.DisableButtons();
                });

                AddSteps_WaitCustomEvent(SubscribeCustomEventPrefight);

                AddSteps_UnlockInput();

                AddSteps_MaskAndPointControlInput(GetHUDFightButton, _tutorialData.GetPointer(1));
                // Unlike the first wait on this button, this one also passes two analytics
                // strings.
                AddSteps_WaitInput(GetHUDFightButton, "52", "TBPreFight");

                AddSteps_DisableMaskAndPointer();

                AddSteps_LockInput();
            }

            AddSteps_HideMission();

            // Battle interaction stays blocked through the cloud transition and while the tap
            // pointer is set up. The second custom step below releases it, before input is
            // unlocked.
            AddSteps_Custom(delegate (object a)
            {
                GameBattleManager.Instance.BlockInteraction = true;
            });

            // Advances when GameBattleManager raises OnIniCloudsEnded.
            AddSteps_WaitCustomEvent(SubscribeCustomEventBattleTransitionEnd);

            AddSteps_Custom(delegate (object a)
            {
                if (State == TutorialState.WIN_BATTLE_1)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("07", "TS");
                }
                else if (State == TutorialState.WIN_BATTLE_2)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("22", "TS");
                }
                else if (State == TutorialState.WIN_BATTLE_3)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("53", "TS");
                }
            });

            // Pointer 2 uses the tap animation and points at the tutorial screen's TapHandPointTo
            // control rather than at a HUD control.
            AddSteps_PointControlInput(GetTutorialTapHandPointTo, _tutorialData.GetPointer(2), TutorialScreenView.PointerAnimationType.Tap);

            AddSteps_Custom(delegate (object a)
            {
                GameBattleManager.Instance.BlockInteraction = false;
            });

            AddSteps_UnlockInput();

            // OnTapToFightClicked is a static event on BattleHUDScreenController, so no screen
            // instance is needed to subscribe to it.
            AddSteps_WaitCustomEvent(SubscribeCustomEventBattleStartTap);

            AddSteps_DisableMaskAndPointer();

            // Only a won battle advances past this step; see OnBattleWinResultHandler.
            AddSteps_WaitCustomEvent(SubscribeCustomEventWinFirstBattle);

            AddSteps_ShowMission();

            AddSteps_CompleteMission("1/1");

            AddSteps_Custom(delegate (object a)
            {
                if (State == TutorialState.WIN_BATTLE_1)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("08", "WinBattle_1", true);
                }
                else if (State == TutorialState.WIN_BATTLE_2)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("23", "WinBattle_2", true);
                }
                else if (State == TutorialState.WIN_BATTLE_3)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("54", "WinBattle_4", true);
                }
            });
        }


        /// <summary>
        /// Each getter resolves the current view at call time. Because of the as cast, if the
        /// screen's view is of another type, view is null and reading the field throws
        /// NullReferenceException.
        /// </summary>
        private TaldeNor.UI.ControlInput GetHUDFightButton()
        {
            BuilderHUDScreenView view = BuilderHUDScreenController.ScreenController.View as BuilderHUDScreenView;
            return view.FightButton;
        }

        private UnityEngine.UI.Graphic GetHUDFightButtonGraphic()
        {
            BuilderHUDScreenView view = BuilderHUDScreenController.ScreenController.View as BuilderHUDScreenView;
            return view.FightButtonGraphic;
        }

        private Transform GetHUDFightButtonTransform()
        {
            BuilderHUDScreenView view = BuilderHUDScreenController.ScreenController.View as BuilderHUDScreenView;
            return view.FightButtonGraphic.transform;
        }

        private UnityEngine.UI.Graphic GetPrefightFocusOnStatsGraphic()
        {
            BuilderPrefightScreenView view = BuilderPrefightScreenController.ScreenController.View as BuilderPrefightScreenView;
            return view.FocusOnStats;
        }

        private TaldeNor.UI.ControlInput GetTutorialTapHandPointTo()
        {
            TutorialScreenView view = TutorialScreenController.ScreenController.View as TutorialScreenView;
            return view.TapHandPointTo;
        }

        /// <summary>
        /// Removing the handler before adding it keeps it attached at most once, even if subscribe
        /// is requested twice in a row. A false call detaches it. The three Subscribe methods below
        /// use the same pattern.
        /// </summary>
        private void SubscribeCustomEventPrefight(bool subscribe, object customData)
        {
            if (subscribe)
            {
                GameBuilderManager.Instance.OnPrefightActive -= OnPrefightActiveHandler;
                GameBuilderManager.Instance.OnPrefightActive += OnPrefightActiveHandler;
            }
            else
            {
                GameBuilderManager.Instance.OnPrefightActive -= OnPrefightActiveHandler;
            }
        }

        private void SubscribeCustomEventBattleTransitionEnd(bool subscribe, object customData)
        {
            if (subscribe)
            {
                GameBattleManager.Instance.OnIniCloudsEnded -= OnIniCloudsEndedHandler;
                GameBattleManager.Instance.OnIniCloudsEnded += OnIniCloudsEndedHandler;
            }
            else
            {
                GameBattleManager.Instance.OnIniCloudsEnded -= OnIniCloudsEndedHandler;
            }
        }

        private void SubscribeCustomEventBattleStartTap(bool subscribe, object customData)
        {
            if (subscribe)
            {
                BattleHUDScreenController.OnTapToFightClicked -= OnTapToFightClickedHandler;
                BattleHUDScreenController.OnTapToFightClicked += OnTapToFightClickedHandler;
            }
            else
            {
                BattleHUDScreenController.OnTapToFightClicked -= OnTapToFightClickedHandler;
            }
        }

        private void SubscribeCustomEventWinFirstBattle(bool subscribe, object customData)
        {
            if (subscribe)
            {
                GameBattleManager.Instance.OnBattleEndResult -= OnBattleWinResultHandler;
                GameBattleManager.Instance.OnBattleEndResult += OnBattleWinResultHandler;
            }
            else
            {
                GameBattleManager.Instance.OnBattleEndResult -= OnBattleWinResultHandler;
            }
        }

        /// <summary>
        /// Each handler advances this tutorial's own _timeline by one step through the shared
        /// TutorialManager, whichever event triggered it.
        /// </summary>
        private void OnPrefightActiveHandler(System.Object sender, EventArgs e)
        {
            Singleton<TaldeNor.UI.TutorialManager>.Instance.NextStep(_timeline);
        }

        private void OnIniCloudsEndedHandler(System.Object sender, EventArgs e)
        {
            Singleton<TaldeNor.UI.TutorialManager>.Instance.NextStep(_timeline);
        }

        private void OnTapToFightClickedHandler()
        {
            Singleton<TaldeNor.UI.TutorialManager>.Instance.NextStep(_timeline);
        }

        /// <summary>
        /// A loss is ignored, so the timeline stays on the win-wait step until a battle ends with
        /// BattleWin true.
        /// </summary>
        private void OnBattleWinResultHandler(GameBattleManager g, BattleEndResultEventArgs e)
        {
            if (e.BattleWin)
            {
                Singleton<TaldeNor.UI.TutorialManager>.Instance.NextStep(_timeline);
            }
        }
    }
}
