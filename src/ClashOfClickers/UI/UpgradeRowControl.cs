/*
 * Drives one row of the upgrades list: it shows the upgrade's name, level, current generation and
 * perk progress, plus a buy button whose cost and gain depend on the multiplier chosen on the
 * builder upgrades screen. ConfigUpgradeRow binds the row to an upgrade index and callbacks and
 * must run before the other methods, since they read the stored index and user data.
 * UpdateDynamicInfo refreshes the texts and perks and caches the purchase data for the current
 * multiplier. UpdateBuyButton turns that cache into the button's cost, gain and enabled state.
 * Button clicks hand the index back to the owner's callbacks, along with the cached purchase data
 * for buys.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using static ClashOfClickers.Documents.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class UpgradeRowControl : MonoBehaviour
    {
        #region Attributes

        [SerializeField] private Graphic _upgradeRowArea;

        [SerializeField] private Image _upgradeIconImage;
        [SerializeField] private Text _upgradeLevelText;
        [SerializeField] private Text _upgradeNameText;
        [SerializeField] private Text _upgradeRatioText;
        [SerializeField] private Image[] _upgradePerksIconImageList;
        [SerializeField] private Text[] _upgradePerksIconTextList;
        [SerializeField] private ControlInput _upgradeInfoButtonControlInput;

        [Header("Boton de compra")]
        [SerializeField] private ControlInput _upgradeBuyControlInput;
        [SerializeField] private Button _upgradeBuyButton;
        [SerializeField] private Image _upgradeBuyButtonImage;
        [SerializeField] private Sprite _upgradeBuyButtonLevelUpSprite;
        [SerializeField] private Sprite _upgradeBuyButtonEvolveSprite;
        [SerializeField] private GameObject _upgradeBuyButtonDisabledMask;
        [SerializeField] private Text _upgradeBuyCostC1;
        [SerializeField] private Image _iconC1;
        [SerializeField] private Text _upgradeBuyRatio;
        [SerializeField] private Color _upgradeCostNormalColor;
        [SerializeField] private Color _upgradeCostNotEnoughResourceColor;
        [SerializeField] private Text _upgradeEvolveText;

        [Header("Notificacion de aparacion")]
        [SerializeField] private Image _upgradeNotificationImage;

        [Header("Perks")]
        [SerializeField] private Color _perkLockedColor;

        private int _upgradeIndex;
        /// <summary>
        /// Entry of the user's upgrade list for this index, read on each refresh for level, perk
        /// level and discovery.
        /// </summary>
        private DataSingleUpgradeResources _upgradeData;
        private bool _infoButtonEnabled = true;

        /// <summary>
        /// Owner callbacks set in ConfigUpgradeRow; they are invoked without a null check, so
        /// ConfigUpgradeRow must have received both.
        /// </summary>
        private Action<int, EconomyManager.UpgradeLevelUpPurchaseData> OnLevelUpButtonClickAction;
        private Action<int> OnInfoButtonClickAction;

        /// <summary>
        /// Levels and cost a buy would cover at the current multiplier; the buy callback receives
        /// this value, so a click pays for what the button last showed.
        /// </summary>
        private EconomyManager.UpgradeLevelUpPurchaseData _cachedUpgradeLevelUpData;

        #endregion

        #region Methods

        public int UpgradeIndex { get { return _upgradeIndex; } }

        public Graphic UpgradeRowArea { get { return _upgradeRowArea; } }

        public ControlInput UpgradeBuyControlInput { get { return _upgradeBuyControlInput; } }

        public Image[] UpgradePerksIconImageList { get { return _upgradePerksIconImageList; } }

        public void ConfigUpgradeRow(int index, Sprite icon, Sprite[] perksIcons, Action<int, EconomyManager.UpgradeLevelUpPurchaseData> onBuyButtonClickAction, Action<int> onInfoButtonClickAction, ScrollRect scrollRect)
        {
            _upgradeEvolveText.text = Singleton<TextsInGameData>.Instance.UPGRADE_ORBS_EVOLVE;
            _upgradeIndex = index;

            _upgradeData = Singleton<UserManager>.Instance.UpgradeResources.DataUpgradeResourcesList[_upgradeIndex];

            _upgradeIconImage.sprite = icon;

            OnLevelUpButtonClickAction = onBuyButtonClickAction;
            OnInfoButtonClickAction = onInfoButtonClickAction;

            _upgradeNameText.text = Singleton<TextsInGameData>.Instance.GetUpgradeOrbsUpgradeName(_upgradeIndex);

            for (int i = 0; i < _upgradePerksIconImageList.Length; i++)
            {
                _upgradePerksIconImageList[i].overrideSprite = perksIcons[i];
            }

            // The removal before each addition keeps one subscription when the row is configured
            // again.
            _upgradeBuyControlInput.ScrollRect = scrollRect;
            _upgradeBuyControlInput.OnInputClickEvent -= OnLevelUpButtonClick;
            _upgradeBuyControlInput.OnInputClickEvent += OnLevelUpButtonClick;

            _upgradeInfoButtonControlInput.ScrollRect = scrollRect;
            _upgradeInfoButtonControlInput.OnInputClickEvent -= OnInfoButtonClick;
            _upgradeInfoButtonControlInput.OnInputClickEvent += OnInfoButtonClick;


            // UpdateShowStatus hides undiscovered upgrades, then UpdateDynamicInfo(true) fills the
            // texts and the purchase cache.
            UpdateShowStatus();
            UpdateDynamicInfo(true);
        }

        /// <summary>
        /// Returns true and activates the row only for discovered upgrades.
        /// </summary>
        public bool UpdateShowStatus()
        {
            if (_upgradeData.Discovered)
            {
                gameObject.SetActive(true);
                return true;
            }
            else
            {
                gameObject.SetActive(false);
                return false;
            }
        }

        public void UpdateDynamicInfo(bool updateCache)
        {
            _upgradeNameText.text = Singleton<TextsInGameData>.Instance.GetUpgradeOrbsUpgradeName(_upgradeIndex);
            _upgradeLevelText.text = Singleton<TextsInGameData>.Instance.UPGRADE_ORBS_LEVEL + " " + _upgradeData.Level.ToString();
            _upgradeRatioText.text = Singleton<EconomyManager>.Instance.GetUpgradeGenerationCurrentLevel(_upgradeIndex, true).ToPrettyString(2) + "/s";

            // At level 0 no perks are shown, and the notification marks an upgrade the user can
            // already afford to buy.
            if (_upgradeData.Level == 0)
            {
                ActivateNotification(Singleton<EconomyManager>.Instance.CanBuyUpgradeLevelUp(Singleton<EconomyManager>.Instance.GetUpgradeLevelUpCost(_upgradeData.Index, true)));

                for (int i = 0; i < _upgradePerksIconImageList.Length; i++)
                {
                    _upgradePerksIconImageList[i].gameObject.SetActive(false);
                    _upgradePerksIconTextList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                ActivateNotification(false);

                // Perks up to the current perk level are shown: those below it in white, and the
                // next one in the locked color with the upgrade level it needs. With PerksLevel 1,
                // perk 0 is white, perk 1 is locked with its level, and later perks are hidden.
                for (int i = 0; i < _upgradePerksIconImageList.Length; i++)
                {
                    if (i <= _upgradeData.PerksLevel)
                    {

                        _upgradePerksIconImageList[i].gameObject.SetActive(true);

                        if (i == _upgradeData.PerksLevel)
                        {
                            _upgradePerksIconImageList[i].color = _perkLockedColor;

                            _upgradePerksIconTextList[i].gameObject.SetActive(true);
                            _upgradePerksIconTextList[i].text = Singleton<TextsInGameData>.Instance.UPGRADE_ORBS_LEVEL + "\n" + Singleton<EconomyManager>.Instance.GetRequiredUpgradeLevelForNextEvolve(_upgradeIndex).ToString();
                        }
                        else
                        {
                            _upgradePerksIconImageList[i].color = Color.white;

                            _upgradePerksIconTextList[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        _upgradePerksIconImageList[i].gameObject.SetActive(false);
                        _upgradePerksIconTextList[i].gameObject.SetActive(false);
                    }
                }
            }

            if (_upgradeData.Level > 0)
            {
                ActivateNotification(false);
            }

            // Caches how many levels the current multiplier lets the user buy and their cost,
            // which UpdateBuyButton and the buy click read.
            _cachedUpgradeLevelUpData = Singleton<EconomyManager>.Instance.CalculateMaxUpgradableLevels(_upgradeIndex, BuilderPanelUpgradesScreenController.ScreenController.GetCurrentMultiplier());
            UpdateBuyButton(updateCache);
        }

        /// <summary>
        /// With updateCache false the cached purchase data is reused as is, and only the
        /// affordability and texts are redrawn.
        /// </summary>
        public void UpdateBuyButton(bool updateCache)
        {
            bool isNextBuyEvolve = Singleton<EconomyManager>.Instance.IsNextUpgradeBuyEvolve(_upgradeIndex);

            _upgradeBuyRatio.gameObject.SetActive(!isNextBuyEvolve);
            _upgradeEvolveText.gameObject.SetActive(isNextBuyEvolve);

            if (updateCache)
            {
                _cachedUpgradeLevelUpData = Singleton<EconomyManager>.Instance.CalculateMaxUpgradableLevels(_upgradeIndex, BuilderPanelUpgradesScreenController.ScreenController.GetCurrentMultiplier());
            }

            // An evolve costs its own evolve price and shows the evolve label instead of a gain.
            if (isNextBuyEvolve)
            {
                _upgradeBuyCostC1.text = Singleton<EconomyManager>.Instance.GetUpgradeEvolveCost(_upgradeIndex, true).ToPrettyString(2);
            }
            else
            {
                _upgradeBuyCostC1.text = _cachedUpgradeLevelUpData.Cost.ToPrettyString(2);

                // The gain is the generation at the level reached after the buy minus the current
                // one: from level 10 with 5 buyable levels, it compares level 15 with level 10.
                CocDouble deltaIncome = Singleton<EconomyManager>.Instance.GetUpgradeGenerationAtLevel(_upgradeData.Index, _upgradeData.Level + _cachedUpgradeLevelUpData.AmountOfLevelsUpgradable, true) - Singleton<EconomyManager>.Instance.GetUpgradeGenerationCurrentLevel(_upgradeData.Index, true);
                _upgradeBuyRatio.text = "+" + deltaIncome.ToPrettyString(2) + "/s";
            }

            // isMaxLevel is true when the user holds enough C1 for the evolve or for the cached
            // level-up cost, and it drives the button, mask and cost color below.
            bool isMaxLevel = isNextBuyEvolve ? Singleton<EconomyManager>.Instance.HasUserEnoughC1(Singleton<EconomyManager>.Instance.GetUpgradeEvolveCost(_upgradeIndex, true)) : Singleton<EconomyManager>.Instance.HasUserEnoughC1(_cachedUpgradeLevelUpData.Cost);

            // The elastic scale pulse runs only when the button turns from not affordable to
            // affordable, not on every refresh while it stays affordable.
            if (isMaxLevel != _upgradeBuyButton.interactable)
            {
                if (isMaxLevel)
                {
                    Singleton<TweenManager>.Instance.TryStopScaleCurve(_upgradeBuyButtonImage);
                    Singleton<TweenManager>.Instance.NewScaleCurve(_upgradeBuyButtonImage, new Vector3(1.2f, 1.2f, 1.2f), Vector3.one, 0.5f, TweenManager.Easing.EaseOutElastic, 0f, TweenManager.LoopMode.None, 100000f, false, false, null);
                }
            }

            _upgradeBuyButton.interactable = isMaxLevel;
            _upgradeBuyButtonImage.sprite = isNextBuyEvolve ? _upgradeBuyButtonEvolveSprite : _upgradeBuyButtonLevelUpSprite;
            _upgradeBuyButtonDisabledMask.SetActive(!isMaxLevel);

            _upgradeBuyCostC1.color = isMaxLevel ? _upgradeCostNormalColor : _upgradeCostNotEnoughResourceColor;
        }

        /// <summary>
        /// Toggles the notification image component, not its object.
        /// </summary>
        public void ActivateNotification(bool activate)
        {
            _upgradeNotificationImage.enabled = activate;
        }

        public void EnableInfoButton(bool enable)
        {
            _infoButtonEnabled = enable;
        }

        /// <summary>
        /// Stops any running bounce and resets the scale before starting a new one from 1.3 back to
        /// 1.
        /// </summary>
        public void RunBuySuccessFX()
        {
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_upgradeIconImage);
            _upgradeIconImage.rectTransform.localScale = Vector3.one;
            Singleton<TweenManager>.Instance.NewScaleCurve(_upgradeIconImage, Vector3.one * 1.3f, Vector3.one, 0.3f, TweenManager.Easing.EaseOutBounce, 0f, TweenManager.LoopMode.None, 100000f, false, false, null);
        }
        #endregion

        #region Events

        private void OnLevelUpButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            OnLevelUpButtonClickAction.Invoke(_upgradeIndex, _cachedUpgradeLevelUpData);
        }

        private void OnInfoButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Clicks are ignored while EnableInfoButton(false) is in effect.
            if (_infoButtonEnabled)
            {
                OnInfoButtonClickAction.Invoke(_upgradeIndex);
            }
        }


        #endregion
    }
}
