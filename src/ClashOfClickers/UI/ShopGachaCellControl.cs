/*
 * Runs one gacha cell in the shop. Configure loads the gacha document for an index, sets the chest
 * sprites and picks free or paid mode. A price of zero or less means free mode, which runs on
 * rewarded ads: a tap spends a saved gacha, shows an ad, and closing the ad queues the reward and
 * pushes the gacha screen. Paid mode either opens the gacha screen at once or shows a confirmation
 * popup. Refresh redraws counters, timers, price and lock state, and static booster events toggle
 * a visual effect. Configure must run before Refresh, RefreshStaticInfo or any click handler,
 * because each of them reads the gacha document it loads.
 */
using System;
using System.Collections;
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
    public class ShopGachaCellControl : MonoBehaviour
    {
        [Header("General")] [SerializeField] private Image _gachaIconImageBase;
        [SerializeField] private Image _gachaIconImageTop;
        [SerializeField] private Text _gachaTitleText;

        [Header("Free Content")] [SerializeField]
        private GameObject _freeArea;
        [SerializeField] private Text _freeNextInText;
        [SerializeField] private Text _freeNextInTimerText;
        [SerializeField] private ControlInput _freeButton;
        [SerializeField] private Text _savedGachasText;

        [Header("Pay Content")] [SerializeField]
        private GameObject _payArea;
        [SerializeField] private ControlInput _payButton;
        [SerializeField] private Image _payCurrencyIconImage;
        [SerializeField] private Text _payPriceText;
        [SerializeField] private Color _availableBuyColor = Color.white;
        [SerializeField] private Color _notAvailableBuyColor = Color.red;

        [SerializeField] private GameObject _freePriceText;
        [SerializeField] private GameObject _alertIcon;

        [SerializeField] private GameObject _locker;
        [SerializeField] private GameObject _lockerText;
        
        [Header("Booster effect")] [SerializeField]
        private GameObject _boosterEffect;

        /// <summary>
        /// Index into the gacha tables of EconomyManager and GachaManager. The GachaIndex setter
        /// changes only this value and does not reload the gacha document or redraw the cell.
        /// </summary>
        private int _gachaIndex;
        /// <summary>
        /// Fixed when Configure runs. Refresh, and through it the countdown coroutine, branch on it
        /// instead of reading the price again.
        /// </summary>
        private bool _free;
        private DocGacha _docGacha;
        /// <summary>
        /// Kept so that Refresh can stop the previous countdown before it starts a new one. Without
        /// this, two coroutines would write the timer text at the same time.
        /// </summary>
        private Coroutine _cooldownCoroutine;
        /// <summary>
        /// While true, a paid gacha with a nonzero price opens the confirmation popup. When false,
        /// a tap buys at once.
        /// </summary>
        private bool _askForBuyConfirmation = true;
        
        public bool AskForBuyConfirmation
        {
            get => _askForBuyConfirmation;
            set => _askForBuyConfirmation = value;
        }
        
        public ControlInput BuyFreeCocButton => _freeButton;
        public ControlInput BuyOneCocButton => _payButton;
        /// <summary>
        /// When true, the pay button grants a gacha without calling TryToPayGacha, the price shows
        /// the free label and the locker stays hidden.
        /// </summary>
        public bool ShowFreeBuyOneGacha { get; set; } = false;

        public int GachaIndex
        {
            get { return _gachaIndex; }
            set { _gachaIndex = value; }
        }

        /// <summary>
        /// Booster events are static. They are released in OnDestroy, not OnDisable, so a disabled
        /// cell still updates its effect.
        /// </summary>
        private void Awake()
        {
            BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;
            BoosterManager.OnBoosterDeactivated += OnBoosterDeactivateHandler;
        }

        /// <summary>
        /// Removes the ad callbacks that Configure added. Only Configure adds them back, so a cell
        /// that is enabled again needs Configure before its free button works. The null check
        /// covers the case where the ads manager instance is gone.
        /// </summary>
        private void OnDisable()
        {
            if (AdsManager.Instance != null)
            {
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnClose -=
                    OnClosedAdCallback;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnFailed -=
                    EnableFreeButton;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnLoadIncomplete -=
                    EnableFreeButton;
            }
        }

        private void OnDestroy()
        {
            BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
            BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivateHandler;
        }

        /// <summary>
        /// Each handler is removed and then added, so calling Configure again on a reused cell
        /// leaves exactly one subscription per event.
        /// </summary>
        public void Configure(int gachaIndex, ScrollRect containerScroll)
        {
            _gachaIndex = gachaIndex;
            _docGacha = EconomyManager.Instance.GetGacha(gachaIndex);
            _gachaIconImageBase.sprite =
                GachaManager.Instance.ChestPieces[_docGacha.IconIndex].BottomChestPiece;
            _gachaIconImageTop.sprite =
                GachaManager.Instance.ChestPieces[_docGacha.IconIndex].TopChestPiece;

            // For example, a price of 0 makes the cell free. Only the free area is shown and the
            // ad path is wired, and the pay button is never hooked up.
            _free = GachaManager.Instance.GetGachaPrice(gachaIndex) <= 0;

            _freeArea.SetActive(_free);
            _payArea.SetActive(!_free);

            if (_free)
            {
                _freeButton.OnInputClickEvent -= OnFreeButtonClick;
                _freeButton.OnInputClickEvent += OnFreeButtonClick;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnClose -=
                    OnClosedAdCallback;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnClose +=
                    OnClosedAdCallback;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnFailed -=
                    EnableFreeButton;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnFailed +=
                    EnableFreeButton;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnLoadIncomplete -=
                    EnableFreeButton;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.FreeGachaId, AdType.Rewarded).OnLoadIncomplete +=
                    EnableFreeButton;
                _freeButton.ScrollRect = containerScroll;
            }
            else
            {
                _payButton.OnInputClickEvent -= OnBuyX1ButtonClick;
                _payButton.OnInputClickEvent += OnBuyX1ButtonClick;

                _payButton.ScrollRect = containerScroll;

                // The currency enum value is used directly as an index into the CurrencyIcons
                // array.
                _payCurrencyIconImage.sprite = GachaManager.Instance.CurrencyIcons[(int) _docGacha.Currency];
                UpdatePriceInfo();
            }

            EnableBoosterEffectIfNecessary();
            Refresh();
        }

        public void RefreshStaticInfo()
        {
            _gachaTitleText.text = TextsInGameData.Instance.GetShopGachaName(_docGacha.LocName);
        }

        /// <summary>
        /// In free mode, with MaxSaved 3 and 1 available, the label reads "1/3" and a countdown
        /// runs to the next date. With 3 available, the label shows the summon text and both timer
        /// texts are hidden.
        /// </summary>
        public void Refresh()
        {
            RefreshStaticInfo();
            if (_free)
            {
                var numberOfGachasAvailable = GachaManager.Instance.GetNumberOfGachasAvailable(_gachaIndex);
                EnableNotification(numberOfGachasAvailable > 0);

                if (numberOfGachasAvailable == _docGacha.MaxSaved)
                {
                    _freeNextInText.gameObject.SetActive(false);
                    _freeNextInTimerText.gameObject.SetActive(false);
                }
                else
                {
                    _freeNextInText.gameObject.SetActive(true);
                    _freeNextInTimerText.gameObject.SetActive(true);

                    // A running countdown is stopped first so that only one coroutine writes the
                    // timer text.
                    if (_cooldownCoroutine != null)
                    {
                        StopCoroutine(_cooldownCoroutine);
                    }

                    _cooldownCoroutine =
                        StartCoroutine(CooldownCoroutine(
                            GachaManager.Instance.GetGachaNextAvailableDate(_gachaIndex)));
                }

                _savedGachasText.text = numberOfGachasAvailable >= _docGacha.MaxSaved
                    ? TextsInGameData.Instance.SHOP_GACHA_SUMMON_BUTTON_LABEL
                    : $"{numberOfGachasAvailable.ToString()}/{_docGacha.MaxSaved}";
            }
            else
            {
                EnableNotification(CallToActionManager.Instance.IsGachaNotificationActive(_gachaIndex));
                UpdatePriceInfo();
            }

            // The locker covers SOULS gachas until the tutorial flag at index 2 is set, unless the
            // free buy flag is on. Its explanatory text is hidden again on every refresh and shown
            // only by a tap.
            _locker.SetActive(GachaManager.Instance.GetGachaCurrency(_gachaIndex) ==
                              GachaManager.GachaCurrency.SOULS && !UserManager.Instance.TutorialProgress.CompletedFreeTutorials[2] && !ShowFreeBuyOneGacha);
            _lockerText.SetActive(false);
        }

        /// <summary>
        /// Writes the remaining time once per second while the target date is in the future, then
        /// calls Refresh. Refresh recounts the saved gachas and may start a new countdown. A date
        /// 90 seconds ahead gives about 90 updates.
        /// </summary>
        private IEnumerator CooldownCoroutine(DateTime nextAvailableDate)
        {
            while (nextAvailableDate > TimeUtil.Instance.Now())
            {
                var timeSpan = nextAvailableDate - TimeUtil.Instance.Now();
                _freeNextInTimerText.text = TimeUtil.FormatTimeSpan(timeSpan);
                yield return new WaitForSeconds(1f);
            }

            Refresh();
            yield return null;
        }

        public void EnableNotification(bool enabled)
        {
            _alertIcon.SetActive(enabled);
        }

        /// <summary>
        /// Taps are ignored unless the shop screen is fully open. TryToPayGacha spends a saved
        /// gacha first. The button then stays disabled until the ad closes, fails or reports an
        /// incomplete load.
        /// </summary>
        private void OnFreeButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState != AnimatedScreenController.State.Open)
                return;
                
            if (GachaManager.Instance.TryToPayGacha(_gachaIndex))
            {
                _freeButton.Enabled = false;
                AdsManager.Instance.Show(AdsManager.Instance.FreeGachaId, AdType.Rewarded);
                // Starts loading the next rewarded ad right after the current one is shown.
                AdsManager.Instance.Fetch(AdsManager.Instance.FreeGachaId, AdType.Rewarded);
            }
            else
            {
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonDisabled);
            }
        }

        /// <summary>
        /// Only the close callback grants the gacha. The failure callbacks just re-enable the
        /// button.
        /// </summary>
        private void OnClosedAdCallback()
        {
            AnalyticsManager.Instance.SendEventRewardedAds("Shop", "FreeGacha", 1f, true);

            EnableFreeButton();
            OpenGacha();
        }

        private void EnableFreeButton()
        {
            _freeButton.Enabled = true;
        }

        /// <summary>
        /// The screen state is checked again because the shop may have closed while the ad was
        /// playing.
        /// </summary>
        private void OpenGacha()
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState != AnimatedScreenController.State.Open)
                return;

            // The index is queued before the screen loads, and the load callback calls
            // GivePendingGachas to hand out the queue.
            UserManager.Instance.PendingRewards.Add(_gachaIndex);
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(
                new ScreenManager.ShowParameters(65,
                    showMode: ScreenManager.ShowMode.Push), () =>
                {
                    CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>().GivePendingGachas();
                }, false, new CocScreenManager.ScreenAssetType[1]);

            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        /// <summary>
        /// Opens the gacha directly when the price is zero, the free buy flag is set, or
        /// confirmation is turned off. Otherwise it shows the lock message or a confirmation popup.
        /// </summary>
        private void OnBuyX1ButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (BuilderShopMainScreenController.ScreenController.AnimState != AnimatedScreenController.State.Open)
                return;
                
            if (_docGacha.Price == 0 || ShowFreeBuyOneGacha || !AskForBuyConfirmation)
            {
                BuilderShopMainScreenController.ScreenController.LastSelectedGachaIndex = _gachaIndex;
                // Short-circuit evaluation: with the free buy flag set, TryToPayGacha is never
                // called, so nothing is charged.
                if (ShowFreeBuyOneGacha || GachaManager.Instance.TryToPayGacha(_gachaIndex))
                {
                    UserManager.Instance.PendingRewards.Add(_gachaIndex);
                }

                CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(
                    new ScreenManager.ShowParameters(65,
                        showMode: ScreenManager.ShowMode.Push), () =>
                    {
                        CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>().GivePendingGachas();
                    }, false, new CocScreenManager.ScreenAssetType[1]);

                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
            }
            else
            {
                // This is the same lock rule Refresh uses. A locked gacha reveals its lock text
                // and plays the disabled sound instead of opening the popup.
                if (GachaManager.Instance.GetGachaCurrency(_gachaIndex) ==
                    GachaManager.GachaCurrency.SOULS && !UserManager.Instance.TutorialProgress.CompletedFreeTutorials[2] && !ShowFreeBuyOneGacha)
                {
                    _lockerText.SetActive(true);
                    AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonDisabled);
                    return;
                }
                
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGachaPopup, true, true,
                    new PopupBuyGacha.ShowParameters(_gachaIndex, _docGacha, true));
            }
        }

        /// <summary>
        /// HARD1 prices use dotted formatting and always show the available color. Other currencies
        /// use the pretty format and turn red when CanBuyGacha is false.
        /// </summary>
        private void UpdatePriceInfo()
        {
            CocDouble gachaPrice = GachaManager.Instance.GetGachaPrice(_gachaIndex);
            bool free = gachaPrice == 0 || ShowFreeBuyOneGacha;
            _payPriceText.gameObject.SetActive(!free);
            _freePriceText.SetActive(free);
            if (!free)
            {
                _payPriceText.text = _docGacha.Currency != (int) GachaManager.GachaCurrency.HARD1
                    ? gachaPrice.ToPrettyString()
                    : gachaPrice.ToStringFormattedWithDots();

                if (GachaManager.Instance.GetGachaCurrency(_gachaIndex) == GachaManager.GachaCurrency.HARD1)
                {
                    _payPriceText.color = _availableBuyColor;
                }
                else
                {
                    _payPriceText.color = !GachaManager.Instance.CanBuyGacha(_gachaIndex)
                        ? _notAvailableBuyColor
                        : _availableBuyColor;
                }
            }
        }

        /// <summary>
        /// Activating any booster triggers a re-check, but deactivation hides the effect only for
        /// the ExtraHeroCards booster.
        /// </summary>
        private void OnBoosterActivatedHandler(int boosterId)
        {
            EnableBoosterEffectIfNecessary();
        }

        private void OnBoosterDeactivateHandler(int boosterId)
        {
            if (boosterId == (int) DocBooster.EnumType.ExtraHeroCards)
            {
                _boosterEffect.SetActive(false);
            }
        }

        /// <summary>
        /// The effect shows only while ExtraHeroCards is active and this gacha can reward a hero.
        /// </summary>
        private void EnableBoosterEffectIfNecessary()
        {
            bool extraHeroCardBoosterEnabled =
                BoosterManager.Instance.IsBoosterTypeActive(DocBooster.EnumType.ExtraHeroCards) &&
                GachaManager.Instance.DoesGachaContainRewardType(_gachaIndex,
                    GachaManager.GachaRewardType.HERO);
            _boosterEffect.SetActive(extraHeroCardBoosterEnabled);
        }
    }
}
