/*
 * Drives one consumable item cell in the builder shop. ConfigShopItems binds a DocShopItems
 * record, wires the pay button and three HeroesManager purchase events, and fills in the price,
 * sprite and owned count. A click goes through TryPurchaseItem, which compares the price with
 * UserManager.Instance.Resource3Hard and then either calls the matching HeroesManager buy method
 * or opens the buy-gems popup. Each cell subscribes to every purchase event, so any purchase
 * refreshes the owned count in all cells, and only the cell whose Id matches the item bought plays
 * the feedback animation. Clicks and events are ignored unless the shop screen's AnimState is
 * Open.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ClashOfClickers.Documents;

using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Managers;


namespace ClashOfClickers.UI
{
    public class ShopItemsCellControl : MonoBehaviour
    {
        #region

        #region Contenido

        [Header("Contenido")]
        [SerializeField] private ControlInput _payButton;

        [SerializeField] private Text _priceItemsUnits;
        [SerializeField] private Text _nameItems;
        [SerializeField] private Text _descriptionItems;
        [SerializeField] private Text _totalAmount;
        [SerializeField] private Image _itemSprite;

        #endregion Contenido

        #region Sprites y colores

        [Header("Sprites y colores")]
        [SerializeField] private Sprite[] _spriteItems;

        #endregion Sprites y colores


        /// <summary>
        /// Record bound by ConfigShopItems. Refresh, the event handlers and the purchase path all
        /// read it, so none of them may run before ConfigShopItems has been called.
        /// </summary>
        private DocShopItems _docShopItems;

        #region Colores

        [SerializeField]
        private Color _availableBuyColor       = Color.white;
        [SerializeField]
        private Color _notAvailableBuyColor    = Color.red;

        #endregion Colores


        #endregion


        /// <summary>
        /// Removes the subscriptions made by ConfigShopItems. The button handler is always removed,
        /// but the manager events are skipped when HeroesManager.Instance is null.
        /// </summary>
        private void OnDestroy()
        {
            _payButton.OnInputClickEvent -= OnPayButtonClick;

            if (HeroesManager.Instance != null)
            {
                HeroesManager.Instance.OnBuyLifePotionS -= OnBuyLifePotionSHandler;
                HeroesManager.Instance.OnBuyLifePotionM -= OnBuyLifePotionMHandler;
                HeroesManager.Instance.OnBuyIdunApple   -= OnBuyIdunAppleHandler;
            }
        }

        public void ConfigShopItems(DocShopItems docShopItems, ScrollRect containerScroll)
        {
            // Removing before adding leaves exactly one subscription, so calling ConfigShopItems
            // again on a reused cell does not make one click buy twice.
            _payButton.OnInputClickEvent    -= OnPayButtonClick;
            _payButton.OnInputClickEvent    += OnPayButtonClick;

            // The same remove-then-add pattern keeps one subscription per manager event across
            // repeated configuration.
            HeroesManager.Instance.OnBuyLifePotionS -= OnBuyLifePotionSHandler;
            HeroesManager.Instance.OnBuyLifePotionS += OnBuyLifePotionSHandler;
            HeroesManager.Instance.OnBuyLifePotionM -= OnBuyLifePotionMHandler;
            HeroesManager.Instance.OnBuyLifePotionM += OnBuyLifePotionMHandler;
            HeroesManager.Instance.OnBuyIdunApple   -= OnBuyIdunAppleHandler;
            HeroesManager.Instance.OnBuyIdunApple   += OnBuyIdunAppleHandler;

            _payButton.ScrollRect       = containerScroll;

            _docShopItems               = docShopItems;

            _priceItemsUnits.text       = docShopItems.Price.ToPrettyString();
            // The price is affordable when it is less than or equal to the hard resource. For
            // example, a price of 50 with 50 owned keeps _availableBuyColor. This is the same rule
            // TryPurchaseItem applies.
            _priceItemsUnits.color      = (docShopItems.Price <= UserManager.Instance.Resource3Hard) ? _availableBuyColor : _notAvailableBuyColor;

            // Id is used directly as an index into _spriteItems, so every configured Id must fall
            // within that array's bounds.
            _itemSprite.sprite          = _spriteItems[docShopItems.Id];

            _totalAmount.text           = string.Format(TextsInGameData.Instance.SHOP_ITEM_OWNED_AMOUNT, GetItemAmount(docShopItems).ToString());


            // Refresh rewrites the owned-count text set just above and also fills in the name,
            // description and price colour.
            Refresh();
        }


        #region Events

        /// <summary>
        /// Reads the bound _docShopItems, unlike UpdateTexts, which writes the same two texts from
        /// the record passed in.
        /// </summary>
        public void RefreshStaticInfo()
        {
            _nameItems.text         = TextsInGameData.Instance.GetShopPowerupsItemName(_docShopItems.Id);
            _descriptionItems.text  = TextsInGameData.Instance.GetShopPowerupsItemDescription(_docShopItems.Id);
        }

        public void Refresh()
        {
            RefreshStaticInfo();

            UpdateShopPrice(_docShopItems);
        }

        /// <summary>
        /// The price text itself stays as ConfigShopItems set it. Only the owned count and the
        /// affordability colour are recomputed, against the record passed in.
        /// </summary>
        public void UpdateShopPrice(DocShopItems docShopItems)
        {
            _totalAmount.text = string.Format(TextsInGameData.Instance.SHOP_ITEM_OWNED_AMOUNT, GetItemAmount(docShopItems).ToString());

            _priceItemsUnits.color  = (docShopItems.Price <= UserManager.Instance.Resource3Hard) ? _availableBuyColor : _notAvailableBuyColor;
        }

        public void UpdateTexts(DocShopItems docShopItems)
        {
            _nameItems.text         = TextsInGameData.Instance.GetShopPowerupsItemName(docShopItems.Id);
            _descriptionItems.text  = TextsInGameData.Instance.GetShopPowerupsItemDescription(docShopItems.Id);
        }

        #endregion Events


        /// <summary>
        /// Buys the standard Quantity at Price, then refreshes the whole shop screen so every cell
        /// recolours against the new balance.
        /// </summary>
        private void OnPayButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                TryPurchaseItem(_docShopItems.Id, _docShopItems.Quantity, _docShopItems.Price);
                BuilderShopMainScreenController.ScreenController.Refresh();
            }
        }

        /// <summary>
        /// Same flow as OnPayButtonClick, but uses DealQuantity and DealPrice.
        /// </summary>
        private void OnPayDealButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                TryPurchaseItem(_docShopItems.Id, _docShopItems.DealQuantity, _docShopItems.DealPrice);
                BuilderShopMainScreenController.ScreenController.Refresh();
            }
        }

        /// <summary>
        /// Every cell updates its owned count when a small potion is bought. Only the cell with Id
        /// 1 (the small-potion id in GetItemAmount and PurchaseItem) plays the feedback animation.
        /// </summary>
        private void OnBuyLifePotionSHandler(object sender, EventArgs e)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                _totalAmount.text = string.Format(TextsInGameData.Instance.SHOP_ITEM_OWNED_AMOUNT, GetItemAmount(_docShopItems).ToString());
                BuilderShopMainScreenController.ScreenController.Refresh();

                if (_docShopItems.Id == 1)
                {
                    FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferSmallPotion);
                    FXScreenController.ScreenController.StartFeedbackAnimation(_itemSprite.rectTransform, null, null, null);
                }
            }
        }

        /// <summary>
        /// Same pattern for the medium potion, which is Id 2.
        /// </summary>
        private void OnBuyLifePotionMHandler(object sender, EventArgs e)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                _totalAmount.text = string.Format(TextsInGameData.Instance.SHOP_ITEM_OWNED_AMOUNT, GetItemAmount(_docShopItems).ToString());
                BuilderShopMainScreenController.ScreenController.Refresh();

                if (_docShopItems.Id == 2)
                {
                    FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferBigPotion);
                    FXScreenController.ScreenController.StartFeedbackAnimation(_itemSprite.rectTransform, null, null, null);
                }
            }
        }

        /// <summary>
        /// Same pattern for the apple, which is Id 0.
        /// </summary>
        private void OnBuyIdunAppleHandler(object sender, EventArgs e)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                _totalAmount.text = string.Format(TextsInGameData.Instance.SHOP_ITEM_OWNED_AMOUNT, GetItemAmount(_docShopItems).ToString());
                BuilderShopMainScreenController.ScreenController.Refresh();

                if (_docShopItems.Id == 0)
                {
                    FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferApples);
                    FXScreenController.ScreenController.StartFeedbackAnimation(_itemSprite.rectTransform, null, null, null);
                }
            }
        }

        private void UpdateTimersDeal()
        {
            UserManager.Instance.ItemsExtraItemsNextEvent[_docShopItems.Id].AddMinutes(EconomyManager.Instance.GetShopItems(_docShopItems.Id).DealDurationTime);
        }


        #region Auxiliary Methods

        /// <summary>
        /// Maps the record Id to the amount the user owns: 0 gives IdunApples, 1 gives LifePotionS
        /// and 2 gives LifePotionM. An Id of -1, or any other value, returns 0.
        /// </summary>
        private int GetItemAmount(DocShopItems docShopItems)
        {
            switch (docShopItems.Id)
            {
                case 0:
                    return UserManager.Instance.IdunApples;

                case - 1:
                    return 0;

                case 1:
                    return UserManager.Instance.LifePotionS;

                case 2:
                    return UserManager.Instance.LifePotionM;
            }

            return 0;
        }

        /// <summary>
        /// When the player cannot afford the item, the disabled-button sound plays and the buy-gems
        /// popup opens with the item's price.
        /// </summary>
        private void TryPurchaseItem(int itemId, int itemQuantity, CocDouble itemPrice)
        {
            if (itemPrice <= UserManager.Instance.Resource3Hard)
                PurchaseItem(itemId, itemQuantity, itemPrice);
            else
            {
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonDisabled);
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, itemPrice);
            }
        }

        /// <summary>
        /// Ids 0, 1 and 2 map to apple, small potion and medium potion, the same mapping
        /// GetItemAmount uses. A non-negative id outside these still plays the upgrade sound but
        /// buys nothing, and a negative id does neither.
        /// </summary>
        private void PurchaseItem(int itemId, int itemQuantity, CocDouble itemPrice)
        {
            if (itemId >= 0)
            {
                switch (itemId)
                {
                    case 0:
                        HeroesManager.Instance.BuyIdunApple(itemQuantity, itemPrice);
                        break;

                    case 1:
                        HeroesManager.Instance.BuyLifePotionSmall(itemQuantity, itemPrice);
                        break;

                    case 2:
                        HeroesManager.Instance.BuyLifePotionMedium(itemQuantity, itemPrice);
                        break;
                }

                AudioManager.Instance.PlayAudio(Sounds.AudioUIUpgradeOrbs);
            }
        }
    }

    #endregion
}
