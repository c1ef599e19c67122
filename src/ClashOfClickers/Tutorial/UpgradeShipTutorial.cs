/*
 * Drives the ship-upgrade tutorial by registering, in Configure, an ordered chain of steps on the
 * CocTutorial base. Once the freemium bar screen begins its transition, the steps set up the HUD
 * and the mission, guide the player to the ship menu button, then to the upgrade button on the
 * ship upgrades screen, complete the mission, and finally guide the player to close that screen.
 * The private getters are handed to the steps as method groups, so each UI control is looked up
 * when a step calls it rather than while Configure runs.
 */
using DesignPatterns = TaldeNor.DesignPatterns;

namespace ClashOfClickers.Tutorial
{
    public class UpgradeShipTutorial : CocTutorial
    {
        public UpgradeShipTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams) { }

        protected override void Configure()
        {
            AddSteps_WaitTransitionBegin<UI.BuilderHUDFreemiumBarScreenController>();
            AddSteps_Custom((a) =>
            {
                UI.BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);

                // Only raises the stage: a user at stage 0 or 1 is moved to 2, while one already
                // at 3 keeps 3.
                if (DesignPatterns.Singleton<Managers.UserManager>.Instance.Stage < 2)
                {
                    DesignPatterns.Singleton<Managers.UserManager>.Instance.SetStage(2);
                }

                // The mission starts at "0/1" and is closed with "1/1" by the CompleteMission step
                // after the upgrade button is pressed.
                _screenController.InitTutorialMissionGraphic(DesignPatterns.Singleton<Managers.TextsInGameData>.Instance.TUTORIAL_MISSION_SHIPUPGRADE, "0/1");

                this.ConfigAllowHudMenuButtons(false, true, true, false, false);
                this.ConfigAllowGenerateOnBuildings(true, false, false, true);
            });
            AddSteps_ShowMission();

            AddSteps_ShowMessage(DesignPatterns.Singleton<Managers.TextsInGameData>.Instance.TUTORIAL_CONTEXT_SHIPUPGRADE, _tutorialData.GetOffset(0));
            // The Perfect mask variant takes the button transform getter, and the matching Perfect
            // disable step below receives the same getter.
            AddSteps_PerfectMaskAndPointControlInput(GetShipMenuButton, _tutorialData.GetPointer(0), GetShipMenuButtonTransform);
            AddSteps_WaitInput(GetShipMenuButton, "16", "TB");
            AddSteps_HideMessage();
            AddSteps_PerfectDisableMaskAndPointer(GetShipMenuButtonTransform);

            AddSteps_WaitScreenLoaded<UI.BuilderShipUpgradesScreenController>();
            // The temple mask shown here with a 1.5 duration is removed with the same duration by
            // the last step.
            AddSteps_Custom((a) => { UI.BuilderScreenController.ScreenController.ActivateTempleMask(1.5f); });
            AddSteps_MaskAndPointControlInput(GetUpgradeShipButton, _tutorialData.GetPointer(1));
            AddSteps_WaitInput(GetUpgradeShipButton, "17", "TB_1");
            AddSteps_DisableMaskAndPointer();

            AddSteps_CompleteMission("1/1");

            AddSteps_MaskAndPointControlInput(GetShipUpgradesCloseButton, _tutorialData.GetPointer(2), null, null, false, UI.TutorialScreenView.PointerAnimationType.Tap, true, true);
            AddSteps_WaitInput(GetShipUpgradesCloseButton, "18", "TXBarco");
            AddSteps_DisableMaskAndPointer();

            AddSteps_Custom((a) => { UI.BuilderScreenController.ScreenController.DesativateTempleMask(1.5f); });
        }

        #region Utils Get UI
        TaldeNor.UI.ControlInput GetShipMenuButton()
        {
            return UI.BuilderHUDMenuScreenController.ScreenController.ShipControlInput;
        }

        UnityEngine.Transform GetShipMenuButtonTransform()
        {
            return UI.BuilderHUDMenuScreenController.ScreenController.ShipControlInput.transform;
        }

        TaldeNor.UI.ControlInput GetUpgradeShipButton()
        {
            // The as cast yields null if the current view is not a BuilderShipUpgradesScreenView,
            // and the member access then throws NullReferenceException; the same holds for the
            // other view getters.
            UI.BuilderShipUpgradesScreenView view = UI.BuilderShipUpgradesScreenController.ScreenController.View as UI.BuilderShipUpgradesScreenView;
            return view.ButtonUpgrade;
        }

        UnityEngine.UI.Graphic GetShipUpgradeCurrentStatsMask()
        {
            UI.BuilderShipUpgradesScreenView view = UI.BuilderShipUpgradesScreenController.ScreenController.View as UI.BuilderShipUpgradesScreenView;
            return view.FocusOnCurrentStats;
        }

        UnityEngine.UI.Graphic GetShipUpgradeBothStatsMask()
        {
            UI.BuilderShipUpgradesScreenView view = UI.BuilderShipUpgradesScreenController.ScreenController.View as UI.BuilderShipUpgradesScreenView;
            return view.FocusOnBothStats;
        }

        TaldeNor.UI.ControlInput GetShipUpgradesCloseButton()
        {
            UI.BuilderShipUpgradesScreenView view = UI.BuilderShipUpgradesScreenController.ScreenController.View as UI.BuilderShipUpgradesScreenView;
            return view.CloseButtonControlInput;
        }
        #endregion
    }
}
