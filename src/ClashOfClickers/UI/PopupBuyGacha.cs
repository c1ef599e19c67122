/*
 * Shows a popup that describes a gacha chest's rewards and can offer a button to buy it. Show
 * receives a ShowParameters object as custom data and stores it. ConfigureView then fills in the
 * name, icon, reward counts and price from it, and RewardInfoElement hides each reward line whose
 * amount is zero and reports whether it was shown, so visible totals can be counted and laid out
 * in rows. Buying asks GachaManager to pay: on success the chest index is queued as a pending
 * reward and the gacha screen opens to hand it out; on failure a gems or gold popup is offered,
 * depending on the chest's currency.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Documents;

using ClashOfClickers.Managers;

using CocScreenManager = ClashOfClickers.Managers.CocScreenManager;

namespace ClashOfClickers.UI
{
    public class PopupBuyGacha : CocPopup
    {
        #region INTERNAL CLASSES
        /// <summary>
        /// Passed as Show's customData. GachaIndex is used for price, content and pending-reward
        /// lookups, while Gacha.GachaId is used for paying and for affordability checks.
        /// </summary>
        public class ShowParameters
        {
            public int GachaIndex { get; private set; }
            public DocGacha Gacha { get; private set; }
            public bool ShowBuyButton { get; private set; }

            public ShowParameters(int gachaIndex, DocGacha gacha, bool showBuyButton)
            {
                GachaIndex = gachaIndex;
                Gacha = gacha;
                ShowBuyButton = showBuyButton;
            }
        }

        /// <summary>
        /// One reward line in the popup: a widget object that is shown or hidden, and a text that
        /// holds its amount. It is serializable so each instance can be set up in the inspector.
        /// </summary>
        [Serializable]
        private class RewardInfoElement
        {
            #region Constants
            private const string AmountStringFormat = "x{0}";
            private const string RangeCountStringFormat = "{0}-{1}";

            #endregion

            #region Serialized Fields
            [SerializeField]
            private GameObject _elementWidget;

            [SerializeField]
            private UnityEngine.UI.Text _elementCount;

            #endregion

            #region Public Methods
            /// <summary>
            /// Shows the widget with text such as "x3" when count is above zero, and otherwise
            /// hides it. The return value tells the caller whether the line is visible, which
            /// ConfigureView uses to count enabled totals.
            /// </summary>
            public bool ConfigureElement(CocDouble count)
            {
                if (count > 0)
                {
                    _elementWidget.SetActive(true);
                    _elementCount.text = string.Format(AmountStringFormat, count.ToPrettyString(2));

                    return true;
                }
                else
                {
                    _elementWidget.SetActive(false);
                    return false;
                }
            }

            /// <summary>
            /// Shows a range such as "2-5" for min 2 and max 5. Equal bounds fall back to the
            /// single-amount form, so 3 and 3 shows "x3" and 0 and 0 hides the line. Otherwise
            /// visibility depends only on maxCount being above zero.
            /// </summary>
            public bool ConfigureElement(CocDouble minCount, CocDouble maxCount)
            {
                if(minCount == maxCount)
                {
                    return ConfigureElement(minCount);
                }

                if (maxCount > 0)
                {
                    _elementWidget.SetActive(true);
                    _elementCount.text = string.Format(RangeCountStringFormat, minCount.ToPrettyString(2), maxCount.ToPrettyString(2));

                    return true;
                }
                else
                {
                    _elementWidget.SetActive(false);
                    return false;
                }
            }

            public void Disable()
            {
                _elementWidget.SetActive(false);
            }

            /// <summary>
            /// Moves the widget under another transform; this places a total line into the layout
            /// row chosen for it.
            /// </summary>
            public void SetParent(RectTransform parent)
            {
                _elementWidget.transform.SetParent(parent);
            }

            #endregion
        }
        #endregion

        #region Serialized Fields
        [Header("BUY CHEST POPUP")]
        [SerializeField]
        private ControlInput _closeControlInput;

        [SerializeField]
        private ControlInput _buyChestControlInput;
        /// <summary>
        /// Cached from the buy control input in Init; ConfigureView shows or hides it and sets
        /// whether it is interactable.
        /// </summary>
        private Button _buyChestButton;

        [SerializeField]
        private UnityEngine.UI.Image _gachaIconBase;
        [SerializeField]
        private UnityEngine.UI.Image _gachaIconTop;
        [SerializeField]
        private UnityEngine.UI.Text _gachaName;
        [SerializeField]
        private RectTransform[] _rewardsInfoChildren;

        [SerializeField]
        private RewardInfoElement _goldInfo;
        [SerializeField]
        private RewardInfoElement _gemsInfo;

        [SerializeField]
        private RewardInfoElement _totalHeroCardsInfo;
        [SerializeField]
        private RewardInfoElement _totalAscendObjectsInfo;

        /// <summary>
        /// Number of total-amount lines that fit in one row; used both to count the rows to show
        /// and to pick the row that a new total is parented to.
        /// </summary>
        [SerializeField]
        private int _totalAmountColumns;
        /// <summary>
        /// Layout rows for the total lines; ConfigureView activates only as many as the visible
        /// totals need.
        /// </summary>
        [SerializeField]
        private RectTransform[] _totalAmountRows;

        /// <summary>
        /// Per-rarity lines, matched by position to the rarity range lists from the gacha document;
        /// elements beyond the list length are disabled.
        /// </summary>
        [SerializeField]
        private RewardInfoElement[] _heroCardsPerRarityInfo;
        [SerializeField]
        private RewardInfoElement[] _ascendObjectsPerRarityInfo;

        [SerializeField]
        private GameObject _extraSlotsInfo;

        [Header("Text")]
        [SerializeField]
        private Color _availableBuyColor = Color.white;
        [SerializeField]
        private Color _notAvailableBuyColor = Color.red;

        [SerializeField]
        private Text _priceText;

        [Header("Icon")]
        [SerializeField]
        private Color _iconDisabledColor = Color.gray;
        [SerializeField]
        private Image _priceCurrencyIcon;

        #region Auto Chest Feedback

        [Header("Booster Feedback")]
        [SerializeField]
        private BoosterFeedbackControl _boosterFeedbackControl;

        #endregion
        #endregion

        #region Private Variables
        private ShowParameters _parameters;
        /// <summary>
        /// Running count of total-amount lines shown during ConfigureView. Gold and gems add to it
        /// first, then the hero-card and ascend-object totals, and its current value decides each
        /// total's row.
        /// </summary>
        private int _totalAmountElementsEnabled;
        #endregion

        #region CocPopup Methods
        public override void Init()
        {
            // Done before base.Init so the button reference already exists when ConfigureView runs
            // on a later Show.
            _buyChestButton = _buyChestControlInput.GetComponent<Button>();

            base.Init();
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                // Expected to be a ShowParameters; every value the popup displays or buys is read
                // from this field.
                _parameters = customData as ShowParameters;
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1f, 0f, 1f);

                ConfigureView();
            }
            else
            {
                // Hiding stops any coroutines still running on this popup.
                StopAllCoroutines();
            }
            base.Show(show, animate, customData);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Removing each handler before adding it keeps a single subscription, even if
                // controls are activated more than once.
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;

                _buyChestControlInput.OnInputClickEvent -= OnBuyGachaButtonClick;
                _buyChestControlInput.OnInputClickEvent += OnBuyGachaButtonClick;

                // Start booster feedback on chest button
                if (Singleton<GachaManager>.Instance.DoesGachaContainRewardType(_parameters.GachaIndex, GachaManager.GachaRewardType.HERO))
                {
                    _boosterFeedbackControl.StartFeedbackIfNecessary();
                }
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _buyChestControlInput.OnInputClickEvent -= OnBuyGachaButtonClick;
            }
        }
        #endregion

        #region Auxiliary Methods
        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnBuyGachaButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // The popup is hidden without animation before paying, so whichever popup or screen
            // follows opens in its place.
            Show(false, false);

            if (Singleton<GachaManager>.Instance.TryToPayGacha(_parameters.Gacha.GachaId))
            {
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu, 1, 0, 1);

                GiveGachaAndOpenGachaScreen();
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonDisabled, 1, 0, 1);

                // The document stores currency as a number, which is cast to
                // GachaManager.GachaCurrency; currencies other than HARD1 and SOFT2 only play the
                // disabled sound.
                var currency = (GachaManager.GachaCurrency)_parameters.Gacha.Currency;
                if (currency == GachaManager.GachaCurrency.HARD1)
                {
                    // The chest price is passed to the gems popup as custom data, where the
                    // player's current hard currency is subtracted from it to choose a gem pack.
                    PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, open: true, animate: true, Singleton<GachaManager>.Instance.GetGachaPrice(_parameters.GachaIndex));
                }
                else if (currency == GachaManager.GachaCurrency.SOFT2)
                {
                    PopupMoreGold moreGold = (PopupMoreGold)
                        PopupsScreenController.GetAndShowPopup(PopupsScreenController.MoreGoldPopup, open: true, animate: true, Singleton<GachaManager>.Instance.GetGachaPrice(_parameters.GachaIndex));
                    // After gold is bought, the chest is paid and then given, as a direct purchase is.
                    moreGold.SetSuccessAction(delegate ()
                    {
                        // Payment is tried again here; if the bought gold still doesn't cover the
                        // price, nothing is given.
                        if (Singleton<GachaManager>.Instance.TryToPayGacha(_parameters.Gacha.GachaId))
                        {
                            GiveGachaAndOpenGachaScreen();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Fills the popup from _parameters. Gold and gems are counted before the two range totals
        /// because each total's row index comes from the running count. Example: with gold and gems
        /// shown and two columns the count is 2, so the hero-card total goes to row 2 / 2 = 1 and
        /// the count becomes 3.
        /// </summary>
        private void ConfigureView()
        {
            _gachaName.text = Singleton<TextsInGameData>.Instance.GetShopGachaName(_parameters.Gacha.LocName);
            _gachaIconBase.sprite = Singleton<GachaManager>.Instance.ChestPieces[_parameters.Gacha.IconIndex].BottomChestPiece;
            _gachaIconTop.sprite = Singleton<GachaManager>.Instance.ChestPieces[_parameters.Gacha.IconIndex].TopChestPiece;

            _totalAmountElementsEnabled = 0;
            if (_goldInfo.ConfigureElement(_parameters.Gacha.GoldReward))
            {
                _totalAmountElementsEnabled++;
            }

            if(_gemsInfo.ConfigureElement(_parameters.Gacha.GemsReward))
            {
                _totalAmountElementsEnabled++;
            }

            ConfigureFixedRewardAmountRanges(_totalHeroCardsInfo, _heroCardsPerRarityInfo, _parameters.Gacha.GetHeroCardsAmountRangePerRarity());
            ConfigureFixedRewardAmountRanges(_totalAscendObjectsInfo, _ascendObjectsPerRarityInfo, _parameters.Gacha.GetAscendObjectsAmountRangePerRarity());

            // Setup rows
            var totalRows = Mathf.CeilToInt((float)_totalAmountElementsEnabled / _totalAmountColumns);
            // totalRows is the visible line count divided by the column count, rounded up: five
            // lines in two columns give 3 rows, so rows 0 to 2 are active and any later rows are
            // hidden.
            for (var i = 0; i < _totalAmountRows.Length; ++i)
            { 
                _totalAmountRows[i].gameObject.SetActive(totalRows > i);
            }

            // The extra-slots note appears only when the chest has at least one extra reward slot.
            _extraSlotsInfo.SetActive(_parameters.Gacha.ExtraRewardSlots > 0);

            // When the buy button is hidden, the price text and icon are left as they were.
            _buyChestButton.gameObject.SetActive(_parameters.ShowBuyButton);
            // Buy Button
            if (_parameters.ShowBuyButton)
            {
                _priceText.text = Singleton<GachaManager>.Instance.GetGachaPrice(_parameters.GachaIndex).ToStringFormattedWithDots();
                // The price text and icon switch to the unavailable colors, and the button becomes
                // non-interactive, when GachaManager reports that the chest cannot be bought.
                _priceText.color = !Singleton<GachaManager>.Instance.CanBuyGacha(_parameters.Gacha.GachaId) ? _notAvailableBuyColor : _availableBuyColor;
                _buyChestButton.interactable = Singleton<GachaManager>.Instance.CanBuyGacha(_parameters.Gacha.GachaId);

                // CurrencyIcons is indexed directly by the document's numeric currency value.
                _priceCurrencyIcon.sprite = Singleton<GachaManager>.Instance.CurrencyIcons[_parameters.Gacha.Currency];
                _priceCurrencyIcon.color = !Singleton<GachaManager>.Instance.CanBuyGacha(_parameters.Gacha.GachaId) ? _iconDisabledColor : Color.white;
            }
        }

        /// <summary>
        /// Sums the per-rarity minimums (Key) and maximums (Value) into one total line, and sets
        /// each per-rarity line to that rarity's minimum. Example: ranges (1,2) and (0,3) give a
        /// per-rarity line "x1", a hidden second line, and a total of "1-5". When the total is
        /// shown, it is parented to the row picked by the running count and the count grows by one.
        /// </summary>
        private void ConfigureFixedRewardAmountRanges(RewardInfoElement totalAmount, RewardInfoElement[] elementsPerRarity,
                                                      List<KeyValuePair<int, int>> rewardAmountRangesPerRarity)
        {
            var totalMinAmount = 0;
            var totalMaxAmount = 0;

            for (var i = 0; i < elementsPerRarity.Length; ++i)
            {
                if (i < rewardAmountRangesPerRarity.Count)
                {
                    totalMinAmount += rewardAmountRangesPerRarity[i].Key;
                    totalMaxAmount += rewardAmountRangesPerRarity[i].Value;

                    elementsPerRarity[i].ConfigureElement(rewardAmountRangesPerRarity[i].Key);
                }
                else
                {
                    elementsPerRarity[i].Disable();
                }
            }

            if (totalAmount.ConfigureElement(totalMinAmount, totalMaxAmount))
            {
                totalAmount.SetParent(_totalAmountRows[_totalAmountElementsEnabled / _totalAmountColumns]);
                _totalAmountElementsEnabled++;
            }
        }

        /// <summary>
        /// Queues the chest index as a pending reward, records it as the shop screen's last
        /// selected gacha, and then loads the gacha machine screen pushed on top. The pending
        /// reward is added first so that GivePendingGachas in the load callback finds it.
        /// </summary>
        private void GiveGachaAndOpenGachaScreen()
        {
            Singleton<UserManager>.Instance.PendingRewards.Add(_parameters.GachaIndex);

            BuilderShopMainScreenController.ScreenController.LastSelectedGachaIndex = _parameters.GachaIndex;

            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(new ScreenManager.ShowParameters(
                (int)CocScreenManager.ScreenOrder.BUILDER_GACHA_MACHINE,
                0f, 0f, true, ScreenManager.ShowMode.Push, 0f), delegate ()
            {
                var gachaScreen = CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>();
                gachaScreen.GivePendingGachas();    
            }, false, new CocScreenManager.ScreenAssetType[1]);

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu, 1, 0, 1);
        }
        #endregion
    }
}
