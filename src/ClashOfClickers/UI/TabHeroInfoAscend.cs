/*
 * Runs the ascend tab of the hero info screen. It reads the hero shown by the builder hero info
 * view, configures the skill controls for that hero's rank, and then shows one of two things: an
 * ascend button with a price, or a panel listing two conditions. Those conditions are that the
 * record stage allows the next rarity and that the hero's level is at its rarity cap. Refresh runs
 * on every enable and caches the screen controller and view that the event handlers use later. A
 * click goes through HeroesManager checks, may open a more-gold popup, and ends in a confirmation
 * popup or a direct ConfirmRarityUp.
 */
using System.Collections.Generic;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class TabHeroInfoAscend : CocTabContent
    {
        [SerializeField] private CollectableAscendRequirementControl _collectableRequirementControlPrefab;
        [SerializeField] private Transform _collectableRequirementContainer;
        [SerializeField] private HeroSkillInfoControl[] _skillControls;
        [SerializeField] private CocButton _ascendButtonRarity;
        [SerializeField] private Text _ascendButtonPriceText;
        [SerializeField] private Color _playerCanAffordAscendPriceColor;
        [SerializeField] private Color _playerCanNotAffordAscendPriceColor;
        [SerializeField] private GameObject _ascendButtonLockInfoWidget;
        [SerializeField] private GameObject _ascendNotAvailableWidget;
        [SerializeField] private Image _ascendButtonPriceIcon;

        [SerializeField]
        private GameObject _ascendRequirementsPanel;

        [SerializeField]
        private Text _ascendButtonRarityStageLockedText;

        [SerializeField]
        private Text _ascendButtonRarityLevelLockedText;

        [SerializeField]
        private GameObject _ascendButtonRarityStageCheck;

        [SerializeField]
        private GameObject _ascendButtonRarityLevelCheck;

        [SerializeField]
        private GameObject _itemsRequiredTitle;
        [SerializeField]
        private GameObject _ascendItemsTooltip;

        /// <summary>
        /// Pool of requirement slots, created in Refresh on first use. It grows to the largest
        /// requisite count seen and never shrinks: unused slots are disabled, not destroyed.
        /// </summary>
        private List<CollectableAscendRequirementControl> _collectableRequirementControls;

        private BuilderHeroInfoScreenController _heroInfoController;

        private BuilderHeroInfoScreenView _heroInfoView;

        public CocButton AscendButtonRarity
        {
            get
            {
                return _ascendButtonRarity;
            }
        }

        /// <summary>
        /// Removing each handler before adding it leaves exactly one subscription from this method.
        /// </summary>
        void Awake()
        {
            Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnEconomyC2ChangedHandler;
            Singleton<EconomyManager>.Instance.OnC2EconomyChange += OnEconomyC2ChangedHandler;
            _ascendButtonRarity.ControlInput.OnInputClickEvent -= OnAscendButtonClick;
            _ascendButtonRarity.ControlInput.OnInputClickEvent += OnAscendButtonClick;
        }

        private void OnDestroy()
        {
            // The handler is removed from the economy manager only while that singleton still
            // exists.
            if (Singleton<EconomyManager>.Instance != null)
            {
                Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnEconomyC2ChangedHandler;
            }

            _ascendButtonRarity.ControlInput.OnInputClickEvent -= OnAscendButtonClick;
        }

        public override void Init()
        {
        }
        
        void OnEnable()
        {
            Refresh();
        }

        /// <summary>
        /// The controller and view are re-read on every refresh, so the handlers always act on the
        /// hero the screen currently shows. The skill loop needs _skillControls to hold at least
        /// SkillsCount entries.
        /// </summary>
        public override void Refresh()
        {
            _heroInfoController = BuilderHeroInfoScreenController.ScreenController;
            _heroInfoView = _heroInfoController.View as BuilderHeroInfoScreenView;

            if (_collectableRequirementControls == null)
            {
                _collectableRequirementControls = new List<CollectableAscendRequirementControl>();
            }

            DocHero docHero = Singleton<EconomyManager>.Instance.GetHeroes((int)_heroInfoView.CurrentHeroData.Type);

            for (var i = 0; i < docHero.SkillsCount; i++)
            {
                _skillControls[i].Configure ((HeroesManager.SkillType)docHero.GetSkillType(i), docHero.GetSkillId(i), _heroInfoView.CurrentHeroData.Rank);
            }
            
            CheckAscendConditions();
        }

        /// <summary>
        /// Both the button and the requirements panel are hidden first, so each branch reshows only
        /// what it needs.
        /// </summary>
        private void CheckAscendConditions()
        {
            _ascendButtonRarity.gameObject.SetActive(false);
            _ascendRequirementsPanel.SetActive(false);

            // Example: at rank 2 the next rank is 3, so if the max rarity for the record stage is
            // 3, then 3 <= 3 and the stage condition holds.
            var isEnoughRarityStage = (_heroInfoView.CurrentHeroData.Rank + 1) <= Singleton<EconomyManager>.Instance.GetMaxRarityAtStage(Singleton<UserManager>.Instance.RecordStage);
            // This is exact equality with the cap for the current rank, so NumLevelsInRarity needs
            // an entry for every rank index used here.
            var isReachLevelLimit = _heroInfoView.CurrentHeroData.Level==GlobalConstants.NumLevelsInRarity[_heroInfoView.CurrentHeroData.Rank];
            
            var canAscend = isEnoughRarityStage && isReachLevelLimit;
            
            // The requisite slots are refreshed whether or not the hero can ascend.
            RefreshAscendRequeriments();      
            if (canAscend)
            {
                var userHasRequiredAscendItems = Singleton<HeroesManager>.Instance.HasUserTheRequiredAscendItems(_heroInfoView.CurrentHeroData);
                foreach (var skillControl in _skillControls)
                {
                    skillControl.SetSkillReadyToAscend(userHasRequiredAscendItems);
                }

                _ascendButtonRarity.gameObject.SetActive(true);

                // Here the button is visible, but its input is enabled only when the required
                // items are also owned.
                _ascendButtonRarity.ControlInput.Enabled = canAscend && userHasRequiredAscendItems;

                var ascendPrice = Singleton<HeroesManager>.Instance.GetAscendPrice(_heroInfoView.CurrentHeroData);
                
                // A price of 0 shows the free label; any other price is formatted with
                // ToPrettyString(2).
                _ascendButtonPriceText.text = ascendPrice == 0 ? Singleton<TextsInGameData>.Instance.SHOP_GACHA_FREE_LABEL : Singleton<HeroesManager>.Instance.GetAscendPrice(_heroInfoView.CurrentHeroData).ToPrettyString(2);
                _ascendButtonPriceText.color = ascendPrice > Singleton<UserManager>.Instance.Resource2 ? _playerCanNotAffordAscendPriceColor : _playerCanAffordAscendPriceColor;
                // The icon uses the button's normal color only when the price is affordable and
                // the items are owned; otherwise it uses the disabled color.
                _ascendButtonPriceIcon.color = ascendPrice <= Singleton<UserManager>.Instance.Resource2 && userHasRequiredAscendItems ? _ascendButtonRarity.colors.normalColor : _ascendButtonRarity.colors.disabledColor;
            }
            else
            {
                foreach (var skillControl in _skillControls)
                {
                    skillControl.SetSkillReadyToAscend(false);
                }
                
                // The requirements panel appears only below MaxHeroRank.
                _ascendRequirementsPanel.SetActive(_heroInfoView.CurrentHeroData.Rank < GlobalConstants.MaxHeroRank);
                
                _ascendButtonRarityStageLockedText.text = string.Format(Singleton<TextsInGameData>.Instance.HEROES_ASCEND_BATTLE, Singleton<EconomyManager>.Instance.GetStageUnlockForRarity(_heroInfoView.CurrentHeroData.Rank + 1) + 1);
                _ascendButtonRarityLevelLockedText.text = string.Format(Singleton<TextsInGameData>.Instance.HEROES_ASCEND_LEVEL, GlobalConstants.NumLevelsInRarity[_heroInfoView.CurrentHeroData.Rank]);

                // Each check mark reflects one condition. With the stage reached but the level not
                // yet at cap, only the stage check is shown.
                _ascendButtonRarityStageCheck.gameObject.SetActive(isEnoughRarityStage);
                _ascendButtonRarityLevelCheck.gameObject.SetActive(isReachLevelLimit);
            }
        }

        /// <summary>
        /// At rank 5 and above, every slot is disabled and the not-available widget is shown.
        /// Otherwise the pool is walked up to max(requisites, pool size). Example: with 3 slots and
        /// 2 requisites, slot 2 is disabled; with 3 slots and 4 requisites, one new slot is
        /// instantiated under the container and configured.
        /// </summary>
        private void RefreshAscendRequeriments()
        {
            if (_heroInfoView.CurrentHeroData.Rank >= 5)
            {
                HideRequirements();
                _ascendNotAvailableWidget.SetActive(true);
                _itemsRequiredTitle.SetActive(false);
                _ascendItemsTooltip.SetActive(false);
            }
            else
            {
                _ascendNotAvailableWidget.SetActive(false);
                _itemsRequiredTitle.SetActive(true);
                _ascendItemsTooltip.SetActive(true);
                
                var requisites = Singleton<HeroesManager>.Instance.GetHeroAscendRequisites(_heroInfoView.CurrentHeroData);
                var currentListLenght = _collectableRequirementControls.Count;
                var maxLength = Mathf.Max(requisites.Length, currentListLenght);

                for (var i = 0; i < maxLength; i++)
                {
                    if (i >= currentListLenght)
                    {
                        var newSlot = Instantiate(_collectableRequirementControlPrefab, _collectableRequirementContainer);
                        _collectableRequirementControls.Add(newSlot);
                    }

                    if (i >= requisites.Length)
                    {
                        _collectableRequirementControls[i].Disable();
                    }
                    else
                    {
                        _collectableRequirementControls[i].Configure(requisites[i]);
                    }
                }
            }
        }

        private void HideRequirements()
        {
            var listLenght = _collectableRequirementControls.Count;

            for (var i = 0; i < listLenght; i++)
            {
                _collectableRequirementControls[i].Disable();
            }
        }

        /// <summary>
        /// Only the price text color is updated here; the icon color and button enablement wait for
        /// the next CheckAscendConditions.
        /// </summary>
        private void OnEconomyC2ChangedHandler(object sender, System.EventArgs e)
        {
            if (_ascendButtonRarity.gameObject.activeSelf)
            {
                var ascendPrice = Singleton<HeroesManager>.Instance.GetAscendPrice(_heroInfoView.CurrentHeroData);
                _ascendButtonPriceText.color = ascendPrice > Singleton<UserManager>.Instance.Resource2 ? _playerCanNotAffordAscendPriceColor : _playerCanAffordAscendPriceColor;
            }
        }

        /// <summary>
        /// Nothing happens unless HeroesManager says the hero can ascend. When the price cannot be
        /// paid, the more-gold popup receives the ascend price, and its success action re-enters
        /// the confirmation step.
        /// </summary>
        private void OnAscendButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (Singleton<HeroesManager>.Instance.CanAscend(_heroInfoView.CurrentHeroData))
            {
                if (Singleton<HeroesManager>.Instance.CanPayAscendFor(_heroInfoView.CurrentHeroData))
                {
                    ShowAscendConfirmationIfNeeded();
                }
                else
                {
                    var popupInstance = PopupsScreenController.GetAndShowPopup(PopupsScreenController.MoreGoldPopup, true, true, Singleton<HeroesManager>.Instance.GetAscendPrice(_heroInfoView.CurrentHeroData)) as PopupMoreGold;
                    popupInstance.SetSuccessAction(ShowAscendConfirmationIfNeeded);

                    Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDismiss);
                }
            }
        }

        /// <summary>
        /// AskForBuyAscendConfirmation chooses between a popup carrying the hero data and an
        /// immediate ConfirmRarityUp. After a direct ascend, the hero's card on the heroes panel
        /// screen is refreshed, but only if that screen is loaded.
        /// </summary>
        private void ShowAscendConfirmationIfNeeded()
        {
            if (_heroInfoController.AskForBuyAscendConfirmation)
            {
                var popupWindowInfo = PopupsScreenController.HeroAscendPopup;
                var heroData = _heroInfoView.CurrentHeroData;
                
                PopupsScreenController.GetAndShowPopup(popupWindowInfo, true, true, heroData);
            }
            else
            {
                _heroInfoController.ConfirmRarityUp();
                if (CocScreenManager.Instance.IsScreenLoaded<BuilderPanelHeroesScreenController>())
                {
                    CocScreenManager.Instance.GetScreen<BuilderPanelHeroesScreenController>().RefreshCardView(_heroInfoView.CurrentHeroData.Id);
                }
            }
        }
    }
}
