/*
 * Scripts the hero tutorial around a third battle, with Configure registering an ordered chain of
 * steps. The steps point the player at the HUD fight button and wait for the prefight screen and
 * its fight button. Inside the battle they walk the player through the start tap, a hero tap and a
 * power-up whose target area must be tapped, then complete the mission when the battle reports its
 * result. Custom waits rely on the SubscribeCustomEvent methods, which attach or detach
 * OnTutorialEventFinished on manager or screen events. Time.timeScale, GameBattleManager's pause
 * and BlockInteraction are each toggled in pairs around the prompts.
 */
using DesignPatterns = TaldeNor.DesignPatterns;

namespace ClashOfClickers.Tutorial
{
    public class UseHeroTutorial : CocTutorial
    {
        public UseHeroTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams) { }

        protected override void Configure()
        {
            #region Wait Final CombatMission

            AddSteps_WaitTransitionBegin<UI.BuilderHUDFreemiumBarScreenController>();

            AddSteps_Custom((a) =>
            {
                // The freemium bar is raised to sorting order 81 for the fight button prompt and
                // set to 60 once the prefight screen is up.
                Managers.CocScreenManager.Instance.ChangeScreenSortingOrder(UI.BuilderHUDFreemiumBarScreenController.ScreenController, 81);
                UI.BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
                this.ConfigAllowHudMenuButtons(false, true, true, true, false);
                this.ConfigAllowGenerateOnBuildings(true, true, true, true);
                // This analytics event is sent directly, while later ones go through
                // AnalyticsEvents steps.
                DesignPatterns.Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendEventTutorial("31", "Goto_Battle_3", false);
                _screenController.InitTutorialMissionGraphic(DesignPatterns.Singleton<Managers.TextsInGameData>.Instance.TUTORIAL_MISSION_WINBATTLE, "0/1");
            });

            AddSteps_ShowMission();

            AddSteps_PerfectMaskAndPointControlInput(GetFightButton, _tutorialData.GetPointer(1), GetHUDFightButtonTransform);
            AddSteps_WaitInput(GetFightButton);
            AddSteps_PerfectDisableMaskAndPointer(GetHUDFightButtonTransform);

            // Input stays locked from the fight tap until the UnlockInput step that follows the
            // OnPrefightActive wait.
            AddSteps_LockInput();
            AddSteps_HideMission();

            #endregion

            #region Initial Prefight Update

            AddSteps_WaitScreenLoaded<UI.BuilderPrefightScreenController>();

            AddSteps_Custom((a) =>
            {
                // The prefight view is darkened and its buttons are disabled before the
                // OnPrefightActive wait.
                UI.BuilderPrefightScreenView view = (UI.BuilderPrefightScreenController.ScreenController.View as UI.BuilderPrefightScreenView);
                view.ShowBlackBackground();
                view.DisableButtons();
                Managers.CocScreenManager.Instance.ChangeScreenSortingOrder(UI.BuilderHUDFreemiumBarScreenController.ScreenController, 60);
            });

            AddSteps_WaitCustomEvent(SubscribeCustomEventPrefight);

            AddSteps_UnlockInput();

            AddSteps_ShowMessage(DesignPatterns.Singleton<Managers.TextsInGameData>.Instance.TUTORIAL_CONTEXT_USEHERO, _tutorialData.GetOffset(0));
            AddSteps_AnalyticsEvents("32", "TBPrefight");
            // GetFightButton reads the builder HUD view again, so the prefight prompt points at
            // the same HUD fight button as the first prompt.
            AddSteps_MaskAndPointControlInput(GetFightButton, _tutorialData.GetPointer(1));

            AddSteps_WaitInput(GetFightButton);

            AddSteps_DisableMaskAndPointer();
            AddSteps_HideMessage();

            #endregion

            #region Battle

            AddSteps_Custom((a) =>
            {
                // Battle interaction is blocked until the opening clouds end, then released just
                // before the hand points at the start tap area.
                Managers.GameBattleManager.Instance.BlockInteraction = true;
            });

            AddSteps_WaitCustomEvent(SubscribeCustomEventBattleTransitionEnd);

            AddSteps_AnalyticsEvents("33", "TS");

            AddSteps_UnlockInput();

            AddSteps_Custom((a) =>
            {
                Managers.GameBattleManager.Instance.BlockInteraction = false;
            });
            AddSteps_PointControlInput(GetHandTapControlInput, _tutorialData.GetPointer(2));

            AddSteps_WaitCustomEvent(SubscribeCustomEventBattleStartTap);

            AddSteps_DisableMaskAndPointer();
            AddSteps_LockInput();
            // Input is locked for WaitUseHeroInBattle seconds before the hero prompt.
            AddSteps_WaitSeconds(Managers.TutorialData.Instance.WaitUseHeroInBattle);
            AddSteps_UnlockInput();

            AddSteps_Custom((a) =>
            {
                // A time scale of zero freezes Unity's scaled time, holding the battle still while
                // the player is asked to tap the hero; the second hero deck button also stops
                // using skill animations.
                UnityEngine.Time.timeScale = 0;
                (UI.BattleHUDScreenController.ScreenController.View as UI.BattleHUDScreenView).BattleHeroDeckButton2.UseSkillAnimations = false;
            });

            AddSteps_MaskAndPointControlInput(GetHeroControlInput, _tutorialData.GetPointer(3), null, null, false, UI.TutorialScreenView.PointerAnimationType.Tap, true, true);
            AddSteps_WaitInput(GetHeroControlInput, "34", "TH_Battle");

            AddSteps_DisableMaskAndPointer();

            AddSteps_Custom((a) => 
            {
                UnityEngine.Time.timeScale = 1;
                // Time resumes and FakeCooldownPowerUpState gets WaitUsePowerUpInBattle, the same
                // duration as the locked wait that follows, before time is frozen again for the
                // power-up prompt.
                UI.BattleHUDScreenController.ScreenController.FakeCooldownPowerUpState(1, Managers.TutorialData.Instance.WaitUsePowerUpInBattle);
            });

            AddSteps_LockInput();
            AddSteps_WaitSeconds(Managers.TutorialData.Instance.WaitUsePowerUpInBattle);
            AddSteps_UnlockInput();

            AddSteps_Custom((a) => { UnityEngine.Time.timeScale = 0; });

            AddSteps_MaskAndPointControlInput(GetPowerUpControlInput, _tutorialData.GetPointer(4), null, null, false, UI.TutorialScreenView.PointerAnimationType.Tap, true, true);

            AddSteps_WaitInput(GetPowerUpControlInput, "35", "TH_Skill1");

            AddSteps_DisableMaskAndPointer();

            AddSteps_PointControlInput(GetHandTapControlInput, _tutorialData.GetPointer(5));
            AddSteps_AnalyticsEvents("36", "TH_Skill2");

            // Time runs again so the power-up can play, but GameBattleManager is paused from here
            // until the power-up has ended, when UnPause is called.
            AddSteps_Custom((a) =>
            {
                UnityEngine.Time.timeScale = 1;
                Managers.GameBattleManager.Instance.Pause();
            });

            // Two waits in a row: first for the tap on the power-up area, then for the power-up to
            // finish.
            AddSteps_WaitCustomEvent(SubscribeCustomEventTapAreaPowerUp);

            AddSteps_DisableMaskAndPointer();

            AddSteps_WaitCustomEvent(SubscribeCustomEventEndPowerUp);
            AddSteps_Custom((a) => { Managers.GameBattleManager.Instance.UnPause(); });

            // The mission is completed only after OnBattleEndResult fires.
            AddSteps_WaitCustomEvent(SubscribeCustomEventEndBattle);
            AddSteps_AnalyticsEvents("37", "WinBattle_3");

            AddSteps_CompleteMission("1/1");

            AddSteps_Custom((a) => { (UI.BattleHUDScreenController.ScreenController.View as UI.BattleHUDScreenView).BattleHeroDeckButton2.UseSkillAnimations = false; });

            #endregion
        }

