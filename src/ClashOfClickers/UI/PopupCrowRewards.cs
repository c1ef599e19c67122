/*
 * Shows the crow's reward offer and lets the player claim it one way: a free claim, a rewarded ad,
 * a hard-currency purchase, or, for booster offers, an orb reward instead. Show receives the
 * OfferingCrowData. ConfigureButtons asks OfferingManager which option groups to turn on, lays the
 * active groups out by how many there are, and fills in their icons and amounts. The click
 * handlers grant the reward through OfferingManager, start a feedback animation and close the
 * popup; the ad path closes only when the ad's close callback arrives. Listeners are attached
 * while controls are active or the popup is shown, and are removed when either ends.
 */
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using PluginsTemplate.Managers;

namespace ClashOfClickers.UI
{
    public class PopupCrowRewards : CocPopup
    {
        #region Inspector variables
        [Header("CROW REWARDS POPUP")]
        [SerializeField]
        private GameObject _extraOptionParent;
        [SerializeField]
        private GameObject _freeParent;
        [SerializeField]
        private GameObject _adParent;
        [SerializeField]
        private GameObject _hcParent;

        [SerializeField]
        private ControlInput _extraOptionButtonControlInput;
        [SerializeField]
        private ControlInput _freeButtonControlInput;
        [SerializeField]
        private ControlInput _adButtonControlInput;
        [SerializeField]
        private ControlInput _hcButtonControlInput;

        [SerializeField]
        private Text _rewardDescription;
        [SerializeField]
        private RectTransform _extraOptionIconRectTransform;
        [SerializeField]
        private RectTransform _freeIconRectTransform;
        [SerializeField]
        private RectTransform _adIconRectTransform;
        [SerializeField]
        private RectTransform _hcIconRectTransform;
        [SerializeField]
        private Text _extraOptionAmount;
        [SerializeField]
        private Text _freeAmount;
        [SerializeField]
        private Text _adAmount;
        [SerializeField]
        private Text _hcAmount;
        [SerializeField]
        private Text _adFactor;
        [SerializeField]
        private Text _hcFactor;
        [SerializeField]
        private Text _hcPriceText;
        [SerializeField]
        private Color _playerCanAffordHCPriceColor;
        [SerializeField]
        private Color _playerCanNotAffordHCPriceColor;
        #endregion

        #region Private fields
        /// <summary>
        /// The offer last passed to Show. Hiding does not clear it, so OnPlayAdCallback can still
        /// read it after calling Show(false).
        /// </summary>
        private OfferingCrowData _offering;
        #endregion

        #region Inspector variables
        /// <summary>
        /// Anchored positions for the option groups, chosen by how many groups are active; see
        /// SetParentsAnchoredPositions.
        /// </summary>
        [Header("3 Button Layout")]
        [SerializeField]
        private Vector2 _leftPos3;
        [SerializeField]
        private Vector2 _midPos3;
        [SerializeField]
        private Vector2 _rightPos3;

        [Header("2 Button Layout")]
        [SerializeField]
        private Vector2 _leftPos2;
        [SerializeField]
        private Vector2 _rightPos2;

        [Header("1 Button Layout")]
        [SerializeField]
        private Vector2 _midPos1;
        #endregion

        #region Private fields
        /// <summary>
        /// RectTransforms of the currently active option groups, in the fixed order extra option,
        /// free, ad, hc. It is created in Init, so Init must run before the first Show.
        /// </summary>
        private List<RectTransform> _activeParents;
        #endregion

        #region Properties
        /// <summary>
        /// These expose the free, ad and hc buttons to other code; the extra-option button has no
        /// such property.
        /// </summary>
        public ControlInput FreeButtonControlInput
        {
            get { return _freeButtonControlInput; }
        }

        public ControlInput AdButtonControlInput
        {
            get { return _adButtonControlInput; }
        }

        public ControlInput HcButtonControlInput
        {
            get { return _hcButtonControlInput; }
        }
        #endregion

