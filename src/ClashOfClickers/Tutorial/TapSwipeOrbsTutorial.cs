/*
 * Runs the orb collection stages TAP_SWIPE_ORB_1 and TAP_SWIPE_ORB_2, in which the player must
 * trigger BuilderScreenController.OnTapZone a per-stage number of times. Configure resets the
 * counter and picks the target from TutorialData. It then builds steps that restrict HUD buttons
 * and building generation, wait for the HUD screens, show a welcome message in stage 1 or wait out
 * a temple animation in stage 2, and then point a swipe hand and start tap feedback.
 * OnTapZoneHandler counts taps and moves the timeline on at the target, after which the HUD
 * restrictions are lifted. The two int fields are the state shared between Configure and the
 * handler.
 */
using ClashOfClickers.UI;
using TaldeNor.UI;
using UnityEngine;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Tutorial
{
	public class TapSwipeOrbsTutorial : CocTutorial
	{
		private int _orbsRecollected;
		/// <summary>
		/// Assigned only for the two orb stages; any other State keeps the previous value, which is
		/// 0 on a new instance.
		/// </summary>
		private int _generateOrbsTutorialTarget;

		public TapSwipeOrbsTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
		{
		
		}

		protected override void Configure()
		{
			_orbsRecollected = 0;

			if(State == TutorialState.TAP_SWIPE_ORB_1)
			{
				// Must be set before the steps are built, because the mission text and analytics
				// strings below read it while Configure runs.
				_generateOrbsTutorialTarget = TutorialData.Instance.TargetOrbsRecollected1;
			}
			else if(State == TutorialState.TAP_SWIPE_ORB_2)
			{
				_generateOrbsTutorialTarget = TutorialData.Instance.TargetOrbsRecollected2;
			}
			AddSteps_Custom((a) =>
			{
				_screenController.InitTutorialMissionGraphic(TextsInGameData.Instance.TUTORIAL_MISSION_COLLECTORB,
					_orbsRecollected + "/" + _generateOrbsTutorialTarget);

				if (State == TutorialState.TAP_SWIPE_ORB_1)
				{
					ConfigAllowHudMenuButtons(false, false, false, false, false);
					ConfigAllowGenerateOnBuildings(false, false, false, true);
				}
				else if(State == TutorialState.TAP_SWIPE_ORB_2)
				{
					ConfigAllowHudMenuButtons(false, false, false, false, false);
					ConfigAllowGenerateOnBuildings(true, false, false, true);
				}

			// Cleared so the HUD menu does not show its buttons on activation during the tutorial;
			// the last step sets it back to true.
			BuilderHUDMenuScreenController.ShowButtonsOnActivate = false;
			});

			// Runs immediately in Configure rather than as a step, so the fight button is hidden
			// before any step runs; the final step clears it.
			BuilderHUDScreenController.FightButtonForcedHidden = true;
			this.AddSteps_WaitScreenLoaded<BuilderHUDScreenController>();
			this.AddSteps_WaitScreenLoaded<BuilderHUDMenuScreenController>();
			this.AddSteps_WaitScreenLoaded<BuilderHUDFreemiumBarScreenController>();
			this.AddSteps_WaitTransitionBegin<BuilderHUDFreemiumBarScreenController>();

			AddSteps_Custom((a) =>
			{
				// Generation enabled by the first step is turned off again once the HUD screens
				// have loaded.
				ConfigAllowGenerateOnBuildings(false, false, false, false);

			if (State == TutorialState.TAP_SWIPE_ORB_1)
				BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsOnly(true, false);
			else
				BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
			});
			
			if(State == TutorialState.TAP_SWIPE_ORB_2)
			{
				// Checked at build time: if the temple is animating or due to change, input stays
				// locked for the animation plus half a second.
				if ((BuilderScreenController.ScreenController.AnimatedTempleChanging || BuilderScreenController.ScreenController.HasToChangeTemple()))
				{
					AddSteps_LockInput();
					AddSteps_WaitSeconds(BuilderScreenController.ScreenController.TempleAnimationDuration + 0.5f);
					AddSteps_UnlockInput();
				}
			}

			if(State == TutorialState.TAP_SWIPE_ORB_1)
			{
				AddSteps_LockInput();
				AddSteps_WaitSeconds(2f);

				AddSteps_EnableBlackBackground();
				AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_WELCOME, _tutorialData.GetOffset(0));
				AddSteps_AnalyticsEvents("01", "Start_ftue", "af_Tutorial_start");
				// The welcome message stays up until the player taps the tutorial screen mask.
				AddSteps_WaitInput(GetTutorialBackgroundButton);
				AddSteps_HideMessage();
				AddSteps_DisableBlackBackground();

				AddSteps_UnlockInput();
			}

			AddSteps_PointControlInput(GetTutorialTapHandPointTo, _tutorialData.GetPointer(0), 
				TutorialScreenView.PointerAnimationType.Swipe);
			AddSteps_Custom((a) => 
			{
				BuilderScreenController.ScreenController.ActivateTempleMask(1.5f);
				// The tap feedback condition always returns true, and its radius and angle come
				// from the same pointer config as the swipe hand.
				TutorialScreenController.ScreenController.StartTapFeedback(_timeline, ()=> { return true; }, 1f, _tutorialData.GetOffset(1),
					_tutorialData.GetPointer(0).Radius, _tutorialData.GetPointer(0).Angle, TutorialScreenView.PointerAnimationType.Swipe);
			});
			AddSteps_ShowMission();

			if(State == TutorialState.TAP_SWIPE_ORB_1)
			{
				AddSteps_AnalyticsEvents("02", "Collect_Orbs_" + _generateOrbsTutorialTarget);
			}
			else if (State == TutorialState.TAP_SWIPE_ORB_2)
			{
				AddSteps_AnalyticsEvents("11", "Collect_Orbs_" + _generateOrbsTutorialTarget);
			}

			AddSteps_WaitCustomEvent(SubscribeCustomEventCollectOrbs);

			AddSteps_Custom((a) =>
			{
				TutorialScreenController.ScreenController.EndTapFeedback();
				BuilderScreenController.ScreenController.DesativateTempleMask(0.2f);
				BuilderScreenController.ScreenController.SetTempleMaskDefaultHeight();
			});
			AddSteps_DisableMaskAndPointer();
			AddSteps_CompleteMission(_generateOrbsTutorialTarget + "/" + _generateOrbsTutorialTarget);

			if (State == TutorialState.TAP_SWIPE_ORB_1)
			{
				AddSteps_AnalyticsEvents("03", "OrbsCollected");
			}
			else if (State == TutorialState.TAP_SWIPE_ORB_2)
			{
				AddSteps_AnalyticsEvents("12", "OrbsCollected");
			}

			AddSteps_Custom((a) =>
				{
					BuilderHUDScreenController.FightButtonForcedHidden = false;
					ShowHUDButtons(true, true);
					BuilderHUDMenuScreenController.ShowButtonsOnActivate = true;
				});
		}
			
		private ControlInput GetTutorialBackgroundButton()
		{
			TutorialScreenView view = TutorialScreenController.ScreenController.View as TutorialScreenView;
			return view.ScreenMask;
		}

		private ControlInput GetTutorialTapHandPointTo()
		{
			TutorialScreenView view = TutorialScreenController.ScreenController.View as TutorialScreenView;
			return view.TapHandPointTo;
		}

		private void SubscribeCustomEventCollectOrbs(bool subscribe, object customData)
		{
			if(subscribe)
			{
				BuilderScreenController.OnTapZone += OnTapZoneHandler;
			}
			else
			{
				BuilderScreenController.OnTapZone -= OnTapZoneHandler;
			}
		}
		private void OnTapZoneHandler()
		{
			// Taps beyond the target are ignored, so NextStep fires once: with target 3, the third
			// tap shows "3/3" and moves on. With a target of 0 the guard never passes and no tap
			// is counted.
			if(_orbsRecollected < _generateOrbsTutorialTarget)
			{
				++_orbsRecollected;
				TutorialScreenController.ScreenController.SetMissionProgress(_orbsRecollected + "/" + _generateOrbsTutorialTarget);

				if(_orbsRecollected >= _generateOrbsTutorialTarget)
					TutorialManager.Instance.NextStep(_timeline);
			}
		}
	}
}
