/*
 * Runs one of four recruit-units tutorial stages, chosen by State, in which the player generates
 * units from the building of their best unit type until UserManager's Strength reaches a per-stage
 * target from TutorialData. The first custom step raises the freemium bar above other screens,
 * restricts HUD buttons and building generation to that building, points at it and masks it,
 * starts tap feedback, sets up the mission text and sends the stage's initial analytics event. The
 * tutorial then waits on OnTapGenerateBuilding, whose handler updates mission progress and moves
 * the timeline on at the target. The closing steps undo the generation restriction, free
 * production and sorting order, and send the final analytics event.
 */
using System.Collections.Generic;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using UnityEngine;
using static ClashOfClickers.Documents.User;
using UnityEngine.UI;

namespace ClashOfClickers.Tutorial
{
	public class RecruitUnitsTutorial : CocTutorial
	{
		/// <summary>
		/// Maps each of the four recruit stages to its pair of analytics step indexes; indexing it
		/// with any other State throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<TutorialState, AnalyticsStepIndexes> AnalyticsStepIndexesDictionary;
		private const string AnalyticsInitialStepActionFormat = "Recruit_Units{0}_{1}";
		private const string AnalyticsFinalStepActionFormat = "Units{0}Recruited_{1}";

		public RecruitUnitsTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
		{
			AnalyticsStepIndexesDictionary = new Dictionary<TutorialState, AnalyticsStepIndexes> ()
			{
				{ TutorialState.RECRUIT_UNITS_1, new AnalyticsStepIndexes("04", "05") },
				{ TutorialState.RECRUIT_UNITS_2, new AnalyticsStepIndexes("19", "20") },
				{ TutorialState.RECRUIT_UNITS_3, new AnalyticsStepIndexes("29", "30") },
				{ TutorialState.RECRUIT_UNITS_4, new AnalyticsStepIndexes("49", "50") }
			};
		}

		protected override void Configure()
		{
			this.AddSteps_WaitScreenLoaded<BuilderHUDFreemiumBarScreenController>();
			this.AddSteps_WaitTransitionBegin<BuilderHUDFreemiumBarScreenController>();
			AddSteps_Custom((a) =>
			{
				// Raised to 81 for the duration of the stage; the last step puts it back to 60.
				CocScreenManager.Instance.ChangeScreenSortingOrder(BuilderHUDFreemiumBarScreenController.ScreenController, 81);

				if (State == TutorialState.RECRUIT_UNITS_1)
				{
					BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsOnly(true, false);
				}
				else
				{
					BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);	
				}

				GameBuilderManager.BuildingType bestUnit = GameBuilderManager.Instance.GetBestUnit();
				int unitTypeIndex = (int)bestUnit;

				// Both flags compare TutorialState enum order, so these buttons are allowed only
				// in stages ordered after the named ones.
				bool allowFightButton = State > TutorialState.RECRUIT_UNITS_3;
				bool allowOptionsButton = State > TutorialState.RECRUIT_UNITS_9;

				ConfigAllowHudMenuButtons(false, allowFightButton, allowFightButton, allowOptionsButton, false);

				// Only the building matching the best unit may generate: for example, a best unit
				// of B enables just the second flag.
				ConfigAllowGenerateOnBuildings(bestUnit == GameBuilderManager.BuildingType.A,
					bestUnit == GameBuilderManager.BuildingType.B, bestUnit == GameBuilderManager.BuildingType.C, true);

				Graphic graphic = BuilderHUDScreenController.ScreenController.GetBuildingTransform(bestUnit).GetComponent<Graphic>();
				// The pointer settings here and the focus mask below are both indexed by the best
				// unit's enum value cast to int.
				_screenController.PointGraphic
					(graphic, _tutorialData.GetPointer(unitTypeIndex), 
						TutorialScreenView.PointerAnimationType.Tap);

				_screenController.MaskGraphic(GetBuilderHUDFocusOnBuildingsGraphic(unitTypeIndex));
				StartTapFeedback(() => { return true;}, 
					1f, graphic, unitTypeIndex);

				int targetRecruitUnits = GetTargetRecruitUnits();
				_screenController.InitTutorialMissionGraphic(TextsInGameData.Instance.GetRecruitUnitsTutorialMissionName(bestUnit), 
					"0/" + targetRecruitUnits);

				AnalyticsManager.Instance.SendEventTutorial(AnalyticsStepIndexesDictionary[State].InitialStep, 
					string.Format(AnalyticsInitialStepActionFormat, bestUnit, targetRecruitUnits));

				// Free production stays on through the wait and is switched off by the step that
				// follows it.
				GameBuilderManager.Instance.SetFreeUnitProduction(true);
			});
			AddSteps_ShowMission();
			AddSteps_WaitCustomEvent(SubscribeCustomEventRecruitUnits);
			AddSteps_Custom((a) =>
			{
				ConfigAllowGenerateOnBuildings(false, false, false, false);
				_screenController.DisablePointer();
				_screenController.EndTapFeedback();
			});
			AddSteps_DisableMaskAndPointer();
			// The target is read when Configure runs, not when the step runs, so this text uses
			// the State at build time.
			AddSteps_CompleteMission(GetTargetRecruitUnits() + "/" + GetTargetRecruitUnits());
			AddSteps_LockInput();
			AddSteps_WaitSeconds(1f);
			AddSteps_UnlockInput();
			AddSteps_Custom((a) =>
			{
				GameBuilderManager.Instance.SetFreeUnitProduction(false);

				GameBuilderManager.BuildingType bestUnit = GameBuilderManager.Instance.GetBestUnit();

				AnalyticsManager.Instance.SendEventTutorial(AnalyticsStepIndexesDictionary[State].FinalStep,
					string.Format(AnalyticsFinalStepActionFormat, bestUnit, _screenController.TapFeedbackTimesCounter));

				CocScreenManager.Instance.ChangeScreenSortingOrder(BuilderHUDFreemiumBarScreenController.ScreenController, 60);
			});
		}
			
