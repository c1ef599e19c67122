/*
 * Offers a gem pack sized to cover a shortfall. Show takes a needed gem amount as custom data and
 * subtracts the player's current hard currency; SetGemsLeft then picks the pack and fills in its
 * amount and store price. Clicking buy hides the popup, starts the store purchase for that pack
 * and sets up feedback effects at the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TaldeNor.UI;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    public class PopupBuyGems : CocPopup
    {
        #region Serialized Fields
        [Header("MORE GEMS POPUP")]
        [SerializeField]
        private UnityEngine.UI.Text _gemsAmountText;

        [SerializeField]
        private UnityEngine.UI.Text _gemsPriceText;

        [SerializeField]
        private ControlInput _closeControlInput;

        [SerializeField]
        private ControlInput _buyGemsControlInput;
        #endregion

        #region Private Variables
        /// <summary>
        /// Pack chosen by SetGemsLeft; its Id is used for the purchase request and for price
        /// lookups.
        /// </summary>
        private DocShopGems _docShopGems;
        private CocDouble _gemsLeft;

        private CocDouble _gemsPrice;
        #endregion

        #region CocPopup Methods
        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if(show)
            {
                // When opened from the gacha popup, the custom data is the chest price, so this
                // gives how many more gems the player needs.
                SetGemsLeft((customData as CocDouble) - Singleton<UserManager>.Instance.Resource3Hard);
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

                _buyGemsControlInput.OnInputClickEvent -= OnBuyGemsButtonClick;
                _buyGemsControlInput.OnInputClickEvent += OnBuyGemsButtonClick;
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _buyGemsControlInput.OnInputClickEvent -= OnBuyGemsButtonClick;
            }
        }
        #endregion

        #region Auxiliary Methods
        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnBuyGemsButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Show(false, false);

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

            // The purchase is requested by the chosen pack's document Id; feedback is then
            // configured at the clicked button's rect transform.
            Singleton<PurchasesManager>.Instance.TryPurchaseProduct(_docShopGems.Id);

            
            FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferGems,
                                                                              0,
                                                                              controlInput.GameObject.GetComponent<Graphic>().rectTransform);

        }

        /// <summary>
        /// Scans shop packs from index 1 upward and takes the first whose Quantity reaches
        /// gemsLeft; if none does, the last pack is used. Example: needing 300 with packs 1 to 3
        /// holding 100, 500 and 1200 picks pack 2, while needing 5000 ends the loop at 4, which is
        /// clamped to 3. Index 0 is reached only when the shop has a single pack.
        /// </summary>
        private void SetGemsLeft(CocDouble gemsLeft)
        {
            var shopGemsCount = Singleton<EconomyManager>.Instance.GetShopGemsCount();
            var index = 1;
            for(; index < shopGemsCount; ++index)
            {
                if(Singleton<EconomyManager>.Instance.GetShopGems( index ).Quantity >= gemsLeft)
                {
                    break;
                }
            }

            if(index >= shopGemsCount)
            {
                index = shopGemsCount - 1;
            }

            _docShopGems = Singleton<EconomyManager>.Instance.GetShopGems( index );
            _gemsAmountText.text = "x" + _docShopGems.Quantity;
            // The price text is the store's price string followed by its currency symbol, both
            // looked up through the product ID mapped from the pack Id.
            _gemsPriceText.text = Singleton<PluginsTemplate.Managers.InAppsManager>.Instance.GetStringPrice(Singleton<PluginsTemplate.Managers.InAppsManager>.Instance.GetProductID(_docShopGems.Id)) + Singleton<PluginsTemplate.Managers.InAppsManager>.Instance.GetProductCurrencySymbol(Singleton<PluginsTemplate.Managers.InAppsManager>.Instance.GetProductID(_docShopGems.Id));
        }
        #endregion
    }
}