        #region Public methods
        public override void Init()
        {
            base.Init();

            // It is disabled after base.Init, so it ends up off whatever base.Init did with it.
            _backgroundControlInput.enabled = false;

            _activeParents = new List<RectTransform>();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Each handler is removed before it is added, so calling this with true twice still
            // leaves one subscription and one reward per click.
            if (isEnable)
            {
                _extraOptionButtonControlInput.OnInputClickEvent -= OnExtraOptionButtonClick;
                _extraOptionButtonControlInput.OnInputClickEvent += OnExtraOptionButtonClick;

                _freeButtonControlInput.OnInputClickEvent -= OnFreeButtonClick;
                _freeButtonControlInput.OnInputClickEvent += OnFreeButtonClick;

                _adButtonControlInput.OnInputClickEvent -= OnAdButtonClick;
                _adButtonControlInput.OnInputClickEvent += OnAdButtonClick;

                _hcButtonControlInput.OnInputClickEvent -= OnHcButtonClick;
                _hcButtonControlInput.OnInputClickEvent += OnHcButtonClick;

                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
                BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;

                // The ad path ends on this close event for the crow rewarded placement, not on the
                // button click; see OnPlayAdCallback.
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.CrowRwId, AdType.Rewarded).OnClose -= OnPlayAdCallback;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.CrowRwId, AdType.Rewarded).OnClose += OnPlayAdCallback;
            }
            else
            {
                _extraOptionButtonControlInput.OnInputClickEvent -= OnExtraOptionButtonClick;

                _freeButtonControlInput.OnInputClickEvent -= OnFreeButtonClick;

                _adButtonControlInput.OnInputClickEvent -= OnAdButtonClick;

                _hcButtonControlInput.OnInputClickEvent -= OnHcButtonClick;

                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;

                AdsManager.Instance.GetCallbacks(AdsManager.Instance.CrowRwId, AdType.Rewarded).OnClose -= OnPlayAdCallback;
            }
        }

        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                // customData must be an OfferingCrowData, and any other type throws
                // InvalidCastException here. A null stays null, and ConfigureButtons then changes
                // nothing.
                _offering = (OfferingCrowData)customData;

                ConfigureButtons();

                // The hard-currency listener lives only while the popup is shown, so the price
                // colour follows the balance while the player looks at it.
                EconomyManager.Instance.OnHCEconomyChange -= OnEconomyC3ChangedHandler;
                EconomyManager.Instance.OnHCEconomyChange += OnEconomyC3ChangedHandler;

                AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
            }
            else
            {
                EconomyManager.Instance.OnHCEconomyChange -= OnEconomyC3ChangedHandler;

                AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            }

            // customData has already been used above, so the base receives null.
            base.Show(show, animate, null);
        }
        #endregion

        #region Callback implementations
        private void OnExtraOptionButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Unlike the other options, no RewardInfo is passed to the animation, so the feedback
            // type is set to orbs first and the animation starts from the orb icon.
            OfferingManager.Instance.GiveAlternativeReward(User.OfferingDealer.Crow);

            FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferOrbs);
            FXScreenController.ScreenController.StartFeedbackAnimation(_extraOptionIconRectTransform);
            AudioManager.Instance.PlayAudio(Sounds.CrowReward);

            Show(false, true);
        }

        private void OnFreeButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Grants the free amount. The returned RewardInfo drives the feedback animation that
            // starts at the free icon.
            OfferingManager.RewardInfo rewardInfo = OfferingManager.Instance.GiveCrowReward(User.OfferPaymentType.FREE);

            FXScreenController.ScreenController.StartFeedbackAnimation(_freeIconRectTransform, null, null, rewardInfo);
            AudioManager.Instance.PlayAudio(Sounds.CrowReward);

            Show(false, true);
        }

        private void OnAdButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // This grants nothing and does not close the popup; both happen in OnPlayAdCallback
            // when the ad closes. Fetch right after Show loads the next ad for the same placement.
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

            AdsManager.Instance.Show(AdsManager.Instance.CrowRwId, PluginsTemplate.Managers.AdType.Rewarded);
            AdsManager.Instance.Fetch(AdsManager.Instance.CrowRwId, PluginsTemplate.Managers.AdType.Rewarded);
        }

        private void OnHcButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Same test as the price colour: the reward is affordable when the balance is at least
            // PriceHc. With a price of 50, holding 50 buys it; holding 49 opens the gem shop popup
            // with 50 as its data and leaves this popup open.
            if (CanBuyHCReward())
            {
                OfferingManager.RewardInfo rewardInfo = OfferingManager.Instance.GiveCrowReward(User.OfferPaymentType.HC);

                FXScreenController.ScreenController.StartFeedbackAnimation(_hcIconRectTransform, null, null, rewardInfo);
                AudioManager.Instance.PlayAudio(Sounds.CrowReward);

                Show(false, true);
            }
            else
            {
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, (CocDouble)_offering.DocOffer.PriceHc);
            }
        }

        private void OnEconomyC3ChangedHandler(object sender, EventArgs e)
        {
            // Recolours the price only when the offer has an hc option, which is the case where
            // ConfigureButtons showed the price.
            if(OfferingManager.Instance.HasOfferingCrowHc(_offering))
                _hcPriceText.color = _offering.DocOffer.PriceHc > UserManager.Instance.Resource3Hard ? _playerCanNotAffordHCPriceColor : _playerCanAffordHCPriceColor;
        }

        private void OnBoosterActivatedHandler(int boosterId)
        {
            // A booster activating elsewhere closes this popup as a popup, so it leaves the popups'
            // stack.
            Show(false, true);
        }
        #endregion

        #region Private UI methods
        private void ConfigureButtons()
        {
            if(_offering != null)
            {
                _rewardDescription.text = TextsInGameData.Instance.GetOfferingName(_offering.DocOffer.OfferKind, _offering.DocOffer.Subtype);

                // Only booster offers get the orb alternative.
                bool extraOption = _offering.DocOffer.OfferKind == GlobalConstants.OfferBooster;

                //Extra option
                _extraOptionParent.gameObject.SetActive(extraOption);
                // OfferingManager decides per offer whether the free, ad and hc groups show.
                _freeParent.gameObject.SetActive(OfferingManager.Instance.HasOfferingCrowFree(_offering));
                _adParent.gameObject.SetActive(OfferingManager.Instance.HasOfferingCrowAd(_offering));
                _hcParent.gameObject.SetActive(OfferingManager.Instance.HasOfferingCrowHc(_offering));

                // This must run after the SetActive calls, because it reads activeSelf to build
                // the layout list.
                SetParentsPositions();

                //Extra option parent
                if (_extraOptionParent.gameObject.activeSelf)
                {
                    // The orb icon uses subtype 0. Its amount comes from the offer's subtype
                    // scaled by the global orb multiplier, not from ValFree, ValAd or ValHc.
                    RewardsAssetsManager.Instance.AddRewardSpriteCompositionTo(_extraOptionIconRectTransform, GlobalConstants.OfferOrbs, 0);
                    _extraOptionAmount.text = OfferingManager.Instance.OfferingInfoFuncs[GlobalConstants.OfferOrbs].Invoke(_offering.DocOffer.Subtype, EconomyManager.GlobalParameters.OrbMultiplierRewardAlternativeToBoosterOffer, User.OfferingDealer.Crow);
                }

                //Free option
                if (_freeParent.gameObject.activeSelf)
                {
                    RewardsAssetsManager.Instance.AddRewardSpriteCompositionTo(_freeIconRectTransform, _offering.DocOffer.OfferKind, _offering.DocOffer.Subtype);
                    // Each option formats its own value field through the same kind-specific
                    // function: ValFree here, ValAd and ValHc below.
                    _freeAmount.text = OfferingManager.Instance.OfferingInfoFuncs[_offering.DocOffer.OfferKind].Invoke(_offering.DocOffer.Subtype, _offering.DocOffer.ValFree, User.OfferingDealer.Crow);
                }

                //AD option
                if (_adParent.gameObject.activeSelf)
                {
                    RewardsAssetsManager.Instance.AddRewardSpriteCompositionTo(_adIconRectTransform, _offering.DocOffer.OfferKind, _offering.DocOffer.Subtype, (int)User.OfferPaymentType.AD);
                    _adAmount.text = OfferingManager.Instance.OfferingInfoFuncs[_offering.DocOffer.OfferKind].Invoke(_offering.DocOffer.Subtype, _offering.DocOffer.ValAd, User.OfferingDealer.Crow);
                    // The multiplier label is ValAd over ValFree, truncated to an integer: 30 over
                    // 10 shows "x3", and 25 over 10 shows "x2".
                    _adFactor.text = "x" + ((int)(_offering.DocOffer.ValAd / _offering.DocOffer.ValFree)).ToString();
                }

                //HC option
                if (_hcParent.gameObject.activeSelf)
                {
                    RewardsAssetsManager.Instance.AddRewardSpriteCompositionTo(_hcIconRectTransform, _offering.DocOffer.OfferKind, _offering.DocOffer.Subtype, (int)User.OfferPaymentType.HC);
                    _hcAmount.text = OfferingManager.Instance.OfferingInfoFuncs[_offering.DocOffer.OfferKind].Invoke(_offering.DocOffer.Subtype, _offering.DocOffer.ValHc, User.OfferingDealer.Crow);
                    _hcFactor.text = "x" + ((int)(_offering.DocOffer.ValHc / _offering.DocOffer.ValFree)).ToString();

                    _hcPriceText.text = _offering.DocOffer.PriceHc.ToString();
                    // Same rule as CanBuyHCReward: a price above the balance uses the can't-afford
                    // colour, and a price equal to the balance counts as affordable.
                    _hcPriceText.color = _offering.DocOffer.PriceHc > UserManager.Instance.Resource3Hard ? _playerCanNotAffordHCPriceColor : _playerCanAffordHCPriceColor;
                }
            }
        }

        private bool CanBuyHCReward()
        {
            return UserManager.Instance.Resource3Hard >= _offering.DocOffer.PriceHc;
        }

        /// <summary>
        /// Runs when the crow rewarded ad closes. Hiding first is fine because _offering is kept.
        /// The analytics label numbers crows from one, so CrowId 0 is sent as "Cuervo1". The result
        /// popup receives OfferingManager's current crow offering rather than _offering.
        /// </summary>
        private void OnPlayAdCallback()
        {
            Show(false, true);

            AnalyticsManager.Instance.SendEventRewardedAds("Cuervo" + (_offering.CrowId + 1), _offering.DocOffer.Description, _offering.DocOffer.ValAd);
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.CrowAdResultPopup, true, true, OfferingManager.Instance.OfferingCrow.CurrentOffering);
        }
        
        private void SetParentsPositions()
        {
            // The argument order sets the left-to-right order of the groups on screen.
            SetParentsActiveList(_extraOptionParent, _freeParent, _adParent, _hcParent);

            SetParentsAnchoredPositions();
        }

        private void SetParentsActiveList(params GameObject[] parents)
        {
            // The list is cleared on each call so that groups hidden since the last Show drop out.
            _activeParents.Clear();

            for(int i = 0; i < parents.Length; i++)
            {
                if(parents[i].activeSelf)
                {
                    _activeParents.Add(parents[i].GetComponent<RectTransform>());
                }
            }
        }

        private void SetParentsAnchoredPositions()
        {
            // Example: with free and ad active, free goes to _leftPos2 and ad to _rightPos2. Zero
            // or four active groups match no branch, so their positions stay as they were.
            if(_activeParents.Count == 1)
            {
                _activeParents[0].anchoredPosition = _midPos1;
            }
            else if (_activeParents.Count == 2)
            {
                _activeParents[0].anchoredPosition = _leftPos2;
                _activeParents[1].anchoredPosition = _rightPos2;
            }
            else if (_activeParents.Count == 3)
            {
                _activeParents[0].anchoredPosition = _leftPos3;
                _activeParents[1].anchoredPosition = _midPos3;
                _activeParents[2].anchoredPosition = _rightPos3;
            }
        }
        #endregion
    }
}
