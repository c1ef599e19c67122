/*
 * Runs the builder merchant screen: it shows the pending merchant offers, lets the player pay to
 * refresh them, claims offers bought with currency, and unlocks ad-paid offers through rewarded
 * ads with an optional second ad that doubles the reward. Activation builds the view with the cell
 * click and remove callbacks. OnControlsActivate(true) subscribes to view input, offer, booster,
 * economy and ad-close events, and OnControlsActivate(false) removes them. The fields
 * _playingAdCell, _isAdBeingDisplayed and _adX2Viewed carry one ad flow from the cell click
 * through the ad close callback to the claim button. A coroutine shows a per-second countdown to
 * the next offers while the offer list is not full.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using TaldeNor.Audio;
using PluginsTemplate.Managers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;
using System;
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.UI
{
    public class BuilderMerchantScreenController : AnimatedScreenController
    {
        // ----------------------------------------------------------------------------------------------------
        // PRIVATE VARS
        // ----------------------------------------------------------------------------------------------------
        private BuilderMerchantScreenView			_builderMerchantScreenView;
		
		/// <summary>
		/// Handle of the running countdown coroutine, kept so RefreshNewOffersTimer can stop it
		/// before starting a new one.
		/// </summary>
		private Coroutine							_updateNewOffersTimerCoroutine;
		
        /// <summary>
        /// Set only by the double-reward ad's close callback and reset each time the double popup
        /// opens. The claim passes it to TryClaimOffer to choose the doubled reward.
        /// </summary>
        private bool								_adX2Viewed = false;
		/// <summary>
		/// Set before an ad is shown and cleared in both ad close callbacks. While it is set,
		/// further ad requests from cells or the double button are ignored.
		/// </summary>
		private bool								_isAdBeingDisplayed = false;
		/// <summary>
		/// Index of the cell whose ad flow is in progress, or -1 when there is none. Ad callbacks
		/// and the claim button read it, so it must be set before the ad is shown or the popup
		/// opens.
		/// </summary>
		private int									_playingAdCell = -1;

		// ----------------------------------------------------------------------------------------------------
		// INTERFACE
		// ----------------------------------------------------------------------------------------------------
		public override string SceneName
		{
			// Scene that the screen manager loads for this screen.
			get { return "SCR_BuilderMerchant"; }
		}

        public override ScreenManager.PersistenceHint Persistence
        {
            // The scene is unloaded each time the screen closes, so view state does not survive
            // between visits.
            get { return ScreenManager.PersistenceHint.UnloadAlways; }
        }

        public static BuilderMerchantScreenController ScreenController
        {
            // Looks the controller up through the ScreenManager singleton, so it only returns an
            // instance while that manager holds this screen.
            get { return Singleton<ScreenManager>.Instance.GetScreen<BuilderMerchantScreenController>(); }
		}

		public BuilderMerchantScreenView BuilderMerchantScreenView { get { return _builderMerchantScreenView; } }

		// ----------------------------------------------------------------------------------------------------
		// SCREEN FUNCTIONS
		// ----------------------------------------------------------------------------------------------------
		public override void OnScreenLoaded()
		{			
			base.OnScreenLoaded();
			// Stores the typed view once so the rest of the controller can reach merchant-specific
			// widgets without casting again.
			_builderMerchantScreenView = _screenView as BuilderMerchantScreenView;

			// Preloads both rewarded ad placements at load time so they can be shown when a cell
			// or the double button is tapped.
			Singleton<AdsManager>.Instance.Fetch(Singleton<AdsManager>.Instance.MerchantRwId);
			Singleton<AdsManager>.Instance.Fetch(Singleton<AdsManager>.Instance.MerchantRwX2Id);
		}
		
		public override void OnScreenClose()
		{

		}
		
		public override void OnScreenDestroy()
		{
			
		}
		
		public override void OnScreenActivate()
		{
			// Sends analytics and breadcrumb entries under the same screen name on every
			// activation.
			Singleton<AnalyticsManager>.Instance.SendScreen("MenuMerchant");
			Reports.BreadCrumbsReport.Log("MenuMerchant");

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.MerchantButton);
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.MerchantAmbient, true);

			// Offers are sorted before Init so the cells are built in sorted order, as the refresh
			// handler also does.
			Singleton<OfferingManager>.Instance.OfferingMerchant.SortOffers();

			// The view calls OnMerchantCellClick and OnMerchantCellRemove with the cell index,
			// which is the index into the pending offer lists.
			_builderMerchantScreenView.Init(OnMerchantCellClick, OnMerchantCellRemove);
			
			// Configure popups
			_builderMerchantScreenView.RefreshPopup.Init();

			// Kept alive on close so the refresh popup can be shown again from the refresh button
			// without being rebuilt.
			_builderMerchantScreenView.RefreshPopup.DontDestroyOnClose = true;

			_builderMerchantScreenView.AdDoublePopup.Init();
			// The double popup is likewise kept so ShowAdDoublePopup can reopen it for any later
			// cell.
			_builderMerchantScreenView.AdDoublePopup.DontDestroyOnClose = true;

			// Starts or hides the new-offers countdown for the current fill state.
			RefreshNewOffersTimer();
		}
		
		public override void OnScreenDeactivate()
		{
			// Stops the ambient loop started in OnScreenActivate; the other sounds played there
			// are one-shots.
			Singleton<AudioManager>.Instance.StopAudio(Sounds.MerchantAmbient);
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			if (isEnable)
			{
				// Each handler is removed before it is added, so enabling controls twice still
				// leaves exactly one subscription and a click fires once.
				_builderMerchantScreenView.CloseButton.OnInputClickEvent		-= OnCloseButtonClick;
				_builderMerchantScreenView.CloseButton.OnInputClickEvent		+= OnCloseButtonClick;

				_builderMerchantScreenView.MerchantRefreshControlInput.OnInputClickEvent	-= OnRefreshButtonClick;
				_builderMerchantScreenView.MerchantRefreshControlInput.OnInputClickEvent	+= OnRefreshButtonClick;

				_builderMerchantScreenView.RefreshAcceptControlInput.OnInputClickEvent		-= OnRefreshAcceptButtonClick;
				_builderMerchantScreenView.RefreshAcceptControlInput.OnInputClickEvent		+= OnRefreshAcceptButtonClick;

				_builderMerchantScreenView.RefreshCloseControlInput.OnInputClickEvent		-= OnRefreshCloseButtonClick;
				_builderMerchantScreenView.RefreshCloseControlInput.OnInputClickEvent		+= OnRefreshCloseButtonClick;

				_builderMerchantScreenView.AdClaimControlInput.OnInputClickEvent			-= OnAdClaimButtonClick;
				_builderMerchantScreenView.AdClaimControlInput.OnInputClickEvent			+= OnAdClaimButtonClick;

				_builderMerchantScreenView.AdDoubleControlInput.OnInputClickEvent			-= OnAdDoubleButtonClick;
				_builderMerchantScreenView.AdDoubleControlInput.OnInputClickEvent			+= OnAdDoubleButtonClick;


				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOffersRefreshed	-= OnOffersRefreshedEventHandler;
				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOffersRefreshed	+= OnOffersRefreshedEventHandler;
				
				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferAdded		-= OnOfferAddedHandler;
				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferAdded		+= OnOfferAddedHandler;

				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferRemoved		-= OnOfferRemovedHandler;
				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferRemoved		+= OnOfferRemovedHandler;

				BoosterManager.OnBoosterActivated										-= OnBoosterActivatedHandler;
				BoosterManager.OnBoosterActivated										+= OnBoosterActivatedHandler;

				Singleton<EconomyManager>.Instance.OnHCEconomyChange					-= RefreshHardCurrencyCells;
				Singleton<EconomyManager>.Instance.OnHCEconomyChange					+= RefreshHardCurrencyCells;

				// The close callbacks of the two ad placements drive the unlock and the double
				// flows. The disable branch removes them, so an ad closing while controls are off
				// does not reach this screen.
				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwId).OnClose		-= OnPlayAdCallback;
				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwId).OnClose		+= OnPlayAdCallback;
				
				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwX2Id).OnClose		-= OnPlayAdX2Callback;
				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwX2Id).OnClose      += OnPlayAdX2Callback;
            }
            else
            {
				_builderMerchantScreenView.CloseButton.OnInputClickEvent						-= OnCloseButtonClick;

				_builderMerchantScreenView.MerchantRefreshControlInput.OnInputClickEvent		-= OnRefreshButtonClick;

				_builderMerchantScreenView.RefreshAcceptControlInput.OnInputClickEvent			-= OnRefreshAcceptButtonClick;

				_builderMerchantScreenView.RefreshCloseControlInput.OnInputClickEvent			-= OnRefreshCloseButtonClick;

				_builderMerchantScreenView.AdClaimControlInput.OnInputClickEvent				-= OnAdClaimButtonClick;

				_builderMerchantScreenView.AdDoubleControlInput.OnInputClickEvent				-= OnAdDoubleButtonClick;

				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwId).OnClose				-= OnPlayAdCallback;
				Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.MerchantRwX2Id).OnClose				-= OnPlayAdX2Callback;

				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOffersRefreshed							-= OnOffersRefreshedEventHandler;

				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferAdded								-= OnOfferAddedHandler;

				Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferRemoved								-= OnOfferRemovedHandler;

				BoosterManager.OnBoosterActivated																-= OnBoosterActivatedHandler;

				Singleton<EconomyManager>.Instance.OnHCEconomyChange											-= RefreshHardCurrencyCells;
			}
		}
        
        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
			// The panel's own show animation replaces the base screen animation, and useRotations
			// is not used. The callback is passed through so the screen manager learns when the
			// animation ends.
			_builderMerchantScreenView.MerchantPanel.Show(true, true, onFinishedCallback);
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            _builderMerchantScreenView.MerchantPanel.Show(false, true, onFinishedCallback);
        }

        /// <summary>
        /// The device back button follows the same close path as the close button.
        /// </summary>
        public override void OnBackButtonClicked()
        {
			CloseMenu();
		}		

		private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			CloseMenu();
		}

		private void OnRefreshButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			// Show popup
			_builderMerchantScreenView.RefreshPopup.Show(true, true);

			// Update refresh price
			_builderMerchantScreenView.RefreshPrice.text = Singleton<OfferingManager>.Instance.OfferingMerchant.GetRefreshOffersPrice().ToPrettyString();

			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
		}

		private void OnRefreshAcceptButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			// On success the refresh is bought and the popup closes. Updated cells arrive through
			// OnOffersRefreshedEventHandler, not here.
			if (Singleton<OfferingManager>.Instance.OfferingMerchant.TryBuyRefreshOffers())
			{
				// Close popup
				_builderMerchantScreenView.RefreshPopup.Show(false, true);

				// Audio
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIBuy);
			}
			else
			{
				// A failed purchase opens the buy-gems popup with the refresh price, and the
				// refresh popup stays open.
				PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, 
					Singleton<OfferingManager>.Instance.OfferingMerchant.GetRefreshOffersPrice());
			}		
		}
        
		private void OnRefreshCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			_builderMerchantScreenView.RefreshPopup.Show(false, true);
		}

		private void OnOffersRefreshedEventHandler(object sender, EventArgs e)
		{
			// Offers are sorted again before the cells redraw, keeping the same order used at
			// activation, and the countdown restarts because the refresh changes the remaining
			// time.
			Singleton<OfferingManager>.Instance.OfferingMerchant.SortOffers();
			_builderMerchantScreenView.RefreshCells(true, false);

			RefreshNewOffersTimer();
		}

		private void OnMerchantCellRemove(int cellIndex)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			// Removal goes through the offering manager. The cells redraw later in
			// OnOfferRemovedHandler when it raises OnOfferRemoved.
			Singleton<OfferingManager>.Instance.OfferingMerchant.RemovePendingOffer(cellIndex);
		}

		private void OnOfferAddedHandler(object sender, MerchantOfferEventArgs e)
		{
			// The stored ad cell index is moved up by one after an addition, so a flow in progress
			// keeps pointing at the same offer when the new entry shifts it. For example, index 2
			// becomes 3. The value -1 is left unchanged.
			_builderMerchantScreenView.RefreshCells(false, true);

			if (_playingAdCell >= 0)
			{
				_playingAdCell++;
			}

			// A new offer may fill the list, so the countdown is re-evaluated and hidden once
			// IsFull is true.
			RefreshNewOffersTimer();
		}

		private void OnOfferRemovedHandler(object sender, MerchantOfferEventArgs e)
		{
			_builderMerchantScreenView.RefreshCells(false, false);

			RefreshNewOffersTimer();
		}

		private void OnBoosterActivatedHandler(int boosterId)
		{
			// Closes the merchant when the activated booster is one that IsBoosterLockingHorg
			// reports as locking.
			if (Singleton<BoosterManager>.Instance.IsBoosterLockingHorg(boosterId))
			{
				CloseMerchant();
			}
		}

		private void OnMerchantCellClick(int cellIndex)
		{
			// The user's pending offering gives the cell state, and the merchant's pending offer
			// gives price, kind and reward data for the same index.
			var cellData = Singleton<UserManager>.Instance.PendingMerchantOfferings[cellIndex];
			var offer_data = Singleton<OfferingManager>.Instance.OfferingMerchant.GetPendingOffer(cellIndex);
			var offerType = OfferingMerchantManager.GetOfferType(offer_data);
			// Ad-paid offers branch on state. A LOCKED offer plays the unlock ad unless an ad is
			// already showing, and any other state opens the double-reward popup.
			if (offerType == OfferPaymentType.AD)
			{
				switch (cellData.State)
				{
					case (MerchandOfferingState.LOCKED):
						if (!_isAdBeingDisplayed)
						{
							PlayAd(cellIndex);
						}
						break;
					default:
						Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
						Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
						ShowAdDoublePopup(cellIndex);
						break;
				}
			}
			else
			{
				// Currency-paid offers react only when READY_TO_CLAIM. Taps in any other state do
				// nothing here.
				if (cellData.State == MerchandOfferingState.READY_TO_CLAIM)
				{
					var reward_info = Singleton<OfferingManager>.Instance.OfferingMerchant.TryClaimOffer(cellIndex, false);
					// A null result means the claim did not go through, so the buy-gems popup
					// opens with this offer's price. A non-null result starts the reward feedback
					// animation from the cell's icon.
					if (reward_info != null)
					{
                        Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIBuy);
                        FXScreenController.ScreenController.ConfigureFeedbackInformation(offer_data.OfferKind,offer_data.Subtype);
						FXScreenController.ScreenController.StartFeedbackAnimation(_builderMerchantScreenView.MerchantCells[cellIndex].RewardIconTransform, null, null, reward_info);
					}
					else
					{
						PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true,
							Singleton<OfferingManager>.Instance.OfferingMerchant.GetOfferPrice(cellIndex));
					}
				}
			}
		}

		private void ShowAdDoublePopup(int cellIndex)
		{
			// The doubled flag is reset on each opening so a doubling watched for an earlier cell
			// cannot carry over.
			_adX2Viewed = false;
			_playingAdCell = cellIndex;

			_builderMerchantScreenView.AdDoublePopup.Show(true);

			var offerItem = Singleton<OfferingManager>.Instance.OfferingMerchant.GetPendingOffer(cellIndex);

			_builderMerchantScreenView.AdDoubleTitleText.text		= Singleton<TextsInGameData>.Instance.OFFERINGS_DOUBLE_REWARD;

			// The claim side shows the single reward (factor 1, Val) and the double side shows the
			// doubled one (factor 2, Val2x). The text comes from the formatting function
			// registered for the offer kind.
			Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(_builderMerchantScreenView.AdClaimIconRectTransform, offerItem.OfferKind, offerItem.Subtype, 1);
			Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(_builderMerchantScreenView.AdDoubleIconRectTransform, offerItem.OfferKind, offerItem.Subtype, 2);
			_builderMerchantScreenView.AdClaimReward.text			= Singleton<OfferingManager>.Instance.OfferingInfoFuncs[offerItem.OfferKind](offerItem.Subtype, offerItem.Val, OfferingDealer.Merchandant);
			_builderMerchantScreenView.AdDoubleReward.text			= Singleton<OfferingManager>.Instance.OfferingInfoFuncs[offerItem.OfferKind](offerItem.Subtype, offerItem.Val2x, OfferingDealer.Merchandant);

			_builderMerchantScreenView.AdDoubleGameObject.SetActive(true);

			// The claim button is enabled only while this popup is in use, and
			// OnAdClaimButtonClick disables it again.
			_builderMerchantScreenView.AdClaimControlInput.Enabled	= true;
		}


		private void OnAdClaimButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			// The offer is read before TryClaimOffer so the feedback animation still uses its kind
			// and subtype after the claim. Passing _adX2Viewed selects the doubled reward when the
			// second ad was watched.
			var offerItem = Singleton<OfferingManager>.Instance.OfferingMerchant.GetPendingOffer(_playingAdCell);
			var reward_info=Singleton<OfferingManager>.Instance.OfferingMerchant.TryClaimOffer(_playingAdCell, _adX2Viewed);

			// Hide popup
			_builderMerchantScreenView.AdDoublePopup.Show(false);
			
			// Update claim
			_builderMerchantScreenView.MerchantCells[_playingAdCell].RefreshState();

			// Clear index
			_playingAdCell = -1;

			// Reward audio
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.CrowReward);

			// Disable claim button
			_builderMerchantScreenView.AdClaimControlInput.Enabled	= false;
            // The feedback flies from the popup's claim icon, which OnPlayAdX2Callback switched to
            // the doubled composition if the ad was seen.
            FXScreenController.ScreenController.ConfigureFeedbackInformation(offerItem.OfferKind, offerItem.Subtype);
            FXScreenController.ScreenController.StartFeedbackAnimation(_builderMerchantScreenView.AdClaimIconRectTransform, null, null, reward_info);
        }


        private void OnAdDoubleButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
			// Uses the cell stored by ShowAdDoublePopup. A second tap while the ad is showing is
			// ignored.
			if (!_isAdBeingDisplayed)
			{
				PlayAdX2(_playingAdCell);
			}
		}	

		/// <summary>
		/// Sets the busy flag and the target cell before showing the unlock ad, because
		/// OnPlayAdCallback reads both when the ad closes. The placement is fetched again right
		/// after showing so the next ad is preloaded.
		/// </summary>
		private void PlayAd(int cellIndex)
		{
			// Avoid call twice watching ad
			_isAdBeingDisplayed = true;

			// Button audio
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

			// Store reference to the clicked cell
			_playingAdCell = cellIndex;

			// Play ad
			Singleton<AdsManager>.Instance.Show(Singleton<AdsManager>.Instance.MerchantRwId);

			// Preload ad
			Singleton<AdsManager>.Instance.Fetch(Singleton<AdsManager>.Instance.MerchantRwId);
		}

		/// <summary>
		/// Runs when the unlock ad closes. It clears the busy flag, reports the ad, unlocks the
		/// stored cell's offer and redraws only that cell, then clears the index.
		/// </summary>
		private void OnPlayAdCallback()
		{
			// Set bool ad is not being displayed
			_isAdBeingDisplayed = false;

			var offerItem = Singleton<OfferingManager>.Instance.OfferingMerchant.GetPendingOffer(_playingAdCell);
			Singleton<AnalyticsManager>.Instance.SendEventRewardedAds("Mercader", offerItem.Description, offerItem.Val, false);

			// Unlock offer
			Singleton<OfferingManager>.Instance.OfferingMerchant.UnlockOffer(_playingAdCell);

			// Update UI
			_builderMerchantScreenView.MerchantCells[_playingAdCell].RefreshState();

			// Clear index
			_playingAdCell = -1;
		}

		/// <summary>
		/// Same sequence as PlayAd but for the double placement. OnPlayAdX2Callback then records
		/// the doubled reward instead of unlocking anything.
		/// </summary>
		private void PlayAdX2(int cellIndex)
		{
			// Avoid call twice watching ad
			_isAdBeingDisplayed = true;

			// Store reference to the clicked cell
			_playingAdCell = cellIndex;

			// Button audio
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

			// Play ad
			Singleton<AdsManager>.Instance.Show(Singleton<AdsManager>.Instance.MerchantRwX2Id);

			// Preload ad
			Singleton<AdsManager>.Instance.Fetch(Singleton<AdsManager>.Instance.MerchantRwX2Id);
		}

		/// <summary>
		/// Marks the reward as doubled and turns the popup into a single claim view. The double
		/// button hides, and the title, text and icon switch to the Val2x amount with factor 2.
		/// </summary>
		private void OnPlayAdX2Callback()
		{
			// Set bool ad is not being displayed
			_isAdBeingDisplayed = false;

			// Save watched ad
			_adX2Viewed		= true;

			// Get offer item
			var offerItem = Singleton<OfferingManager>.Instance.OfferingMerchant.GetPendingOffer(_playingAdCell);
			// The last argument marks the report as the double-reward ad, and the unlock ad's
			// report passes false.
			Singleton<AnalyticsManager>.Instance.SendEventRewardedAds("Mercader", offerItem.Description, offerItem.Val, true);

			// Hide Ad button
			_builderMerchantScreenView.AdDoubleGameObject.SetActive(false);

			// Update Adclaim text
			_builderMerchantScreenView.AdDoubleTitleText.text	= Singleton<TextsInGameData>.Instance.OFFERINGS_YOUR_REWARD;
			_builderMerchantScreenView.AdClaimReward.text		= Singleton<OfferingManager>.Instance.OfferingInfoFuncs[offerItem.OfferKind](offerItem.Subtype, offerItem.Val2x, OfferingDealer.Merchandant);

			// Update claim icon
			Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(_builderMerchantScreenView.AdClaimIconRectTransform, offerItem.OfferKind, offerItem.Subtype, 2);
		}

		/// <summary>
		/// Bound to hard-currency changes. It asks the view to update the refresh price display.
		/// </summary>
		private void RefreshHardCurrencyCells(object sender, EventArgs e)
		{
			_builderMerchantScreenView.UpdateRefreshPrice();
		}

		/// <summary>
		/// Stops any running countdown first so no more than one coroutine writes the timer text.
		/// When the merchant list is full, the timer object is hidden and no new coroutine starts.
		/// </summary>
		private void RefreshNewOffersTimer()
		{
			if (_updateNewOffersTimerCoroutine != null)
			{
				StopCoroutine(_updateNewOffersTimerCoroutine);
			}

			if (Singleton<OfferingManager>.Instance.OfferingMerchant.IsFull())
			{
				_builderMerchantScreenView.MerchantNewOffersTimerGameObject.SetActive(false);
				return;
			}

			_builderMerchantScreenView.MerchantNewOffersTimerGameObject.SetActive(true);
			_updateNewOffersTimerCoroutine = StartCoroutine(UpdateNewOffersTimer());
		}

		/// <summary>
		/// Rewrites the remaining time once per second and never exits by itself. It ends only when
		/// RefreshNewOffersTimer stops it or Unity halts the controller's coroutines.
		/// </summary>
		private IEnumerator UpdateNewOffersTimer()
		{
			while (true)
			{
				TimeSpan diff = Singleton<OfferingManager>.Instance.OfferingMerchant.GetNextRefreshRemainingTimeSpan();
				_builderMerchantScreenView.MerchantNewOffersTimer.text = TimeUtil.FormatTimeSpan(diff);

				yield return new WaitForSeconds(1.0f);
			}
		}

		private void CloseMenu()
		{

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			// Closes the screen through CocScreenManager. The close-button handler is then
			// removed, so further taps on that button no longer reach this handler while the
			// screen closes.
			CocScreenManager.Instance.CloseScreen(55);
			_builderMerchantScreenView.CloseButton.OnInputClickEvent 	-= OnCloseButtonClick;
		}

		private void CloseMerchant()
		{
			// Booster activation closes the screen through the same path as the close button,
			// including its sound.
			CloseMenu();
		}
	}
}
