/*
 * Controls one cell of the merchant offer list. Configure stores the cell's index, offer document
 * and pending state. It derives the payment type, builds the reward sprite, title and description,
 * and wires the buy and remove buttons to callbacks that receive only the index. RefreshState maps
 * the pending state and payment type onto one of four visual CellStates. It first drops any
 * subscription to hard-currency changes and re-adds it only for PAY_HC, so the price colour tracks
 * affordability only while a price is shown. OnDestroy removes that subscription as well.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using static ClashOfClickers.Documents.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ClashOfClickers.Managers;
using ClashOfClickers.Documents;

namespace ClashOfClickers.UI
{
    public class MerchantCellControl : MonoBehaviour
    {
        /// <summary>
        /// Visual states of the cell; each shows a different decoration on the buy button, or the
        /// sold-out text instead of the button.
        /// </summary>
        public enum CellState
        {
            CLAIM_READY,
            VIEW_AD,
            PAY_HC,
            SOLD_OUT
        }

        #region Public variables
        public RectTransform Transform { get; private set; }
        public CocAnimator Animator { get; private set; }
        #endregion


        #region Script variables
        /// <summary>
        /// The cell's position in the merchant list. It is handed back to both click callbacks and
        /// used to look up the HC price.
        /// </summary>
        int _index;

        DocOfferingMerchandant _docOffer;
        PendingMerchantOfferingData _pendingOffer;
        OfferPaymentType _offerType;

        Action<int> _onButtonClickAction;
        Action<int> _onRemoveClickAction;

        [SerializeField]
        RectTransform _imageRectTransform = null;

        [SerializeField]
        Text _title = null;

        [SerializeField]
        Text _description = null;

        [SerializeField]
        ControlInput _buttonControlInput = null;

        [SerializeField]
        ControlInput _removeButtonControlInput = null;

        [SerializeField]
        GameObject _buttonVideoPriceWidget = null;

        [SerializeField]
        Text _buttonClaimText = null;

        [SerializeField]
        Text _buttonTextWithIcon = null;

        [SerializeField]
        Color _playerCanAfforPriceColor;

        [SerializeField]
        Color _playerCanNotAfforPriceColor;

        [SerializeField]
        Text _soldOutText = null;
        #endregion

        public ControlInput ButtonControlInput { get { return _buttonControlInput; } }
        public RectTransform RewardIconTransform { get { return _imageRectTransform; } }

        #region MonoBehaviour
        private void Awake()
        {
            Transform = transform as RectTransform;
            Animator = GetComponent<CocAnimator>();
        }

        private void OnDestroy()
        {
            // Teardown may run when no EconomyManager instance exists, in which case there is
            // nothing to detach from.
            if (Singleton<EconomyManager>.Instance != null)
            {
                Singleton<EconomyManager>.Instance.OnHCEconomyChange -= OnEcononyC3ChangedHandler;
            }
        }
        #endregion


        public void Configure(int index, DocOfferingMerchandant docOffer, PendingMerchantOfferingData pendingOffer, Action<int> onButtonClickAction, Action<int> onRemoveClickAction, ScrollRect scrollRect)
        {
            _index = index;

            _docOffer = docOffer;
            _pendingOffer = pendingOffer;
            _offerType = OfferingMerchantManager.GetOfferType(_docOffer);

            bool buttonOfferNotFree = _offerType != OfferPaymentType.FREE;
            // The remove button exists only for offers that cost something, so free offers cannot
            // be discarded from the cell.
            _removeButtonControlInput.gameObject.SetActive(buttonOfferNotFree);

            // Every non-free type, including HC, collapses to the AD animation key, which is
            // passed on as an int.
            OfferPaymentType animationKey = _offerType == OfferPaymentType.FREE ? OfferPaymentType.FREE : OfferPaymentType.AD;
            Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(_imageRectTransform, _docOffer.OfferKind, _docOffer.Subtype, (int)animationKey);

            _title.text = Singleton<TextsInGameData>.Instance.GetOfferingName(_docOffer.OfferKind, _docOffer.Subtype);
            _description.text = Singleton<OfferingManager>.Instance.GetOfferingLocalizedDescription(_docOffer.OfferKind, _docOffer.Subtype, _docOffer.Val, _docOffer.GetTime(), OfferingDealer.Merchandant);

            _buttonControlInput.ScrollRect = scrollRect;
            // Removing before adding keeps exactly one handler when a pooled cell is configured
            // again; removing a handler that is not attached does nothing.
            _buttonControlInput.OnInputClickEvent -= OnButtonClick;
            _buttonControlInput.OnInputClickEvent += OnButtonClick;

            _removeButtonControlInput.ScrollRect = scrollRect;
            _removeButtonControlInput.OnInputClickEvent -= OnRemoveButtonClick;
            _removeButtonControlInput.OnInputClickEvent += OnRemoveButtonClick;

            _onButtonClickAction = onButtonClickAction;
            _onRemoveClickAction = onRemoveClickAction;

            RefreshState();
        }

        public void RefreshState()
        {
            MerchandOfferingState state = _pendingOffer.State;

            // Always detached first, so repeated refreshes never stack handlers, and any state
            // other than PAY_HC ends up unsubscribed.
            Singleton<EconomyManager>.Instance.OnHCEconomyChange -= OnEcononyC3ChangedHandler;

            // WAITING or LOCKED offers that are not AD, and states not listed here, leave the
            // cell's visuals as they were.
            if (state == MerchandOfferingState.CLAIMED)
            {
                SetCellState(CellState.SOLD_OUT);
            }
            else if (state == MerchandOfferingState.READY_TO_CLAIM)
            {
                if (_offerType == OfferPaymentType.HC)
                {
                    SetCellState(CellState.PAY_HC);
                    Singleton<EconomyManager>.Instance.OnHCEconomyChange += OnEcononyC3ChangedHandler;
                }
                else
                {
                    SetCellState(CellState.CLAIM_READY);
                }
            }
            else if (state == MerchandOfferingState.WAITING || state == MerchandOfferingState.LOCKED)
            {
                // A locked (or waiting) ad offer shows the watch-ad button; only ad offers start
                // locked.
                if(_offerType == OfferPaymentType.AD)
                {
                    SetCellState(CellState.VIEW_AD);
                }
            }
        }

        void SetCellState(CellState state)
        {
            // Exactly one of the four flags is true, so exactly one decoration, or the sold-out
            // text, is shown.
            bool setAsClaimReady = (state == CellState.CLAIM_READY);
            bool setAsViewAd = (state == CellState.VIEW_AD);
            bool setAsHC = (state == CellState.PAY_HC);

            bool isSoldOut = (state == CellState.SOLD_OUT);
            _buttonControlInput.gameObject.SetActive(!isSoldOut); // don't allow the player to still click it
            _buttonClaimText.gameObject.SetActive(setAsClaimReady);
            _buttonVideoPriceWidget.SetActive(setAsViewAd);
            _buttonTextWithIcon.gameObject.SetActive(setAsHC);
            _soldOutText.gameObject.SetActive(isSoldOut);
            if (setAsHC)
            {
                // The price comes from the merchant by index, not from the stored offer document.
                CocDouble price = Singleton<OfferingManager>.Instance.OfferingMerchant.GetOfferPrice(_index);
                _buttonTextWithIcon.text = price.ToPrettyString();

                // The comparison is strict, so a price equal to the balance counts as affordable.
                // For example, a price of 50 with 50 hard currency gets the affordable colour.
                if (price > Singleton<UserManager>.Instance.Resource3Hard)
                {
                    _buttonTextWithIcon.color = _playerCanNotAfforPriceColor;
                }
                else
                {
                    _buttonTextWithIcon.color = _playerCanAfforPriceColor;
                }
            }
        }

        private void OnRemoveButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _onRemoveClickAction.Invoke(_index);
        }

        private void OnButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _onButtonClickAction.Invoke(_index);
            // State is re-read from _pendingOffer after the callback, so a change the callback
            // makes on that object shows at once, for example CLAIMED turning the cell SOLD_OUT.
            RefreshState();
        }

        private void OnEcononyC3ChangedHandler(object sender, EventArgs e)
        {
            // Hidden cells ignore balance changes; their colour is set again the next time
            // SetCellState runs with PAY_HC.
            if (gameObject.activeInHierarchy)
            {
                CocDouble price = Singleton<OfferingManager>.Instance.OfferingMerchant.GetOfferPrice(_index);
                if (price > Singleton<UserManager>.Instance.Resource3Hard)
                {
                    _buttonTextWithIcon.color = _playerCanNotAfforPriceColor;
                }
                else
                {
                    _buttonTextWithIcon.color = _playerCanAfforPriceColor;
                }
            }
        }
    }


}
