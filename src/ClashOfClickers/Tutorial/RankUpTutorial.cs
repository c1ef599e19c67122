/*
 * Guides the player through ascending a hero by building, in Configure, an ordered list of
 * tutorial steps. The steps open the hero's ascend page, make sure the ascension can be paid for,
 * point at the confirm button, and then wait for the ascend result and for the ascend screen to
 * close. If the hero info screen is not already visible, extra steps first open the heroes menu,
 * wait for its card cascade, click the first hero card and switch to the ascend page. The private
 * getters are handed to steps as method groups, so each button is looked up when its step runs
 * rather than when Configure runs. The Subscribe methods attach or detach OnTutorialEventFinished
 * for the waits that depend on screen events.
 */
using UnityEngine;

using TaldeNor.DesignPatterns;
using TaldeNor.UI;

using ClashOfClickers.Managers;
using ClashOfClickers.UI;

namespace ClashOfClickers.Tutorial
{
	public class RankUpTutorial : CocTutorial
	{
		public RankUpTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
		{
		}

		protected override void Configure()
		{
			// Visibility is checked once, while Configure builds the steps, so this branch is
			// fixed for the whole run of the tutorial.
			if (!TaldeNor.UI.ScreenManager.Instance.IsScreenVisible<ClashOfClickers.UI.BuilderHeroInfoScreenController>()) {
				//Open heroes panel
				AddSteps_LockInput ();
				AddSteps_Custom ((a) => 
					{
						BuilderHUDMenuScreenController.ScreenController.OpenOrCloseHeroesMenu (false);
					}
				);
				// The card click in the next step needs the panel's cards to exist, so this wait
				// holds until the cascade-finished event fires.
				AddSteps_WaitCustomEvent (SubscribeCustomEventHeroesPanelCascadeEnd);
				//Open heroe info screen with ascend panel
				AddSteps_Custom((a) => {
					BuilderPanelHeroesScreenView view = BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView;
					ControlInput control = view.GetHeroCardControlById(0).CardControlInput;
					// Card id 0 is clicked from code, and the info view it opens is read from its
					// controller and switched straight to the ascend page.
					control.GetComponent<HeroCardControl>().RunCardClickAction();
					BuilderHeroInfoScreenView infoView = (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView);
					infoView.ChangeToPage(BuilderHeroInfoScreenView.HeroPages.ASCEND);
				});
				AddSteps_UnlockInput ();
			}
				
			AddSteps_LockInput();
			AddSteps_WaitSeconds(1);
			AddSteps_UnlockInput();

			AddSteps_Custom((a) => 
				{
					BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
					BuilderHeroInfoScreenView heroInfoView = (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView);
					// Switched off so that tapping the ascend button during the tutorial skips the
					// purchase confirmation; the step after the tap switches it back on.
					BuilderHeroInfoScreenController.ScreenController.AskForBuyAscendConfirmation = false;
					CocDouble cost = HeroesManager.Instance.GetAscendPrice(heroInfoView.CurrentHeroData);
					// Resource2 is only changed when the balance is below the ascend price, so
					// that the player can pay for this ascension.
					if(UserManager.Instance.Resource2 < cost)
						UserManager.Instance.ModifyResource2(cost, "Tutorial");
					HeroesManager.AscendRequisite[] requisites = HeroesManager.Instance.GetHeroAscendRequisites(heroInfoView.CurrentHeroData);
					foreach(HeroesManager.AscendRequisite requisite in requisites)
					{
						if(!requisite.IsMet())
							UserManager.Instance.ModifyUserInventoryItem(requisite.Collectable, requisite.Amount - UserManager.Instance.GetInventoryItemCount(requisite.Collectable), "Tutorial");
					}
				}
			);
			AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_RANKUP_1, _tutorialData.GetOffset(0));
			AddSteps_PerfectMaskAndPointControlInput(GetConfirmAscendButton, _tutorialData.GetPointer(0), GetConfirmAscendButtonTransform, null);
			AddSteps_WaitInput(GetConfirmAscendButton, "63", "TH_Ascend");
			AddSteps_HideMessage();
			AddSteps_PerfectDisableMaskAndPointer(GetConfirmAscendButtonTransform, null);
			//Confirm ascension
			AddSteps_Custom((a) => 
				{
					BuilderHeroInfoScreenController.ScreenController.AskForBuyAscendConfirmation = true;
				}
			);
			// Blocks until the ascend screen reports its result; the mission is then marked
			// complete with an empty progress text.
			AddSteps_WaitCustomEvent(SubscribeCustomEventResultAscend);
			AddSteps_CompleteMission(string.Empty);
			AddSteps_AnalyticsEvents("64", "Ascend_Screen", null, false);
			//Close heroe info screen
			AddSteps_WaitCustomEvent(SubscribeCustomEventCloseAscend);
			AddSteps_Custom((a) =>
				{
					BuilderHeroInfoScreenController.ScreenController.OnBackButtonClicked();
				}
			);
			AddSteps_AnalyticsEvents("65", "TXLevelUp", null, false);
			//Close heroes menu
			AddSteps_MaskAndPointControlInput(
				GetCloseHeroesMenuButton, _tutorialData.GetPointer (2), null, null, false,
				TutorialScreenView.PointerAnimationType.Tap, true, true, .0f);
			AddSteps_WaitInput(GetCloseHeroesMenuButton, "66", "TXHeroe");
			AddSteps_DisableMaskAndPointer();
		}

		private ControlInput GetConfirmAscendButton()
		{
			// Requires the controller's view to be a BuilderHeroInfoScreenView, since the as-cast
			// otherwise yields null and the member access throws; the sibling getters share this
			// precondition.
			return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).AscendButtonRarity.ControlInput;
		}

		private Transform GetConfirmAscendButtonTransform()
		{
			return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).AscendButtonRarity.ControlInput.transform;
		}

		private UnityEngine.UI.Graphic GetFocusOnAscendGraphic()
		{
			return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).FocusOnAscend;
		}

		private ControlInput GetCloseHeroInfoButton()
		{
			return (BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView).CloseButtonControlInput;
		}

		private ControlInput GetCloseHeroesMenuButton()
		{
			return (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CloseButtonControlInput;
		}
			
		private void SubscribeCustomEventHeroesPanelCascadeEnd(bool subscribe, object customData)
		{
			// Removing first keeps repeated subscribe calls from attaching the handler twice,
			// because -= on a handler that is not attached does nothing; with subscribe false this
			// only detaches.
			BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished -= OnTutorialEventFinished;
			if(subscribe)
			{
				BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished += OnTutorialEventFinished;
			}
		}

		private void SubscribeCustomEventResultAscend(bool subscribe, object customData)
		{
			BuilderHeroAscendScreenController.OnAscendResult -= OnTutorialEventFinished;
			if(subscribe)
			{
				BuilderHeroAscendScreenController.OnAscendResult += OnTutorialEventFinished;
			}
		}

		private void SubscribeCustomEventCloseAscend(bool subscribe, object customData)
		{
			BuilderHeroAscendScreenController.OnAscendScreenDeactivate -= OnTutorialEventFinished;
			if(subscribe)
			{
				BuilderHeroAscendScreenController.OnAscendScreenDeactivate += OnTutorialEventFinished;
			}
		}
	}
}