        #region Utils Get UI
        /// <summary>
        /// Each getter casts the screen's View with as; if the view is of another type, the cast
        /// gives null and the member access throws NullReferenceException.
        /// </summary>
        TaldeNor.UI.ControlInput GetFightButton()
        {
            return (UI.BuilderHUDScreenController.ScreenController.View as UI.BuilderHUDScreenView).FightButton;
        }

        UnityEngine.UI.Graphic GetFightButtonGraphic()
        {
            return (UI.BuilderHUDScreenController.ScreenController.View as UI.BuilderHUDScreenView).FightButtonGraphic;
        }

        UnityEngine.Transform GetHUDFightButtonTransform()
        {
            UI.BuilderHUDScreenView view = UI.BuilderHUDScreenController.ScreenController.View as UI.BuilderHUDScreenView;
            return view.FightButtonGraphic.transform;
        }

        UnityEngine.UI.Graphic GetPrefightFocusOnStatsGraphic()
        {
            UI.BuilderPrefightScreenView view = UI.BuilderPrefightScreenController.ScreenController.View as UI.BuilderPrefightScreenView;
            return view.FocusOnStats;
        }

        TaldeNor.UI.ControlInput GetHandTapControlInput()
        {
            // The tap hand is a control owned by the tutorial screen controller rather than by a
            // battle view.
            return _screenController.TapHandPointTo;
        }

