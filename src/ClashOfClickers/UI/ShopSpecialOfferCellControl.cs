/*
 * Shows one special-offer card. Configure copies the offer's document and data, then sets the
 * title, multiplier, image, colour style, up to three reward slots, price and countdown. Reward
 * slots are cloned from four template prefabs into _itemsParentsTransform and tracked in
 * _createdSlots, so the next Configure can destroy them. The price and the timer each come from a
 * coroutine, and Configure stops all running coroutines before starting new ones, so a reused card
 * never has two loops writing the same texts. Clicking buy hands the offer document to
 * PurchasesManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TaldeNor.UI;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User.SpecialOffers;
using ClashOfClickers.Managers;
using UnityEngine.EventSystems;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;

namespace ClashOfClickers.UI
{
    public class ShopSpecialOfferCellControl : MonoBehaviour
    {

        #region Special Offer Variables

        /// <summary>
        /// _offerDoc holds the offer definition read for texts, items, style and duration.
        /// _offerData supplies the LastTimeStarted that sets when the timer ends.
        /// </summary>
        private DocSpecialOffer          _offerDoc;
        private OfferData                _offerData;

        [SerializeField] private Text    _titleText;

        [SerializeField] private Image   _offerImage;
        [SerializeField] private Text    _timeText;

        [SerializeField] private Text    _valueText;
        [SerializeField] private Text    _priceText;

        [SerializeField] private ControlInput _buyControlInput;

        [SerializeField] private GameObject _callToAction;

        #endregion Special Offer Variables

        #region Special Offer Items

        [Header("Items")]
        [SerializeField] private Transform[] _itemsParentsTransform;                              // Discard the unused ones depending on activity

        [SerializeField] private ShopSpecialOfferSlotControl _itemChestSlotReference;             // Available to all: Chest Prefab
        [SerializeField] private ShopSpecialOfferSlotControl _itemGemsSlotReference;              // Available to all: Gems Prefab
        [SerializeField] private ShopSpecialOfferSlotControl _itemGoldSlotReference;              // Available to all: Gold Prefab
        [SerializeField] private ShopSpecialOfferSlotControl _itemBoosterSlotReference;            // Available to all: Booster Prefab

        [SerializeField] private GameObject[] _separatorsGameObjects;

        /// <summary>
        /// Clones made by InstantiateAndConfigureSlot. ConfigureItems destroys and clears them at
        /// the start of each call.
        /// </summary>
        private readonly List<ShopSpecialOfferSlotControl> _createdSlots = new List<ShopSpecialOfferSlotControl>();

        #endregion Special Offer Items

        #region Special Offer Styles

        /// <summary>
        /// One colour preset. Each element's Graphic is recoloured to its Color, and the offer's
        /// StyleColors value picks the preset by index.
        /// </summary>
        [Serializable]
        private class Style
        {
            public StyledElement[] Elements;
        }

        [Serializable]
        private class StyledElement
        {
            public Graphic Graphic;
            public Color Color = Color.white;
        }

        [Header("Styles")]
        [SerializeField] private Sprite[] _styleImagesSprites;

        [SerializeField] private Style[] _styleColors;

        #endregion Special Offer Styles

        #region Mono Behaviour

        public RectTransform Transform { get; private set; }
        public DocSpecialOffer OfferDoc
        {
            get { return _offerDoc; }
        }

        private void Awake()
        {
            Transform = transform as RectTransform;
            // The card subscribes once in Awake for its whole lifetime, and remove-then-add
            // guarantees a single subscription.
            _buyControlInput.OnInputClickEvent -= OnBuyButtonClick;
            _buyControlInput.OnInputClickEvent += OnBuyButtonClick;
        }

        #endregion Mono Behaviour

        #region Public Methods

        public void Configure(EventManager.ISpecialOffer offer, ScrollRect containerScroll = null)
        {
            // A null offer leaves the card unchanged, including any timer that is still running.
            if (offer == null)
            {
                return;
            }

            _offerDoc               = offer.Doc;
            _offerData              = offer.Data;


            _buyControlInput.ScrollRect = containerScroll;

            _titleText.text         = TextsInGameData.Instance.GetSpecialOfferTitle(_offerDoc.Id);

            // TimesValue is shown as a multiplier; for example, 3 becomes "x3".
            _valueText.text         = "x" + _offerDoc.TimesValue;

            ConfigureImage();
            ConfigureStyle();
            ConfigureItems();

            // This runs before SetPriceText, which may start GetPriceCoroutine. Stopping here
            // clears the previous offer's price poll and timer; stopping any later would also kill
            // the new coroutines.
            StopAllCoroutines();

            SetPriceText();
            StartCoroutine(OfferTimerCoroutine());

            UpdateCallToAction();
        }

        #endregion Public Methods

        #region Events

        private void OnBuyButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // The purchase proceeds when the builder shop screen is not loaded at all, or when it
            // is fully open. While that screen is animating, clicks are ignored.
            if (!CocScreenManager.Instance.IsScreenLoaded<BuilderShopMainScreenController>() || BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open)
            {
                PurchasesManager.Instance.TryPurchaseOffer(_offerDoc);
            }
        }

        #endregion Events

        #region Timers Coroutines

        /// <summary>
        /// Polls the store every 0.2 seconds and rewrites the price plus currency symbol each time.
        /// It stops once the price differs from InAppsManager.NULL_PRICE and keeps polling with no
        /// limit while it does not.
        /// </summary>
        private IEnumerator GetPriceCoroutine()
        {
            var productId = InAppsManager.Instance.GetProductID(_offerDoc.ProductIndex);
            string price;

            do
            {
                price           = InAppsManager.Instance.GetStringPrice(productId);
                _priceText.text = price + InAppsManager.Instance.GetProductCurrencySymbol(productId);
                yield return new WaitForSeconds(0.2f);
            }
            while (price == InAppsManager.NULL_PRICE);
        }

        private IEnumerator OfferTimerCoroutine()
        {
            // The end time is LastTimeStarted plus MinutesDuration. For example, an offer started
            // at 10:00 with 90 minutes ends at 11:30, and at 11:00 the text shows a 30-minute
            // span. A missing LastTimeStarted falls back to the default DateTime, so the loop runs
            // only once.
            var estimatedEndTime = _offerData.LastTimeStarted.GetValueOrDefault().AddMinutes(_offerDoc.MinutesDuration);
            DateTime now;

            do
            {
                now = TimeUtil.Instance.Now();
                // The displayed span comes from a second Now() call, while the loop condition
                // compares the end time against the earlier now.
                _timeText.text  = TimeUtil.FormatTimeSpan(estimatedEndTime - TimeUtil.Instance.Now());

                yield return new WaitForSeconds(1.0f);
            }
            while (estimatedEndTime > now);

            // Once the end time has passed, the text is set to a zero span rather than left at the
            // last value shown.
            _timeText.text      = TimeUtil.FormatTimeSpan(new TimeSpan());
        }

        #endregion Timers Coroutines

        #region Configuring Methods

        private void ConfigureImage()
        {
            // A StyleImage outside the sprite array, or a missing image, keeps the current sprite
            // instead of throwing.
            if (_offerImage != null && _offerDoc.StyleImage < _styleImagesSprites.Length)
            {
                _offerImage.sprite = _styleImagesSprites[_offerDoc.StyleImage];
            }
        }

        private void ConfigureStyle()
        {
            // A StyleColors index outside _styleColors leaves every graphic's colour untouched.
            if (_offerDoc.StyleColors < _styleColors.Length)
            {
                var style = _styleColors[_offerDoc.StyleColors];

                foreach (var element in style.Elements)
                {
                    if (element.Graphic != null)
                    {
                        element.Graphic.color = element.Color;
                    }
                }
            }
        }

        private void ConfigureItems()
        {
            // The document has exactly three item entries. Any parent at position three or beyond
            // is hidden by the i >= itemsTypes.Length check.
            var itemsTypes  = new[] { _offerDoc.Item1Type, _offerDoc.Item2Type, _offerDoc.Item3Type };
            var itemsIDs    = new[] { _offerDoc.Item1Id, _offerDoc.Item2Id, _offerDoc.Item3Id };

            foreach (var createdSlot in _createdSlots)
            {
                if (createdSlot != null)
                    Destroy(createdSlot.gameObject);
            }
            _createdSlots.Clear();


            for (var i = 0; i < _itemsParentsTransform.Length; i++)
            {
                // "None" hides the parent. A type that is not "None", "Gacha", "Gems", "Gold" or
                // "Booster" activates the parent but creates no slot in it.
                if (i >= itemsTypes.Length || itemsTypes[i] == "None")
                    _itemsParentsTransform[i].gameObject.SetActive(false);
                else
                {
                    _itemsParentsTransform[i].gameObject.SetActive(true);

                    if (itemsTypes[i] == "Gacha")
                    {
                        // The gacha's IconIndex picks a chest from GachaManager: its bottom piece
                        // becomes the main sprite and its top piece the secondary sprite.
                        var gachaDoc = EconomyManager.Instance.GetGacha(itemsIDs[i]);
                        // Slots from a previous call are destroyed above before new ones are
                        // instantiated.
                        InstantiateAndConfigureSlot(_itemChestSlotReference, _itemsParentsTransform[i],
                        GachaManager.Instance.ChestPieces[gachaDoc.IconIndex].BottomChestPiece,
                        TextsInGameData.Instance.GetShopGachaName(gachaDoc.LocName),
                        GachaManager.Instance.ChestPieces[gachaDoc.IconIndex].TopChestPiece);
                    }

                    else if (itemsTypes[i] == "Gems")
                    {
                        var gemsDoc = EconomyManager.Instance.GetShopGems(itemsIDs[i]);
                        InstantiateAndConfigureSlot(_itemGemsSlotReference, _itemsParentsTransform[i], GachaManager.Instance.GemsSprites[gemsDoc.Id],
                        gemsDoc.Quantity.ToStringFormattedWithDots());
                    }

                    else if (itemsTypes[i] == "Gold")
                    {
                        var goldDoc = EconomyManager.Instance.GetShopGold(itemsIDs[i]);
                        // The gold amount is QuantityFactor times the reward for the user's
                        // RecordStage. For example, a factor of 10 and a stage reward of 500 show
                        // the pretty string of 5000.
                        InstantiateAndConfigureSlot(_itemGoldSlotReference, _itemsParentsTransform[i], GachaManager.Instance.GoldSprites[goldDoc.Id],
                        (goldDoc.QuantityFactor * EconomyManager.Instance.GetRewardForStage(UserManager.Instance.RecordStage)).ToPrettyString() );
                    }

                    else if (itemsTypes[i] == "Booster")
                    {
                        // The booster's icon and short description are both looked up by the item
                        // id.
                        InstantiateAndConfigureSlot(_itemBoosterSlotReference, _itemsParentsTransform[i], RewardsAssetsManager.Instance.GetBoosterIcon(itemsIDs[i]),
                        TextsInGameData.Instance.GetOfferingShortDescription(10, itemsIDs[i]));
                    }
                }
            }


            // The first separator shows when slots 0 and 1 are both active, and the second when
            // slot 2 is active together with slot 1 or slot 0. activeInHierarchy also depends on
            // the card's ancestors, so on an inactive card every separator is switched off.
            if (_separatorsGameObjects != null)
            {
                if (_separatorsGameObjects.Length >= 1)
                    _separatorsGameObjects[0].SetActive(_itemsParentsTransform[0].gameObject.activeInHierarchy && _itemsParentsTransform[1].gameObject.activeInHierarchy);
                if (_separatorsGameObjects.Length >= 2)
                    _separatorsGameObjects[1].SetActive((_itemsParentsTransform[1].gameObject.activeInHierarchy && _itemsParentsTransform[2].gameObject.activeInHierarchy) ||
                        (_itemsParentsTransform[0].gameObject.activeInHierarchy && _itemsParentsTransform[2].gameObject.activeInHierarchy));
            }

            // Hides the template slots used for cloning.
            _itemChestSlotReference.gameObject.SetActive(false);
            _itemGemsSlotReference.gameObject.SetActive(false);
            _itemGoldSlotReference.gameObject.SetActive(false);
            _itemBoosterSlotReference.gameObject.SetActive(false);

        }

        private void SetPriceText()
        {
            // Free offers show the localized free label and never query the store for a price.
            if (_offerDoc.IsFree)
            {
                _priceText.text = TextsInGameData.Instance.OFFERINGS_FREE;
            }
            else
            {
                StartCoroutine(GetPriceCoroutine());
            }
        }

        private void InstantiateAndConfigureSlot(ShopSpecialOfferSlotControl slotRef, Transform parent, Sprite sprite, string text, Sprite spriteSecondary = null)
        {
            // The clone is created unparented, then SetParent with worldPositionStays set to false
            // attaches it while keeping its local transform values.
            var slot = GameObject.Instantiate(slotRef);

            slot.transform.SetParent(parent, false);

            // After parenting, anchoredPosition and localRotation are zeroed, so the slot sits on
            // its anchors whatever values the template was saved with.
            slot.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            (slot.transform as RectTransform).anchoredPosition = Vector2.zero;
            (slot.transform as RectTransform).localRotation = Quaternion.identity;

            slot.Configure(sprite, text, spriteSecondary);
            _createdSlots.Add(slot);
        }

        private void UpdateCallToAction()
        {
            if (_callToAction != null)
            {
                // The marker follows the user-wide ShouldShowAlertOfPackInShop flag, not anything
                // specific to this offer.
                _callToAction.SetActive(UserManager.Instance.ShouldShowAlertOfPackInShop);
            }


        }

        #endregion Configuring Methods
    }
}
