/*
 * Runs the post-battle chest reward sequence, but only when a reward is pending or the gacha
 * screen is visible; otherwise it branches straight to the end label. Some steps are chosen at
 * configure time from the tutorial State, such as the pointer and message shown only in the first
 * reward state. Others check State when they run, such as the analytics events. Three custom-event
 * subscriptions end the waits for entering the gacha, tapping to spin and closing the reward.
 */
using UnityEngine;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.UI;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Tutorial
{
    public class BattleRewardTutorial : CocTutorial
    {
        /// <summary>
        /// Branch targets for CheckRewardToGive; NoRewardLabel is defined last, so the no-reward
        /// branch skips every reward step.
        /// </summary>
        private const string RewardLabel = "REWARD TO GIVE";
        private const string NoRewardLabel = "NO REWARD TO GIVE";
        public BattleRewardTutorial(CocTutorial.CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        {
        }

        protected override void Configure()
        {
            AddSteps_BranchConditional(CheckRewardToGive, RewardLabel, NoRewardLabel);

            AddSteps_DefineLabel(RewardLabel);
            AddSteps_Custom((obj) =>
            {
                // Comparing enum values as ints relies on TutorialState's declaration order: only
                // states declared after GACHA_3 or UPGRADES_2 unlock the matching buttons and
                // building generation.
                bool gachaUnlocked = (int)State > (int)TutorialState.GACHA_3;
                bool upgradesUnlocked = (int)State > (int)TutorialState.UPGRADES_2;
                // gachaUnlocked is passed for two of the button flags.
                ConfigAllowHudMenuButtons(false, gachaUnlocked, gachaUnlocked, upgradesUnlocked, false);
                ConfigAllowGenerateOnBuildings(true, ((int)State > (int)TutorialState.GACHA_3), ((int)State > (int)TutorialState.UPGRADES_2), true);
            });
			// Checked while configuring, not when the step runs: the wait for the gacha screen is
			// queued only if the battle result screen controller exists at that moment.
			if (BattleResultScreenController.ScreenController != null)
			{
				AddSteps_WaitCustomEvent(SubscribeCustomEventGachaEnter);
			}

            //Esperamos a que pulse en cualquier punto
            if (State == TutorialState.BATTLE_REWARD_1)
            {
                AddSteps_PointControlInput(GetTapRewardControlInput, _tutorialData.GetPointer(0));
                AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.TUTORIAL_CONTEXT_BATTLEREWARD, _tutorialData.GetOffset(0));
                AddSteps_StartTapFeedback(() => { return true; }, 1f, 0);
            }

            AddSteps_Custom((obj) =>
            {
                // Any state other than the four reward states sends no start event.
                if (State == TutorialState.BATTLE_REWARD_1)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("09", "ChestRewardStart_1");
                }

                else if (State == TutorialState.BATTLE_REWARD_2)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("24", "ChestRewardStart_2");
                }

                else if (State == TutorialState.BATTLE_REWARD_3)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("38", "ChestRewardStart_3");
                }

                else if (State == TutorialState.BATTLE_REWARD_4)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("55", "ChestRewardStart_4");
                }
            });

            //Esperamos a que abra el cofre
            AddSteps_WaitCustomEvent(SubscribeCustomEventOpenChest);

            // Hiding the message and ending the tap feedback are queued under the same condition
            // that started them, so they stay paired.
            if (State == TutorialState.BATTLE_REWARD_1)
            {
                //Ocultamos puntero para continuar con el anterior
                AddSteps_HideMessage();
                AddSteps_EndTapFeedback();
            }
               

            //Esperamos a que acabe la animación de entrega de recompensa
            AddSteps_WaitCustomEvent(SubscribeCustomEventCloseReward);

            AddSteps_Custom((obj) =>
            {
                // Separate ifs rather than else-if, but State holds one value, so at most one end
                // event is sent.
                if (State == TutorialState.BATTLE_REWARD_1)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("10", "ChestRewardEnd_1");
                }

                if (State == TutorialState.BATTLE_REWARD_2)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("25", "ChestRewardEnd_2");
                }

                if (State == TutorialState.BATTLE_REWARD_3)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("39", "ChestRewardEnd_3");
                }

                if (State == TutorialState.BATTLE_REWARD_4)
                {
                    Singleton<AnalyticsManager>.Instance.SendEventTutorial("56", "ChestRewardEnd_4");
                }
            });

            AddSteps_DefineLabel(NoRewardLabel);
            // Gives the no-reward branch a step to land on; that step does nothing.
            AddSteps_Custom((obj) =>
            {
            });
        }

        //Comprobamos si hay alguna recompensa que entregar o bien si estamos en la escena del Gacha
        private bool CheckRewardToGive(System.Object customData)
        {
            // Being on the gacha screen counts as a reward to give even if none is pending, so a
            // flow already in the gacha still runs.
            return (Singleton<UserManager>.Instance.IsRewardPending || CocScreenManager.Instance.IsScreenVisible<BuilderGachaScreenController>());
        }

        private void SubscribeCustomEventGachaEnter(bool subscribe, System.Object customData)
        {
            // Removes before adding so the handler is never registered twice.
            CocScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
            if (subscribe)
            {
                CocScreenManager.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;
            }
        }
        private void OnScreenTransitionEnd(ScreenController screenController, bool isTransitionIn)
        {
            // Only the gacha screen's transition in finishes the wait; other screens and
            // transitions out are ignored.
            if (screenController is BuilderGachaScreenController)
            {
                //Esperamos a que introduzca en el gacha
                if (isTransitionIn)
                {
                    OnTutorialEventFinished();
                }
            }
        }

        private ControlInput GetTapRewardControlInput()
        {
            return _screenController.TapHandPointTo;
        }

        private void SubscribeCustomEventOpenChest(bool subscribe, System.Object customData)
        {
            // Same remove-then-add pattern: the wait ends on the next gacha spin tap.
            Singleton<GachaManager>.Instance.OnGachaTappedToSpin -= OnTutorialEventFinished;
            if (subscribe)
            {
                Singleton<GachaManager>.Instance.OnGachaTappedToSpin += OnTutorialEventFinished;
            }
        }

        private void SubscribeCustomEventCloseReward(bool subscribe, System.Object customData)
        {
            // Ends the wait when the builder manager reports the reward closed.
            Singleton<GameBuilderManager>.Instance.OnCloseReward -= OnTutorialEventFinished;
            if (subscribe)
            {
                Singleton<GameBuilderManager>.Instance.OnCloseReward += OnTutorialEventFinished;
            }
        }

    }
}
