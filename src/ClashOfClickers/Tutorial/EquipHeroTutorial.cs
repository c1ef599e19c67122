/*
 * Queues the steps that guide the player through opening the heroes menu, dragging the first hero
 * card onto a deck slot, and closing the menu. If the temple is changing, input is first locked
 * while that animation plays. heroControlInput and the four handler delegates are captured by the
 * custom steps, so later steps use the card control an earlier step stored. Handlers and
 * wait-event subscriptions are always removed before being added, and a later step removes the
 * card and drag handlers again.
 */
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using ClashOfClickers.UI;
using System;
using ClashOfClickers.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ClashOfClickers.Tutorial
{
	public class EquipHeroTutorial : CocTutorial
	{
		public EquipHeroTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams) {}

		protected override void Configure()
		{
			// Stays null until the drag-instructions step assigns it, so the mask-disable and
			// cleanup steps that read it must stay after that step.
			ControlInput heroControlInput = null;

			// Pressing the card stops the pointer timer animation, and releasing it (below)
			// restarts it.
			OnInputDownDelegate cardDownDelegate = delegate(IControlInput controlInput, PointerEventData pointerData) {
				_screenController.AnimatePointerTimer(false);
			};

			OnInputUpDelegate cardUpDelegate = delegate(IControlInput controlInput, PointerEventData pointerData) {
				_screenController.AnimatePointerTimer(true);
			};

			Action heroStartDraggingDelegate = delegate() {
				_screenController.PointControlInput(
					_screenController.TapHandPointTo, 
					_tutorialData.GetPointer(1),
					TutorialScreenView.PointerAnimationType.EquipHeroTapHold);
			};

			// Moves the pointer back to the tap-hold-swipe animation and restarts its timer. It is
			// also invoked directly when the drag step begins, to show the first hint.
			Action heroCancelDraggingDelegate = delegate() {
				_screenController.PointControlInput(
					_screenController.TapHandPointTo, 
					_tutorialData.GetPointer(1),
					TutorialScreenView.PointerAnimationType.EquipHeroTapHoldSwipe);

				_screenController.AnimatePointerTimer(true);
			};




			///////////////////////////
			/// CHANGE TEMPLE
			/// 
			if(BuilderScreenController.ScreenController.AnimatedTempleChanging || BuilderScreenController.ScreenController.HasToChangeTemple())
			{
				// Blocks the tutorial until the temple animation ends: input stays locked for the
				// animation duration plus 0.5 s, so a duration of 2 gives a 2.5 s wait.
				AddSteps_Custom(delegate(object customData) {
					ConfigAllowHudMenuButtons(false, true, true, false, false);
				});

				AddSteps_LockInput();
				AddSteps_WaitSeconds(BuilderScreenController.ScreenController.TempleAnimationDuration+0.5f);
				AddSteps_UnlockInput();
			}




			///////////////////////////
			/// CONTEXTO
			/// 
			AddSteps_Custom(delegate(object customData) {
				BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
				ConfigAllowHudMenuButtons(false, true, true, true, false);
				ConfigAllowGenerateOnBuildings(true, true, false, true);
				ConfigAllowGenerateOnBuildings(false, false, false, false);
				AnalyticsManager.Instance.SendEventTutorial("26", "TH", true);
			});
				
	
			AddSteps_PerfectMaskAndPointControlInput(
				GetHeroesMenuButton,
				_tutorialData.GetPointer(0),
				GetHeroesMenuButtonTransform);

				
			AddSteps_ShowMessage(
				TextsInGameData.Instance.TUTORIAL_CONTEXT_EQUIPHERO,
				_tutorialData.GetOffset(0));

			AddSteps_WaitInput(
				GetHeroesMenuButton);



			// Input is locked right after the button is released, so nothing can be tapped while
			// the heroes menu loads and its cards cascade in.
			AddSteps_PerfectDisableMaskAndPointer(GetHeroesMenuButtonTransform);


			AddSteps_LockInput();





			///////////////////////////
			/// ABRIR MENU HEROES
			/// /// Espera a que se abra completamente.
			/// 
			AddSteps_WaitScreenLoaded<BuilderPanelHeroesScreenController>();

			AddSteps_Custom(delegate(object customData) {
				// Rotations are off only during this play-in and are turned back on in the cleanup
				// step after the card drop.
				BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
			});

			AddSteps_HideMessage();

			// The extra second below runs only after the card cascade has finished.
			AddSteps_WaitCustomEvent(SubscribeCustomEventHeroesMenuOpen);

			AddSteps_WaitSeconds(1.0f);

			AddSteps_UnlockInput();




			///////////////////////////
			/// INSTRUCCIONES ARRASTRAR CARTA
			/// /// Configura la carta y el boton.
			/// 
			AddSteps_Custom(delegate(object customData) {
				BuilderPanelHeroesScreenView view = BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView;

				AnalyticsManager.Instance.SendEventTutorial("27", "TH_Hold", false);

				// Card clicking and deck dropping are switched off and scrolling is restricted,
				// leaving the dragging hint and the highlighted deck button as the guide.
				BuilderPanelHeroesScreenController.ScreenController.EnableCardClicking(false);
				BuilderPanelHeroesScreenController.ScreenController.EnableDeckDropping(false, true, false);
				BuilderPanelHeroesScreenController.ScreenController.EnableScrolling(false, true);

				// The first card by order is the one the player must drag.
				heroControlInput = view.GetHeroCardControlByOrder(0).CardControlInput;

				// Removing each handler before adding it keeps a handler from being attached twice
				// if this step runs again.
				heroControlInput.OnInputDownEvent -= cardDownDelegate;
				heroControlInput.OnInputDownEvent += cardDownDelegate;
				heroControlInput.OnInputUpEvent -= cardUpDelegate;
				heroControlInput.OnInputUpEvent += cardUpDelegate;

				heroCancelDraggingDelegate.Invoke();

				BuilderPanelHeroesScreenController.OnHeroStartDragging -= heroStartDraggingDelegate;
				BuilderPanelHeroesScreenController.OnHeroStartDragging += heroStartDraggingDelegate;

				BuilderPanelHeroesScreenController.OnHeroCanceledDragging -= heroCancelDraggingDelegate;
				BuilderPanelHeroesScreenController.OnHeroCanceledDragging += heroCancelDraggingDelegate;


				_screenController.PerfectBringObject(heroControlInput.transform);
				_screenController.PerfectMaskControlInput(heroControlInput, view.DeckButtonControlInput2.GetComponent<Graphic>());
			});

			// Finishes only when a hero is dropped on the first deck.
			AddSteps_WaitCustomEvent(SubcribeCustomEventDropHeroCardOnDeck1);

			AddSteps_PerfectDisableMaskAndPointer(delegate() {
				return heroControlInput.transform;
			});

			// Restores clicking, dropping, scrolling and rotations with values different from the
			// restricted ones, then detaches the card and drag handlers.
			AddSteps_Custom(delegate(object a) {
				BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = true;

				BuilderPanelHeroesScreenController.ScreenController.EnableCardClicking(true);
				BuilderPanelHeroesScreenController.ScreenController.EnableDeckDropping(true, true, true);
				BuilderPanelHeroesScreenController.ScreenController.EnableScrolling(true, false);

				heroControlInput.OnInputDownEvent -= cardDownDelegate;
				heroControlInput.OnInputUpEvent -= cardUpDelegate;

				BuilderPanelHeroesScreenController.OnHeroStartDragging -= heroStartDraggingDelegate;
				BuilderPanelHeroesScreenController.OnHeroCanceledDragging -= heroCancelDraggingDelegate;
			});


			///////////////////////////
			/// CERRAR MENU HEROES
			/// 
			AddSteps_MaskAndPointControlInput(
				GetHeroesMenuCloseButton,
				_tutorialData.GetPointer(2));

			// Waits for the close tap; the two strings go to the input-wait step along with the
			// button.
			AddSteps_WaitInput(
				GetHeroesMenuCloseButton,
				"28", "TXHeroe");

			AddSteps_DisableMaskAndPointer();
		}

		ControlInput GetHeroesMenuButton() 
		{ 
			return BuilderHUDMenuScreenController.ScreenController.HeroesControlInput;	
		}

		Transform GetHeroesMenuButtonTransform() 
		{ 
			return BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.transform;	
		}

		/// <summary>
		/// Always unsubscribes first, so a call with false only tears down. When subscribing,
		/// finishes at once if the cards are already initialized, because the cascade event would
		/// not fire again.
		/// </summary>
		void SubscribeCustomEventHeroesMenuOpen(bool subscribe, object customData)
		{
			BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished -= OnTutorialEventFinished;

			if (subscribe)
			{
				if ((BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CardsInitialized)
					OnTutorialEventFinished();

				else
					BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished += OnTutorialEventFinished;
			}
		}

		/// <summary>
		/// Same remove-then-add pattern; a call with false only unsubscribes.
		/// </summary>
		void SubcribeCustomEventDropHeroCardOnDeck1(bool subscribe, object customData)
		{
			BuilderPanelHeroesScreenController.OnHeroDropedOnDeck1 -= OnTutorialEventFinished;

			if (subscribe)
				BuilderPanelHeroesScreenController.OnHeroDropedOnDeck1 += OnTutorialEventFinished;
		}

		ControlInput GetHeroesMenuCloseButton() 
		{ 
			return (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CloseButtonControlInput;	
		}
	}
}
