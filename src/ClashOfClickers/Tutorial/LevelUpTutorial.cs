/*
 * Builds a scripted tutorial that guides the player through opening the heroes panel, selecting
 * the first hero card, tapping the other hero cards and confirming the merge that levels the hero
 * up. Configure only registers steps, and their lambdas run later, one after another. A step can
 * therefore store a value in a captured local, as with the selected card's ControlInput, and later
 * steps read it through a lambda. The hero-info screen's merge-confirmation flag is saved in the
 * first custom step and restored once the level-up screen has loaded. Analytics ids switch between
 * two sets depending on whether State is LEVELUP_1, and only LEVELUP_1 adds the final steps that
 * close the heroes panel.
 */
namespace ClashOfClickers.Tutorial
{
    using ClashOfClickers.Documents;
    using ClashOfClickers.Managers;
    using ClashOfClickers.UI;
    using TaldeNor.DesignPatterns;
    using TaldeNor.UI;
    using PluginsTemplate.Managers;
    using UnityEngine;
    using TutorialState = ClashOfClickers.Documents.User.TutorialState;

    public class LevelUpTutorial : CocTutorial
    {
        public LevelUpTutorial(CocTutorial.CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        {
        }

        protected override void Configure()
        {
            // Stays null until the step that reads card id 0 runs; the mask, wait and pointer
            // steps after it go through lambdas so they see the filled value rather than null.
            ControlInput levelupHeroControlInput = null;
            // Holds the screen's own AskForBuyMergeConfirmation so it can be put back after the
            // merge; until then the tutorial forces it to false.
            bool AskForBuyMergeConfirmation = false;
            this.AddSteps_WaitTransitionBegin<BuilderHUDFreemiumBarScreenController>();
            this.AddSteps_Custom(a =>
            {
                BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
                this.ConfigAllowHudMenuButtons(false, true, true, true, false);
                this.ConfigAllowGenerateOnBuildings(false, false, false, false);
                AskForBuyMergeConfirmation = BuilderHeroInfoScreenController.ScreenController.AskForBuyMergeConfirmation;
                BuilderHeroInfoScreenController.ScreenController.AskForBuyMergeConfirmation = false;
                BuilderHeroInfoScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
                this._screenController.InitTutorialMissionGraphic(Singleton<TextsInGameData>.Instance.TUTORIAL_MISSION_LEVEL_UP, string.Empty);
            });
            // This check runs once, when Configure runs, not when the steps execute. If a temple
            // change is pending, input is locked for the animation plus half a second; for
            // example, a 2-second animation gives a 2.5-second wait.
            if (BuilderScreenController.ScreenController.AnimatedTempleChanging || BuilderScreenController.ScreenController.HasToChangeTemple())
            {
                this.AddSteps_LockInput();
                this.AddSteps_WaitSeconds(BuilderScreenController.ScreenController.TempleAnimationDuration + 0.5f);
                this.AddSteps_UnlockInput();
            }
            this.AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.GetLevelUpTutorialContextText(this.State.ToString()), this._tutorialData.GetOffset(0));
            this.AddSteps_ShowMission();
            // Uses id "40" on LEVELUP_1 and "57" otherwise; the later ids follow the same split
            // (41/58, 45/61, 46/62).
            this.AddSteps_AnalyticsEvents((this.State != TutorialState.LEVELUP_1) ? "57" : "40", "TH", null, false);
            this.AddSteps_PerfectMaskAndPointControlInput(new CocTutorial.GetControlInputDelegate(this.GetHeroesMenuButton), this._tutorialData.GetPointer(0), new CocTutorial.GetTransformDelegate(this.GetHeroesMenuButtonTransform), null);
            this.AddSteps_WaitInput(new TutorialStepWaitControlInputDelegate.GetControlInputDelegate(this.GetHeroesMenuButton), null, null);
            this.AddSteps_PerfectDisableMaskAndPointer(new CocTutorial.GetTransformDelegate(this.GetHeroesMenuButtonTransform), null);
            this.AddSteps_HideMessage();
            // Input stays locked until the heroes panel has loaded and its card cascade has
            // finished (the custom event below), so taps can't reach cards before they exist.
            this.AddSteps_LockInput();
            this.AddSteps_WaitScreenLoaded<BuilderPanelHeroesScreenController>();
            // Card dragging and removal are switched off so the only action left is tapping the
            // card; both are switched back on after the selection.
            this.AddSteps_Custom(a =>
            {
                BuilderPanelHeroesScreenController.ScreenController.HideRemoveButtons();
                BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(false);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(false);
                BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
            });
            this.AddSteps_WaitCustomEvent(this.SubscribeCustomEventHeroesMenuOpen);
            this.AddSteps_UnlockInput();
            this.AddSteps_Custom(a =>
            {
                // Reads the card with id 0 only after the cascade event, when the panel's cards
                // are initialized.
                levelupHeroControlInput = (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).GetHeroCardControlById(0).CardControlInput;
            });
            this.AddSteps_PerfectMaskAndPointControlInput(() => levelupHeroControlInput, this._tutorialData.GetPointer(1),
                () => levelupHeroControlInput.transform, null);
            this.AddSteps_WaitInput(() => levelupHeroControlInput, (this.State != TutorialState.LEVELUP_1) ? "58" : "41",
                "TH_Selection");
            this.AddSteps_PerfectDisableMaskAndPointer(() => levelupHeroControlInput.transform, null);
            this.AddSteps_HideMission(null);
            this.AddSteps_Custom(a =>
            {
                BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = true;
                BuilderHeroInfoScreenController.ScreenController.UseRotationsInPlayInAnimation = true;
                BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(true);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(true);
            });
            AddSteps_LockInput();
            AddSteps_WaitSeconds(1f);
            AddSteps_UnlockInput();
            // This step adds further steps while it runs, because it needs the hero-info view and
            // the hero count as they are at that moment.
            this.AddSteps_Custom(delegate(object a)
            {
                BuilderHeroInfoScreenView builderHeroInfoScreenView =
                    BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView;
                // One card fewer than the ally hero count; with 4 heroes, items 0 to 2 of
                // HeroesScroll are each pointed at and tapped. A count of 0 or 1 skips the loop.
                int heroCount = Singleton<UserManager>.Instance.GetAllyHeroDataCount() - 1;
                // Both counters are shared by every CallbackFunction closure. Each call sends the
                // current values and then increments them, so on LEVELUP_1 the cards report
                // 42/TH_Card1, 43/TH_Card2, and so on.
                int analyticsIndex = (this.State != TutorialState.LEVELUP_1) ? 59 : 42;
                int cardLabelIndex = 1;
                for (int i = 0; i < heroCount; i++)
                {
                    // Declared inside the loop, so each iteration's lambdas capture their own card
                    // and not the last one.
                    HeroCardControl cardControl =
                        builderHeroInfoScreenView.HeroesScroll.Items[i].GetComponent<HeroCardControl>();
                    // Only the first card passes an extra transform, the hero stats area, to the
                    // mask step.
                    if (i == 0)
                    {
                        Transform GetPointedTransformFunction()
                        {
                            return builderHeroInfoScreenView.HeroStatsTransform;
                        }
                        this.AddSteps_PerfectMaskAndPointControlInput(() => cardControl.CardControlInput,
                            this._tutorialData.GetPointer(1), () => cardControl.CardControlInput.transform,
                            GetPointedTransformFunction);
                    }
                    else
                    {
                        this.AddSteps_PerfectMaskAndPointControlInput(() => cardControl.CardControlInput,
                            this._tutorialData.GetPointer(1), () => cardControl.CardControlInput.transform, null);
                    }
                    void CallbackFunction(object b)
                    {
                        Singleton<AnalyticsManager>.Instance.SendEventTutorial(analyticsIndex.ToString(),
                            "TH_Card" + cardLabelIndex, false);
                        analyticsIndex++;
                        cardLabelIndex++;
                    }
                    // The analytics callback runs as its own step before the wait, so each card's
                    // event is sent when its pointer appears.
                    this.AddSteps_Custom(CallbackFunction);
                    this.AddSteps_WaitInput(() => cardControl.CardControlInput, null, null);
                    this.AddSteps_PerfectReturnTransform(() => cardControl.CardControlInput.transform, null);
                }
                // The merge price is computed when this step runs, from the hero and merge ids
                // chosen by the taps. If Resource2 is below it, ModifyResource2 is called with
                // that price, tagged "Tutorial", so the merge button can be confirmed.
                this.AddSteps_Custom(e =>
                {
                    CocDouble mergePrice = Singleton<HeroesManager>.Instance.GetMergePrice(builderHeroInfoScreenView.CurrentHeroData, builderHeroInfoScreenView.HeroesIdsToMerge);
                    if (Singleton<UserManager>.Instance.Resource2 < mergePrice)
                    {
                        Singleton<UserManager>.Instance.ModifyResource2(mergePrice, "Tutorial");
                    }
                });
                this.AddSteps_PerfectMaskAndPointControlInput(new CocTutorial.GetControlInputDelegate(this.GetConfirmMergeButton), this._tutorialData.GetPointer(2), new CocTutorial.GetTransformDelegate(this.GetConfirmMergeButtonTransform), null);
                this.AddSteps_WaitInput(new TutorialStepWaitControlInputDelegate.GetControlInputDelegate(this.GetConfirmMergeButton), (this.State != TutorialState.LEVELUP_1) ? "61" : "45", "TH_LevelUp");
                this.AddSteps_PerfectReturnTransform(new CocTutorial.GetTransformDelegate(this.GetConfirmMergeButtonTransform), () => builderHeroInfoScreenView.HeroStatsTransform);
                this.AddSteps_DisableMaskAndPointer();
                // The mission is marked complete only after the level-up screen has loaded, so a
                // failed merge doesn't complete it.
                this.AddSteps_WaitScreenLoaded<BuilderHeroLevelUpScreenController>();
                this.AddSteps_CompleteMission(string.Empty);
                this.AddSteps_Custom(f =>
                {
                    BuilderHeroInfoScreenController.ScreenController.AskForBuyMergeConfirmation = AskForBuyMergeConfirmation;
                });
                this.AddSteps_AnalyticsEvents((this.State != TutorialState.LEVELUP_1) ? "62" : "46", "LevelUp_Screen", null, false);
                // Waits until the level-up screen is deactivated.
                this.AddSteps_WaitCustomEvent(this.SubscribeCustomEventCloseLevelUp);
                // Only the first level-up tutorial closes the hero info screen through its back
                // button and then points at the heroes panel's close button.
                if (this.State == TutorialState.LEVELUP_1)
                {
                    this.AddSteps_Custom(g =>
                    {
                        BuilderHeroInfoScreenController.ScreenController.OnBackButtonClicked();
                    });
                    this.AddSteps_AnalyticsEvents("47", "TXLevelUp", null, false);
                    this.AddSteps_MaskAndPointControlInput(new CocTutorial.GetControlInputDelegate(this.GetCloseHeroesMenuButton), this._tutorialData.GetPointer(4), null,
                        null, false,
                        TutorialScreenView.PointerAnimationType.Tap, true, true, 0f);
                    this.AddSteps_WaitInput(new TutorialStepWaitControlInputDelegate.GetControlInputDelegate(this.GetCloseHeroesMenuButton), "48",
                        "TXHeroe");
                    this.AddSteps_DisableMaskAndPointer();
                }
            });
        }

