/*
 * Guides the player through a first prestige and then the skill tree, as steps registered in
 * Configure and run later by the base timeline. The prestige part (HUD button, prestige panel,
 * confirmation popup, result popup, free soul gacha in the shop) is added only when the stored
 * prestige progress is zero; the skill tree part is always added. Custom steps capture popups and
 * shop cells into locals, and later lambdas read them, so step order matters. Event-driven waits
 * attach handlers that each call TutorialManager.NextStep on this timeline.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.Tutorial
{
	public class PrestigeTutorial : CocTutorial
	{
		public PrestigeTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
		{
		}

		protected override void Configure()
		{
			AddSteps_WaitScreenLoaded<BuilderHUDMenuScreenController>();
			
			AddSteps_Custom((a) =>
            {
                UserManager.Instance.ActiveSave = false;
                UserManager.Instance.SavePlayerData(true);
                
				// Called with true for all five HUD button flags.
				ConfigAllowHudMenuButtons(true, true, true, true, true);
			});
			
			// Evaluated once at configure time, not when steps run: with any non-zero stored value
			// the prestige walkthrough is left out and only the skill tree steps below are queued.
			if (UserManager.Instance.TutorialProgress.Prestige == 0)
			{
				AddSteps_Custom((a) =>
                {
                    AnalyticsManager.Instance.SendEventPostTutorial("Prestige", true);
                });
				
				// Focus on prestige button and wait for input
				AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_PRESTIGE_1, _tutorialData.GetOffset(0));
				AddSteps_MaskAndPointControlInput(
					GetHUDMenuPrestigeButton,
					_tutorialData.GetPointer(0));
				AddSteps_WaitInput(GetHUDMenuPrestigeButton);
				
				// Go to the menu and wait for the input
				AddSteps_WaitScreenLoaded<BuilderPanelPrestigeScreenController>();
				AddSteps_DisableMaskAndPointer();
				AddSteps_HideMessage();
			
				// No first focus graphic is passed; only the panel's rewards area is given as the
				// second.
				AddSteps_MaskAndPointControlInput(GetPrestigeButton,
					_tutorialData.GetPointer(1), null,
					GetPrestigeFocusOnRewards);
				AddSteps_WaitInput(GetPrestigeButton);

				// Upon the player clicks the prestige button
				// Get the Confirmation popup
				// Focus on the reward button
				// Wait for the reward button click
				AddSteps_DisableMaskAndPointer();
			
				// Filled by the next custom step once the prestige click has opened the
				// confirmation popup; the lambdas below read it when their steps run, not now.
				PopupPrestigeConfirmation confirmationPopup = null;
			
				AddSteps_Custom((a) =>
				{
					confirmationPopup = PopupsScreenController.GetPopup(PopupsScreenController.PrestigeConfirmationPopup) as PopupPrestigeConfirmation;
				});
			
				AddSteps_MaskAndPointControlInput(() => { return confirmationPopup.AcceptButtonControlInput; }, _tutorialData.GetPointer(2),
					null, () => { return confirmationPopup.FocusOnRewards; });
				AddSteps_WaitInput(() => { return confirmationPopup.AcceptButtonControlInput; });
				AddSteps_DisableMaskAndPointer();
			
				// Upon the player clicks the collect rewards button
				// Wait for the prestige animations to end
				// Open the popup with the prestige result
				AddSteps_WaitCustomEvent(SubscribeCustomEventPrestigeAnimationFinished);
			
				PopupPrestigeResult resultPopup = null;
			
				AddSteps_Custom((a) =>
				{
					resultPopup = PopupsScreenController.GetPopup(PopupsScreenController.PrestigeResultPopup) as PopupPrestigeResult;
				});

				// Show a message and focus on the 'runes' (souls) currency
				AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_PRESTIGE_3, _tutorialData.GetOffset(1));
				AddSteps_MaskAndPointControlInput(() => { return resultPopup.RunesButtonControlInput; }, _tutorialData.GetPointer(3), null, () => { return resultPopup.FocusOnSouls; });
				AddSteps_WaitInput(() => { return resultPopup.RunesButtonControlInput; });
				AddSteps_DisableMaskAndPointer();
			
				// Wait until player click on the shop button and open the shop
				AddSteps_HideMessage();
				// The shop-open wait runs with input locked and ends through
				// OnShopOpenEventHandler.
				AddSteps_LockInput();
				AddSteps_WaitCustomEvent(SubscribeCustomEventShopMenuOpen);
			
				AddSteps_UnlockInput();


				ShopGachaCellControl gachaRowControl = null;
				BuilderShopMainScreenView builderShopMainScreenView = null;
				
				AddSteps_Custom((a) =>
				{
					// Linear search for the first gacha whose currency is 4; the loop stops as
					// soon as index is set. With currencies 1, 4, 4 index becomes 1 and i=2 is
					// never checked. If none match, index stays -1 and that value is passed to
					// GetGachaCellTransform.
					int count = EconomyManager.Instance.GetGachasCount();
					int index = -1;
					for (int i = 0; i < count && index < 0; i++)
					{
						// Currency 4 => Soul
						if (EconomyManager.Instance.GetGacha(i).Currency == 4)
						{
							index = i;
						}
					}
					
					builderShopMainScreenView = BuilderShopMainScreenController.ScreenController.View as BuilderShopMainScreenView;
					Transform gachaCellTransform = builderShopMainScreenView.GetGachaCellTransform(index);
					// The free one-gacha offer is shown on this cell and enabled in GachaManager
					// together; both flags are cleared again after the buy click.
					gachaRowControl = gachaCellTransform.GetComponent<ShopGachaCellControl>();
					
					// Activate the free gacha
					gachaRowControl.ShowFreeBuyOneGacha = true;
					gachaRowControl.Refresh();
					GachaManager.Instance.FreeBuyOneGacha = true;
				});
				
				// Show the soul gacha. Only after buy a gacha the player return to the hub 
				AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_PRESTIGE_4, _tutorialData.GetOffset(2));
				// Scrolling is disabled only from here until the buy button is clicked, while the
				// pointer targets this cell.
				AddSteps_Custom((a) =>
				{
					BuilderShopMainScreenController.ScreenController.DisableScroll();
				});
				AddSteps_MaskAndPointControlInput(()=>{return gachaRowControl.BuyOneCocButton;}, _tutorialData.GetPointer(4));
				AddSteps_WaitInput(()=>{return gachaRowControl.BuyOneCocButton;});
				AddSteps_Custom((a) =>
				{
					BuilderShopMainScreenController.ScreenController.EnableScroll();
				});
				AddSteps_DisableMaskAndPointer();

				AddSteps_HideMessage();
				// Clears both free flags and refreshes the whole shop view, then waits for the
				// gacha screen to deactivate before the menu is closed.
				AddSteps_Custom((a) =>
				{
					GachaManager.Instance.FreeBuyOneGacha = false;
					gachaRowControl.ShowFreeBuyOneGacha = false;
					builderShopMainScreenView.Refresh();
				});
				AddSteps_WaitCustomEvent(SubscribeCustomEventGachaDeactivate);
			
				// Closes the open menu, returns the UI to normal mode and saves progress as Part2
				// before the skill tree steps start.
				AddSteps_Custom((a) =>
				{
					// Close the menu
                    BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu(true, true);

					CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
					UserManager.Instance.TutorialProgress.Prestige =
						Documents.User.TutorialProgressClass.PrestigeProgress.Part2;
					UserManager.Instance.SavePlayerData(true);
				});
			}
			
			
			// Show a message and highlight the skill tree button
			AddSteps_ShowMessage(TextsInGameData.Instance.TUTORIAL_CONTEXT_SKILLTREE_1, _tutorialData.GetOffset(3));
			// Same HUD prestige button as in the first part, now with the freemium bar's prestige
			// points graphic as second focus; this is the first pointer shown when the prestige
			// part was skipped.
			AddSteps_MaskAndPointControlInput(GetHUDMenuPrestigeButton, _tutorialData.GetPointer(5),
				null, GetHUDFreemiumFocusOnPrestigeGraphic);
			AddSteps_WaitInput(GetHUDMenuPrestigeButton);
			
			// Open the skill tree panel screen
			// Highlights in the skill tree icon
			AddSteps_WaitScreenLoaded<BuilderPanelPrestigeScreenController>();
			AddSteps_DisableMaskAndPointer();
			AddSteps_HideMessage();
			// The freemium bar's prestige points graphic is reused as second focus for the skill
			// tree button.
			AddSteps_MaskAndPointControlInput(GetSkillTreeButton, _tutorialData.GetPointer(6), null, GetHUDFreemiumFocusOnPrestigeGraphic);
			AddSteps_WaitInput(GetSkillTreeButton);
			
			// Open the skill tree screen
			// Highlight a skill
			AddSteps_WaitScreenLoaded<BuilderSkillTreeScreenController>();
			AddSteps_DisableMaskAndPointer();
			AddSteps_Custom((a) =>
			{
				// Uses the TutorialData singleton's node rather than the _tutorialData field that
				// supplies pointers and offsets.
				BuilderSkillTreeScreenController.ScreenController.HighlightSkill(TutorialData.Instance.SkillTreeNode);
			});
			// Both focus graphics are given here: the bottom area first, the highlighted skill
			// second.
			AddSteps_MaskAndPointControlInput(GetSkillTreeBuySkillButton, _tutorialData.GetPointer(7),
				GetSkillTreeFocusOnBottomArea, GetSkillTreeFocusOnSkill);
			AddSteps_WaitInput(GetSkillTreeBuySkillButton);
			AddSteps_DisableMaskAndPointer();
			
			AddSteps_Custom((a) =>
			{
				// Final step: progress goes to End, saving is re-enabled, the free-tutorial flag
				// for this trigger is set, and all of it is saved in one call.
				UserManager.Instance.TutorialProgress.Prestige = Documents.User.TutorialProgressClass.PrestigeProgress.End;
				
				UserManager.Instance.ActiveSave = true;
				UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.PRESTIGE_1_BUILDING_POPUP] = true;
				UserManager.Instance.SavePlayerData(true);
				
                AnalyticsManager.Instance.SendEventPostTutorial("Prestige", false);
            });
		}

		private ControlInput GetHUDMenuPrestigeButton()
		{
			BuilderHUDMenuScreenView view = BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView;
			return view.ButtonPrestigeControlInput;
		}
		
		private ControlInput GetPrestigeButton()
		{
			BuilderPanelPrestigeScreenView view = BuilderPanelPrestigeScreenController.ScreenController.View as BuilderPanelPrestigeScreenView;
			return view.DoPrestigeBtt;
		}
		
		private ControlInput GetSkillTreeButton()
		{
			BuilderPanelPrestigeScreenView view = BuilderPanelPrestigeScreenController.ScreenController.View as BuilderPanelPrestigeScreenView;
			return view.OpenSkillTreeBtt;
		}
		
		private Graphic GetPrestigeFocusOnRewards()
		{
			BuilderPanelPrestigeScreenView view = BuilderPanelPrestigeScreenController.ScreenController.View as BuilderPanelPrestigeScreenView;
			return view.FocusOnRewards;
		}

		private ControlInput GetSkillTreeBuySkillButton()
		{
			BuilderSkillTreeScreenView view = BuilderSkillTreeScreenController.ScreenController.View as BuilderSkillTreeScreenView;
			return view.BuySkillControlInput;
		}

		private Graphic GetHUDFreemiumFocusOnPrestigeGraphic()
		{
			BuilderHUDFreemiumBarScreenView view = BuilderHUDFreemiumBarScreenController.ScreenController.View as BuilderHUDFreemiumBarScreenView;
			return view.FocusOnPrestigePoints;
		}

		private Graphic GetSkillTreeFocusOnBottomArea()
		{
			BuilderSkillTreeScreenView view = BuilderSkillTreeScreenController.ScreenController.View as BuilderSkillTreeScreenView;
			return view.FocusOnBottomArea;
		}

		private Graphic GetSkillTreeFocusOnSkill()
		{
			BuilderSkillTreeScreenView view = BuilderSkillTreeScreenController.ScreenController.View as BuilderSkillTreeScreenView;
			return view.FocusOnSkill;
		}

		/// <summary>
		/// Each subscribe helper detaches its handler before optionally attaching it, so repeated
		/// subscribe calls leave a single registration and a false argument only detaches.
		/// </summary>
		private void SubscribeCustomEventPrestigeAnimationFinished(bool subscribe, object customData)
		{
			GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimationHandler;
			
			if (subscribe)
			{
				GameBuilderManager.Instance.OnPrestigeEndAnim += OnPrestigeEndAnimationHandler;
			}
		}
		
		private void SubscribeCustomEventShopMenuOpen(bool subscribe, object customData)
		{
			BuilderShopMainScreenView.OnShopOpen -= OnShopOpenEventHandler;
			
			if (subscribe)
			{
				BuilderShopMainScreenView.OnShopOpen += OnShopOpenEventHandler;
			}
		}

		private void SubscribeCustomEventGachaDeactivate(bool subscribe, object customData)
		{
			BuilderGachaScreenController.OnGachaScreenDeactivate -= OnGachaScreenDeactivateHander;
			
			if (subscribe)
			{
				BuilderGachaScreenController.OnGachaScreenDeactivate += OnGachaScreenDeactivateHander;
			}
		}
		
		/// <summary>
		/// The three handlers differ only in the delegate signatures their events require; each
		/// moves this timeline one step.
		/// </summary>
		private void OnPrestigeEndAnimationHandler(object sender, System.EventArgs e)
		{
			TutorialManager.Instance.NextStep(_timeline);
		}

		private void OnShopOpenEventHandler()
		{
			TutorialManager.Instance.NextStep(_timeline);
		}

		private void OnGachaScreenDeactivateHander(object sender, System.EventArgs eventArgs)
		{
			TutorialManager.Instance.NextStep(_timeline);
		}
	}
}
