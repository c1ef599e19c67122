/*
 * Scripted tutorial that sets up the first missions, points the player to the missions button, has
 * them claim the first mission and waits until all tutorial missions are claimed. It then guides
 * them to close the panel. Saving is turned off in the first custom step and a forced
 * SavePlayerData(true) runs as the last step. While claiming, closing the panel and clicking chest
 * progress are blocked; only closing is allowed again after the claim event.
 */
namespace ClashOfClickers.Tutorial
{
    using ClashOfClickers.Managers;
    using ClashOfClickers.UI;
    using TaldeNor.DesignPatterns;
    using TaldeNor.UI;
    using UnityEngine.UI;

    public class MissionTutorial : CocTutorial
    {
        public MissionTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        {
        }

        protected override void Configure()
        {
            // Runs as soon as Configure is called, before any step executes, so the missions exist
            // when the panel first opens.
            Singleton<MissionSystemManager>.Instance.SetFirstMissions();
            AddSteps_WaitTransitionBegin<BuilderHUDFreemiumBarScreenController>();
            AddSteps_Custom((a) =>
            {
                BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(false, true);
                // Player data isn't saved while the tutorial is under way; the final step saves
                // explicitly.
                Singleton<UserManager>.Instance.ActiveSave = false;
                ConfigAllowHudMenuButtons(false, true, true, true, false);
                ConfigAllowGenerateOnBuildings(true, true, true, true);
                ConfigAllowGenerateOnBuildings(false, false, false, false);
            });
            AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.TUTORIAL_CONTEXT_MISSIONS_START, _tutorialData.GetOffset(0));
            AddSteps_MaskAndPointControlInput(()=> { return GetOpenMissionsButton(); }, _tutorialData.GetPointer(0), null, null, false, TutorialScreenView.PointerAnimationType.Tap, true, true, 0);
            AddSteps_WaitInput(() => { return GetOpenMissionsButton(); }, null, null);
            AddSteps_DisableMaskAndPointer();
            // Rotations are turned off before the panel loads and back on once it has loaded, so
            // its first opening plays without them.
            AddSteps_Custom((a) =>
            {
                BuilderPanelMissionsScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
            });
            AddSteps_WaitScreenLoaded<BuilderPanelMissionsScreenController>();
            AddSteps_Custom((a) =>
            {
                BuilderPanelMissionsScreenController.ScreenController.UseRotationsInPlayInAnimation = true;
                // Blocks leaving the panel or opening chest progress until the tutorial missions
                // are claimed.
                BuilderPanelMissionsScreenController.ScreenController.ClosePanelAllowed = false;
                BuilderPanelMissionsScreenController.ScreenController.ClickChestProgressAllowed = false;
            });
            AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.TUTORIAL_CONTEXT_MISSIONS_CLAIM, _tutorialData.GetOffset(1));
            AddSteps_MaskAndPointControlInput(() => { return GetFirstMissionClaimButton(); }, _tutorialData.GetPointer(1), () => { return GetFirstMissionPanelGraphic(); }, null, false, TutorialScreenView.PointerAnimationType.Tap, false, true, 25);
            AddSteps_WaitInput(()=> { return GetFirstMissionClaimButton(); }, "68", "TClaim_Start");
            AddSteps_HideMessage();
            AddSteps_DisableMaskAndPointer();
            // Keeps a mask over the panel's focus graphic while waiting for the claim event, so
            // the player stays on the missions panel.
            AddSteps_MaskGraphic(() => { return GetFocusOnPanelGraphic(); }, null, null, false, false, true, 15.0f);
            // Finishes only when TabMissions raises its all-tutorial-missions-claimed event, not
            // on the first claim tap.
            AddSteps_WaitCustomEvent(SubscribeCustomEventTutorialMissionClaimed);
            AddSteps_Custom((a) => {
                // Only closing is re-enabled; chest-progress clicks stay blocked.
                BuilderPanelMissionsScreenController.ScreenController.ClosePanelAllowed = true;
                BuilderPanelMissionsScreenController.ScreenController.ClickChestProgressAllowed = false;
            });
            AddSteps_DisableMaskAndPointer();
            AddSteps_AnalyticsEvents("69", "TClaim_End", null, false);
            // Points at the close button; its tap is the step that sends analytics "70".
            AddSteps_MaskAndPointControlInput(() => { return GetCloseMissionsButton(); }, _tutorialData.GetPointer(2), null, null, false, TutorialScreenView.PointerAnimationType.Tap, true, true, 0);
            AddSteps_WaitInput(() => { return GetCloseMissionsButton(); },"70","TXMissions");
            AddSteps_DisableMaskAndPointer();
            // Forced save after the panel is closed, since automatic saving was turned off at the
            // start.
            AddSteps_Custom((a) =>
            {
                Singleton<UserManager>.Instance.SavePlayerData(true);
            });
        }

        private ControlInput GetOpenMissionsButton()
        {
            return BuilderHUDFreemiumBarScreenController.ScreenController.OpenMissionsPanelButton;
        }

        private ControlInput GetFirstMissionClaimButton()
        {
            return BuilderPanelMissionsScreenController.ScreenController.FirstMissionClaimButton;
        }

        private Graphic GetFirstMissionPanelGraphic()
        {
            return BuilderPanelMissionsScreenController.ScreenController.FirstMissionPanel;
        }

        private Graphic GetFocusOnPanelGraphic()
        {
            return BuilderPanelMissionsScreenController.ScreenController.FocusOnPanelMissions;
        }

        private ControlInput GetCloseMissionsButton()
        {
            return BuilderPanelMissionsScreenController.ScreenController.ClosePanelButton;
        }

        /// <summary>
        /// Always removes the handler first so subscribing twice can't finish the step twice; with
        /// subscribe false it only unsubscribes.
        /// </summary>
        private void SubscribeCustomEventTutorialMissionClaimed(bool subscribe, object customData)
        {
            TabMissions.OnAllTutorialMissionsClaim -= OnTutorialEventFinished;
            if (subscribe)
            {
                TabMissions.OnAllTutorialMissionsClaim += OnTutorialEventFinished;
            }
        }
    }
}
