/*
 * Walks the player through healing a wounded deck hero with a life potion. Configure only queues
 * steps on the base timeline: the HUD heroes button, the wounded hero's card, the hero info heal
 * button, then the big potion button in the heal popup. The lambdas run later, so values that
 * exist only once a screen is open (the card input, the popup) are kept in locals that an earlier
 * custom step fills and later steps read. A custom-event step advances the timeline through
 * TutorialManager.NextStep once the heroes panel reports its cards ready.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Tutorial
{
	public class PotionsTutorial : CocTutorial
	{
		public PotionsTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
		{
		}

		protected override void Configure()
		{
			// Read once while steps are being registered, not when the card step runs, so the card
			// pointed at belongs to the hero that was wounded at configure time.
			int woundedHeroId = HeroesManager.Instance.GetDeckWoundedHeroId();
			ControlInput woundedHeroControlInput = null;

			AddSteps_WaitScreenLoaded<BuilderHUDMenuScreenController>();

			AddSteps_Custom((a) =>
            {
				// ActiveSave is switched off after a forced save and set back to true only in the
				// final custom step; one life potion is granted for the heal.
				UserManager.Instance.ActiveSave = false;
				UserManager.Instance.SavePlayerData(true);

                // Add a life potion
                UserManager.Instance.ModifyLifePotionM(1,"Tutorial");

                AnalyticsManager.Instance.SendEventPostTutorial("Potions", true);
			});

			AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_POTION_1, _tutorialData.GetOffset(0));
			AddSteps_MaskAndPointControlInput(GetHUDMenuHeroesButton, _tutorialData.GetPointer(0));
			AddSteps_WaitInput(GetHUDMenuHeroesButton);
			
			AddSteps_WaitScreenLoaded<BuilderPanelHeroesScreenController>();
			// Card rotations, dragging and removal are turned off on the heroes panel; only
			// dragging and removal are re-enabled, in the last step.
			AddSteps_Custom((a) =>
			{
				BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
				BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(false);
				BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(false);
			});
			
			AddSteps_DisableMaskAndPointer();
			AddSteps_HideMessage();
			// The wait for the card cascade runs with input locked and ends through
			// OnHeroesOpenEventHandler.
			AddSteps_LockInput();
			AddSteps_WaitCustomEvent(SubscribeCustomEventHeroesMenuOpen);
			AddSteps_UnlockInput();
			
			AddSteps_Custom((a) =>
			{
				// Resolved here rather than at configure time because the card controls exist only
				// once the panel has initialised them; the two steps below read this captured
				// local through lambdas.
				woundedHeroControlInput = GetCardControlInput(woundedHeroId);
			});
			
			AddSteps_MaskAndPointControlInput(() => 
			{ 
				return woundedHeroControlInput; 
			}, _tutorialData.GetPointer(1));
			
			AddSteps_WaitInput(() =>
			{
				return woundedHeroControlInput;
			});
			
			AddSteps_WaitScreenLoaded<BuilderHeroInfoScreenController>();
			AddSteps_Custom((a) =>
			{
				BuilderHeroInfoScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
			});
			AddSteps_DisableMaskAndPointer();
			AddSteps_MaskAndPointControlInput(GetHeroInfoHealButton, _tutorialData.GetPointer(2));
			AddSteps_WaitInput(GetHeroInfoHealButton);
			AddSteps_DisableMaskAndPointer();
			
			PopupHealHero popup = null;
			// The heal popup is fetched after the heal button click, and the mask and wait lambdas
			// below dereference it, so they depend on this step running first.
			AddSteps_Custom((a) =>
			{
				popup = PopupsScreenController.GetPopup(PopupsScreenController.HealHeroPopup) as PopupHealHero;
			});
			
			AddSteps_MaskAndPointControlInput(() =>
			{
				return popup.UseBigPotionButton;
			}, _tutorialData.GetPointer(3), () => { return popup.FocusOnHeal; }, () => { return popup.FocusOnHero; });
			
			AddSteps_WaitInput(() =>
			{
				return popup.UseBigPotionButton;
			});
			AddSteps_DisableMaskAndPointer();
			
			AddSteps_Custom((a) =>
			{
				UserManager.Instance.ActiveSave = true;
				// Saving is re-enabled and the free-tutorial flag at the index of this trigger's
				// enum value is set.
				UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.BATTERIES_BUILDING_POPUP] = true;
                AnalyticsManager.Instance.SendEventPostTutorial("Potions", false);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(true);
				BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(true);
			});
		}
		
		public ControlInput GetHUDMenuHeroesButton()
        {
			BuilderHUDMenuScreenView view = BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView;
			return view.ButtonHeroesControlInput;
        }
		
		public ControlInput GetHeroInfoHealButton()
		{
			BuilderHeroInfoScreenView view = BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView;
			return view.HealButtonControlInput;
		}

		public ControlInput GetCardControlInput(int deadHeroId)
		{
			BuilderPanelHeroesScreenView view = BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView;
			return view.GetHeroCardControlById(deadHeroId).CardControlInput;
		}

		/// <summary>
		/// Detaches first so repeated subscribe calls never register the handler twice, and a false
		/// argument only detaches. If the panel's cards are already initialised, the event may
		/// already have fired, so the timeline is advanced at once instead.
		/// </summary>
		private void SubscribeCustomEventHeroesMenuOpen(bool subscribe, object customData)
		{
			BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished -= OnHeroesOpenEventHandler;
			
			if (subscribe)
			{
				if (BuilderPanelHeroesScreenController.ScreenController != null &&
				    (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CardsInitialized)
				{
					OnHeroesOpenEventHandler();
				}
				else
				{
					BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished += OnHeroesOpenEventHandler;
				}
			}
		}
		
		private void OnHeroesOpenEventHandler()
		{
			TutorialManager.Instance.NextStep(_timeline);
		}
	}
}