        TaldeNor.UI.ControlInput GetHeroControlInput()
        {
            return (UI.BattleHUDScreenController.ScreenController.View as UI.BattleHUDScreenView).BattleHeroDeckButton2.HeroButton;
        }

        TaldeNor.UI.ControlInput GetPowerUpControlInput()
        {
            return (UI.BattleHUDScreenController.ScreenController.View as UI.BattleHUDScreenView).BattleHeroDeckButton2.SkillButton2;
        }

        UnityEngine.UI.Graphic GetFocusOnPowerUpZoneGraphic()
        {
            UI.BattleHUDScreenView view = UI.BattleHUDScreenController.ScreenController.View as UI.BattleHUDScreenView;
            return view.FocusOnPowerupZone;
        }
        #endregion

        #region CustomEvents
        /// <summary>
        /// Each subscribe method removes OnTutorialEventFinished before optionally adding it, so
        /// calling with true more than once still leaves a single subscription and calling with
        /// false only detaches; removing a handler that is not attached does nothing.
        /// </summary>
        void SubscribeCustomEventPrefight(bool subscribe, object customData)
        {
            DesignPatterns.Singleton<Managers.GameBuilderManager>.Instance.OnPrefightActive -= OnTutorialEventFinished;
            if (subscribe) DesignPatterns.Singleton<Managers.GameBuilderManager>.Instance.OnPrefightActive += OnTutorialEventFinished;
        }

        void SubscribeCustomEventBattleTransitionEnd(bool subscribe, object customData)
        {
            DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnIniCloudsEnded -= OnTutorialEventFinished;
            if (subscribe) DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnIniCloudsEnded += OnTutorialEventFinished;
        }

        void SubscribeCustomEventBattleStartTap(bool subscribe, object customData)
        {
            // OnTapToFightClicked is static on BattleHUDScreenController, unlike the singleton
            // instance events used by the other subscribe methods.
            UI.BattleHUDScreenController.OnTapToFightClicked -= OnTutorialEventFinished;
            if (subscribe) UI.BattleHUDScreenController.OnTapToFightClicked += OnTutorialEventFinished;
        }

        void SubscribeCustomEventTapAreaPowerUp(bool subscribe, object customData)
        {
            DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnPowerUpTapArea -= OnTutorialEventFinished;
            if (subscribe) DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnPowerUpTapArea += OnTutorialEventFinished;
        }

        void SubscribeCustomEventEndPowerUp(bool subscribe, object customData)
        {
            DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnPowerUpEnd -= OnTutorialEventFinished;
            if (subscribe) DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnPowerUpEnd += OnTutorialEventFinished;
        }

        void SubscribeCustomEventEndBattle(bool subscribe, object customData)
        {
            DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnBattleEndResult -= OnTutorialEventFinished;
            if (subscribe) DesignPatterns.Singleton<Managers.GameBattleManager>.Instance.OnBattleEndResult += OnTutorialEventFinished;
        }
        #endregion
    }
}
