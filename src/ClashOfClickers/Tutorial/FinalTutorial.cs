/*
 * Shows the closing message over a black background with input locked, and waits for a tap on the
 * tutorial screen mask. It then hides the message and sends the completion analytics. Builder and
 * battle managers are set back to normal mode, the freemium bar is fully allowed and the missions
 * panel opens. Input is unlocked after half a second.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using ClashOfClickers.Data;

namespace ClashOfClickers.Tutorial
{
	public class FinalTutorial : CocTutorial
	{
		public FinalTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams) {}

		protected override void Configure()
		{

			AddSteps_ShowMessage(
				TextsInGameData.Instance.TUTORIAL_CONTEXT_FINAL_1,
				_tutorialData.GetOffset(0));

			AddSteps_LockInput();
			AddSteps_EnableBlackBackground();

			AddSteps_AnalyticsEvents(
				"76",
				"Context_Missions",
				null);

			// The target is the whole screen mask, so a tap anywhere on it advances.
			AddSteps_WaitInput(delegate { return GetTapHandControlInput(); });




			AddSteps_HideMessage();
			AddSteps_DisableBlackBackground();

			AddSteps_AnalyticsEvents(
				"77",
				"TXMissions",
				"af_Tutorial_complete");


			AddSteps_Custom(delegate(object customData) {
				Singleton<GameBuilderManager>.Instance.SetMode(GameBuilderManager.BuilderMode.Normal);
				Singleton<GameBattleManager>.Instance.SetMode(GameBattleManager.BattleMode.Normal);
				Singleton<GameBuilderManager>.Instance.AllowFremiumBar(new bool[] { true, true, true });

				CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderPanelMissionsScreenController>(
					new ScreenManager.ShowParameters(57));
			});


			AddSteps_WaitSeconds(
				0.5f);
			
			AddSteps_UnlockInput();
		}
		
		ControlInput GetTapHandControlInput() 
		{ 
			return ((_screenController.View as TutorialScreenView).ScreenMask);	
		}
	}
}