		private int GetTargetRecruitUnits()
		{
			switch(State)
			{
				case TutorialState.RECRUIT_UNITS_1:
					return TutorialData.Instance.TargetRecruitUnits1;
				case TutorialState.RECRUIT_UNITS_2:
					return TutorialData.Instance.TargetRecruitUnits2;
				case TutorialState.RECRUIT_UNITS_3:
					return TutorialData.Instance.TargetRecruitUnits3;
				case TutorialState.RECRUIT_UNITS_4:
					return TutorialData.Instance.TargetRecruitUnits4;
				// Any State outside the four stages yields 0, so the handler moves on at the first
				// tap once Strength is at least 0.
				default:
					return 0;
			}
		}

		private Graphic GetBuilderHUDFocusOnBuildingsGraphic(int unitTypeIndex)
		{
			return (BuilderHUDScreenController.ScreenController.View as BuilderHUDScreenView).FocusOnBuildings[unitTypeIndex];
		}

		private void SubscribeCustomEventRecruitUnits(bool subscribe, object customData)
		{
			BuilderScreenController.OnTapGenerateBuilding -= OnTapGenerateBuildingHandler;
			if(subscribe)
			{
				BuilderScreenController.OnTapGenerateBuilding += OnTapGenerateBuildingHandler;
			}
		}
		private void OnTapGenerateBuildingHandler()
		{
			int targetRecruitUnits = GetTargetRecruitUnits();

			_screenController.SetMissionProgress
				(Mathf.Clamp(UserManager.Instance.Strength, 0, targetRecruitUnits) + "/" + targetRecruitUnits);

			// Reaching the target ends the wait on this event by moving the timeline to its next
			// step.
			if(UserManager.Instance.Strength >= targetRecruitUnits)
				TutorialManager.Instance.NextStep(_timeline);

		}

		private class AnalyticsStepIndexes
		{
			public readonly string InitialStep;
			public readonly string FinalStep;

			public AnalyticsStepIndexes(string initialStep, string finalStep)
			{
				InitialStep = initialStep;
				FinalStep = finalStep;
			}
		}
	}

}
