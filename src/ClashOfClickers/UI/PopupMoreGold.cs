/*
 * Offers to convert gems into the gold the player is short of. The caller passes the required gold
 * amount as customData to Show. Show subtracts the gold the player holds, derives a gem price and
 * colours it by affordability. The buy button then either opens the gems purchase popup with that
 * price, or spends the gems and grants the missing gold, refreshes the hero info screen if it is
 * visible and runs a one-shot success callback. Init must run before Show, because the price uses
 * the shop gold entry fetched there.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TaldeNor.Utils;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class PopupMoreGold : CocPopup
    {
        #region INSPECTOR

        [Header("MORE GOLD POPUP")]

        [SerializeField]
        private Text _goldLeftText = null;

        [SerializeField]
        private Text _gemsPriceText = null;

        [Space(5)]
        [SerializeField]
        private Color _availableBuyColor = Color.white;

        [SerializeField]
        private Color _notAvailableBuyColor = Color.red;

        [Space(5)]
        [SerializeField]
        private ControlInput _closeControlInput = null;

        [SerializeField]
        private ControlInput _buyGoldControlInput = null;

        #endregion

        #region Fields

        /// <summary>
        /// Shop gold entry at index 0; its QuantityFactor and Price set the gold-to-gem rate.
        /// </summary>
        private DocShopGold _docShopGold = null;

        /// <summary>
        /// Gold to grant and gems to charge, both computed in SetGoldLeft when the popup is shown.
        /// </summary>
        private CocDouble _goldLeft = null;
        private CocDouble _gemsPrice = null;

        /// <summary>
        /// Runs once after a successful purchase and is then cleared; closing the popup leaves it
        /// set.
        /// </summary>
        private Action _successAction = null;

        #endregion

        #region  MÉTODOS_PÚBLICOS

        public override void Init()
        {
            base.Init();

            _docShopGold = Singleton<EconomyManager>.Instance.GetShopGold(0);
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                // Shortfall is the required gold minus the current gold; e.g. needing 1200 while
                // holding 700 gives 500.
                SetGoldLeft((customData as CocDouble) - Singleton<UserManager>.Instance.Resource2);
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);   
            }

            base.Show(show, animate, customData);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;

                _buyGoldControlInput.OnInputClickEvent -= OnBuyGoldButtonClick;
                _buyGoldControlInput.OnInputClickEvent += OnBuyGoldButtonClick;
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _buyGoldControlInput.OnInputClickEvent -= OnBuyGoldButtonClick;
            }
        }

        public void SetSuccessAction(Action successAction)
        {
            _successAction = successAction;
        }

        #endregion

        #region  MÉTODOS_PRIVADOS

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			Show(false);
        }

        private void OnBuyGoldButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Show(false, false);

            // Affordability is checked again at click time against the current gem balance, not
            // against the colour set at show time.
            if (_gemsPrice > Singleton<UserManager>.Instance.Resource3Hard)
            {
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, _gemsPrice);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIBuy);
				
				// Gems are removed by passing the negated price; the gold granted is the clamped
				// shortfall, so it is at least 1.
				Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-_gemsPrice, "GoldPopUp");
                Singleton<GameBuilderManager>.Instance.UpdateResource2(_goldLeft, true, false, "GoldPopUp");
                
                if (CocScreenManager.Instance.IsScreenVisible<BuilderHeroInfoScreenController>())
                {
                    BuilderHeroInfoScreenController.ScreenController.RefreshPanel();
                }

                if (_successAction != null)
                {
                    _successAction();
                    _successAction = null;
                }
            }
        }

        private void SetGoldLeft(CocDouble goldLeft)
        {
            // A shortfall of zero or below, e.g. when gold already covers the cost, is raised to
            // 1.
            if (goldLeft < (CocDouble)1.0)
            {
                goldLeft = (CocDouble)1.0;
            }

            _goldLeft = goldLeft;

            _goldLeftText.text = goldLeft.ToPrettyString();

            // Shortfall divided by (QuantityFactor times the reward at the record stage), times
            // Price. E.g. 500 gold, QuantityFactor 10, reward 5 and Price 2 gives 500 / 50 * 2 =
            // 20 gems.
            _gemsPrice = _goldLeft / (_docShopGold.QuantityFactor * Singleton<EconomyManager>.Instance.GetRewardForStage(Singleton<UserManager>.Instance.RecordStage)) * _docShopGold.Price;

            // When the global limit is enabled, the cap is applied before the minimum of 1.
            if (EconomyManager.GlobalParameters.LimitPriceOnGoldConversion && _gemsPrice > EconomyManager.GlobalParameters.MaxPriceOnGoldConversion)
            {
                _gemsPrice = EconomyManager.GlobalParameters.MaxPriceOnGoldConversion;
            }

            if (_gemsPrice < (CocDouble)1.0)
            {
                _gemsPrice = (CocDouble)1.0;
            }

            _gemsPrice = _gemsPrice.Truncate(3);

            _gemsPriceText.text = _gemsPrice.ToPrettyString();

            // The buy button stays clickable either way; an unaffordable price sends the player to
            // the gems popup.
            _gemsPriceText.color = (_gemsPrice > Singleton<UserManager>.Instance.Resource3Hard) ? _notAvailableBuyColor : _availableBuyColor;
        }

        #endregion
    }
}