        /// <summary>
        /// These getters resolve the controls only when a step calls them, so they read whichever
        /// screen view exists at that time.
        /// </summary>
        private ControlInput GetHeroesMenuButton()
        {
            return BuilderHUDMenuScreenController.ScreenController.HeroesControlInput;
        }

        private Transform GetHeroesMenuButtonTransform()
        {
            return BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.transform;
        }

        private ControlInput GetConfirmMergeButton()
        {
            return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).MergeButton.ControlInput;
        }

        private Transform GetConfirmMergeButtonTransform()
        {
            return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).MergeButton.ControlInput.transform;
        }

        private ControlInput GetCloseHeroInfoButton()
        {
            return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).CloseButtonControlInput;
        }

        private ControlInput GetCloseHeroesMenuButton()
        {
            return (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CloseButtonControlInput;
        }

        /// <summary>
        /// Unsubscribes first so repeated calls never stack handlers. If the cards are already
        /// initialized, the cascade event has already fired, so the event is finished at once
        /// instead of being waited for.
        /// </summary>
        private void SubscribeCustomEventHeroesMenuOpen(bool subscribe, object customData)
        {
            BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished -= OnTutorialEventFinished;
            if (subscribe)
            {
                if ((BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CardsInitialized)
                {
                    OnTutorialEventFinished();
                }
                else
                {
                    BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished += OnTutorialEventFinished;
                }
            }
        }
        
        /// <summary>
        /// Same unsubscribe-then-subscribe pattern; the step ends when the level-up screen raises
        /// its deactivate event.
        /// </summary>
        private void SubscribeCustomEventCloseLevelUp(bool subscribe, object customData)
        {
            BuilderHeroLevelUpScreenController.OnLevelUpScreenDeactivate -= OnTutorialEventFinished;
            if (subscribe)
            {
                BuilderHeroLevelUpScreenController.OnLevelUpScreenDeactivate += OnTutorialEventFinished;
            }
        }
    }
}
