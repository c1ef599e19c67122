/*
 * Shows one gold offer paid with the Resource3Hard currency. The amount of gold is recomputed from
 * the player's record stage on each read, so Refresh keeps it in step with progress. A tap while
 * the shop is open either deducts the price and grants the gold, or opens the gems popup when
 * funds are short. After a tap the whole shop screen refreshes.
 */
using ClashOfClickers.Documents;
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
    public class ShopGoldCellControl : MonoBehaviour
    {
        [Header("Contenido")] [SerializeField] private ControlInput _payButton;
        [SerializeField] private Text _priceGoldUnits;
        [SerializeField] private Text _totalAmount;
        [SerializeField] private Image _goldIcon;

        private DocShopGold _docShopGold;

        [Header("Colores")] [SerializeField] private Color _availableBuyColor = Color.white;
        [SerializeField] private Color _notAvailableBuyColor = Color.red;

        private void OnDestroy()
        {
            _payButton.OnInputClickEvent -= OnPayButtonClick;
        }

        public void ConfigShopGold(DocShopGold docShopItems, ScrollRect containerScroll)
        {
            _payButton.OnInputClickEvent -= OnPayButtonClick;
            _payButton.OnInputClickEvent += OnPayButtonClick;
            
            _payButton.ScrollRect = containerScroll;
            _docShopGold = docShopItems;

            _priceGoldUnits.text = docShopItems.Price.ToPrettyString();
            // The price turns red when it exceeds the current Resource3Hard balance.
            _priceGoldUnits.color = docShopItems.Price <= UserManager.Instance.Resource3Hard
                ? _availableBuyColor
                : _notAvailableBuyColor;

            _goldIcon.sprite = GachaManager.Instance.GoldSprites[docShopItems.Id];

            _totalAmount.text = "x" + GoldAmount.ToPrettyString();

            Refresh();
        }

        public void Refresh()
        {
            UpdateShopPrice(_docShopGold);
        }

        /// <summary>
        /// Recomputes the amount and price color from the live balance. The stored document is
        /// passed in by Refresh.
        /// </summary>
        public void UpdateShopPrice(DocShopGold docShopGold)
        {
            _totalAmount.text = GoldAmount.ToPrettyString();
            _priceGoldUnits.color =
                docShopGold.Price <= UserManager.Instance.Resource3Hard ? _availableBuyColor : _notAvailableBuyColor;
        }

        private void OnPayButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState != AnimatedScreenController.State.Open)
                return;
                
            FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferGold, 0,_goldIcon.rectTransform);
            
            TryPurchaseItem();
            // The shop screen refreshes after any tap, so other cells recolor against the new
            // balance.
            BuilderShopMainScreenController.ScreenController.Refresh();
        }

        private void TryPurchaseItem()
        {
            // The price is deducted before the gold is granted. For example, a QuantityFactor of 2
            // with a stage reward of 500 grants 1000 gold.
            if (_docShopGold.Price <= UserManager.Instance.Resource3Hard)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
                GameBuilderManager.Instance.UpdateResource3Hard(-_docShopGold.Price, "ShopGold");
                GameBuilderManager.Instance.ModifyResource2(_docShopGold.QuantityFactor * EconomyManager.Instance.GetRewardForStage(UserManager.Instance.RecordStage), true, true, "ShopGold", true);
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIBuy);
                
                FXScreenController.ScreenController.StartFeedbackAnimation(null, null, null, null);
            }
            else
            {
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonDisabled);
                // When funds are short, the gems popup receives the price that could not be paid.
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true,
                    _docShopGold.Price);
            }
        }

        /// <summary>
        /// Gold granted equals QuantityFactor times the stage reward for the player's record stage.
        /// It is read fresh on each access.
        /// </summary>
        private CocDouble GoldAmount => _docShopGold.QuantityFactor * EconomyManager.Instance.GetRewardForStage(UserManager.Instance.RecordStage);
    }
}
