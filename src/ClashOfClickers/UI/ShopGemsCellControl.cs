/*
 * Shows one gem pack sold as an in-app purchase. Configure stores the pack document, wires the pay
 * button and fills in the quantity and icon. The price text is the store price joined with the
 * currency symbol of the product mapped from the pack Id. A tap while the shop screen is open sets
 * up purchase feedback, plays sounds and hands the Id to PurchasesManager.
 */
using ClashOfClickers.Managers;
using PluginsTemplate.Managers;
using TaldeNor;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class ShopGemsCellControl : MonoBehaviour
    {
        [Header("Boton Pay")] [SerializeField] private ControlInput _payButton;
        [Header("Contenido")] [SerializeField] private Text _numberGemsUnits;
        [SerializeField] private Text _priceGemsUnits;
        [SerializeField] private Image _icon;

        private Documents.DocShopGems _docShopGems;

        private void OnDestroy()
        {
            _payButton.OnInputClickEvent -= OnPayButtonClick;
        }

        /// <summary>
        /// The handler is removed before it is added, so reconfiguring a reused cell never stacks
        /// click handlers.
        /// </summary>
        public void Configure(Documents.DocShopGems docShopGems, ScrollRect containerScroll)
        {
            _payButton.OnInputClickEvent -= OnPayButtonClick;
            _payButton.OnInputClickEvent += OnPayButtonClick;

            _docShopGems = docShopGems;
            
            _payButton.ScrollRect = containerScroll;
            
            UpdateGemsQuantity();

            _priceGemsUnits.text =
                InAppsManager.Instance.GetStringPrice(
                    InAppsManager.Instance.GetProductID(docShopGems.Id)) + InAppsManager.Instance.GetProductCurrencySymbol(InAppsManager.Instance.GetProductID(docShopGems.Id));

            // The pack Id is also used as the index into the gems sprite array.
            _icon.sprite = GachaManager.Instance.GemsSprites[docShopGems.Id];
        }

        private void OnPayButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState != AnimatedScreenController.State.Open)
                return;
           
            // Feedback is configured before the purchase starts, so that a later animation has the
            // icon position.
            FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferGems, 0,_icon.rectTransform);
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIBuy);
            PurchasesManager.Instance.TryPurchaseProduct(_docShopGems.Id);
        }

        private void UpdateGemsQuantity()
        {
            _numberGemsUnits.text = _docShopGems.Quantity.ToStringFormattedWithDots();
        }
    }
}
