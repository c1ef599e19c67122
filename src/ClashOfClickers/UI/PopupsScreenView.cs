/*
 * Holds the Inspector-assigned popup templates and the input-blocker object for the popup screen,
 * and exposes each one through a read-only property. PopupsScreenController reads these references
 * and clones each template the first time it is requested. It never shows the templates
 * themselves. Nothing here changes at runtime, so every property returns whatever was assigned in
 * the scene, or null if a field was left empty.
 */
using UnityEngine;

namespace ClashOfClickers.UI
{
    public class PopupsScreenView : TaldeNor.UI.ScreenView
    {
        #region Popups variables

        /// <summary>
        /// Each field holds a template, not a live popup. Leaving one unassigned makes GetPopup
        /// fail when that popup is requested.
        /// </summary>
        [Header("Popups")]
        [SerializeField]
        private PopupSettings _settingsPopup;

        [SerializeField]
        private PopupMorePotions _morePotionsPopup;

        [SerializeField]
        private PopupMoreApples _moreApplesPopup;

        /// <summary>
        /// One of the four single popup types that wait when another popup is still showing on top.
        /// </summary>
        [SerializeField]
        private PopupSpecialOffer _specialOfferPopup;

        /// <summary>
        /// First in the controller's pending order, so it opens before the other waiting single
        /// popups.
        /// </summary>
        [SerializeField]
        private PopupOfflineEarnings _offlineEarningsPopup;

        [SerializeField]
        private PopupDisband _disbandPopup;

        [SerializeField]
        private PopupPrestigeConfirmation _prestigeConfirmationPopup;

        [SerializeField]
        private PopupPrestigeResult _prestigeResultPopup;

        [SerializeField]
        private PopupAffinityBonus _affinityBonusPopup;

        [SerializeField]
        private PopupHeroUpgrade _heroUpgradePopup;

        [SerializeField]
        private PopupHeroAscend _heroAscendPopup;

        [SerializeField]
        private PopupHealHero _healHeroPopup;

        [SerializeField]
        private PopupReviveHero _reviveHeroPopup;

        [SerializeField]
        private PopupConfirmFastForward _confirmFastForwardPopup;

        [SerializeField]
        private PopupResultFastForward _resultFastForwardPopup;

        /// <summary>
        /// Last in the controller's pending order among the single popups.
        /// </summary>
        [SerializeField]
        private PopupEnjoying _enjoyingPopup;

        [SerializeField]
        private PopupMail _mailPopup;

        [SerializeField]
        private PopupRate _ratePopup;

        /// <summary>
        /// Opened by the back button when no popup is stacked.
        /// </summary>
        [SerializeField]
        private PopupCloseGame _closeGamePopup;

        /// <summary>
        /// Opened when a new crow offering arrives and no tutorial is running, with the offering as
        /// its data.
        /// </summary>
        [SerializeField]
        private PopupCrowRewards _crowRewardsPopup;

        [SerializeField]
        private PopupCrowAdResult _crowAdResultPopup;

        /// <summary>
        /// Second in the controller's pending order among the single popups.
        /// </summary>
        [SerializeField]
        private PopupNewRarityUnlocked _newRarityUnlockedPopup;

        [SerializeField]
        private PopupStageInfo _stageInfoPopup;

        [SerializeField]
        private PopupBuyGacha _buyGachaPopup;

        [SerializeField]
        private PopupMoreGold _moreGoldPopup;

        [SerializeField]
        private PopupBuyGems _buyGemsPopup;

        /// <summary>
        /// Declared as the base CocPopup type. The controller still keys its clone by the
        /// template's actual runtime class.
        /// </summary>
        [SerializeField]
        private CocPopup _enemyHeroInfoPopup;

        [SerializeField]
        private PopupQATest _qaTestPopup;

        [SerializeField]
        private PopupLanguages _languagesPopup;

        [SerializeField]
        private PopupPrefightInfo _prefightInfoPopup;

        [SerializeField]
        private PopupPurchaseWait _purchaseWaitPopup;

        [SerializeField]
        private PopupConfirmSkipMission _confirmSkipMissionPopup;
        #endregion Popups variables


        #region Input Blocker variables

        /// <summary>
        /// Activated and moved to the end of the screen's children by BlockInput, and deactivated
        /// by UnblockInput. It must be a direct child of this view for SetAsLastSibling to raise it
        /// above the popup clones.
        /// </summary>
        [Header("Input blocker")]
        [SerializeField]
        private GameObject _inputBlocker;

        #endregion


        #region Popups' properties

        /// <summary>
        /// These getters return the serialized templates unchanged. The controller's static
        /// properties of the same names forward to them.
        /// </summary>
        public PopupSettings SettingsPopup
        {
            get { return _settingsPopup; }
        }

        public PopupMorePotions MorePotionsPopup
        {
            get { return _morePotionsPopup; }
        }
        public PopupMoreApples MoreApplesPopup
        {
            get { return _moreApplesPopup; }
        }
        public PopupSpecialOffer SpecialOfferPopup
        {
            get { return _specialOfferPopup; }
        }
        public PopupOfflineEarnings OfflineEarningsPopup
        {
            get { return _offlineEarningsPopup; }
        }
        public PopupDisband DisbandPopup
        {
            get { return _disbandPopup; }
        }
        public PopupPrestigeConfirmation PrestigeConfirmationPopup
        {
            get { return _prestigeConfirmationPopup; }
        }
        public PopupPrestigeResult PrestigeResultPopup
        {
            get { return _prestigeResultPopup; }
        }
        public PopupAffinityBonus AffinityBonusPopup
        {
            get { return _affinityBonusPopup; }
        }
        public PopupHeroUpgrade HeroUpgradePopup
        {
            get { return _heroUpgradePopup; }
        }
        public PopupHeroAscend HeroAscendPopup
        {
            get { return _heroAscendPopup; }
        }
        public PopupHealHero HealHeroPopup
        {
            get { return _healHeroPopup; }
        }
        public PopupReviveHero ReviveHeroPopup
        {
            get { return _reviveHeroPopup; }
        }
        public PopupConfirmFastForward ConfirmFastForwardPopup
        {
            get { return _confirmFastForwardPopup; }
        }
        public PopupResultFastForward ResultFastForwardPopup
        {
            get { return _resultFastForwardPopup; }
        }
        public PopupEnjoying EnjoyingPopup
        {
            get { return _enjoyingPopup; }
        }
        public PopupMail MailPopup
        {
            get { return _mailPopup; }
        }
        public PopupRate RatePopup
        {
            get { return _ratePopup; }
        }
        public PopupCloseGame CloseGamePopup
        {
            get { return _closeGamePopup; }
        }
        public PopupCrowRewards CrowRewardsPopup
        {
            get { return _crowRewardsPopup; }
        }
        public PopupCrowAdResult CrowAdResultPopup
        {
            get { return _crowAdResultPopup; }
        }
        public PopupNewRarityUnlocked NewRarityUnlockedPopup
        {
            get { return _newRarityUnlockedPopup; }
        }
        public PopupStageInfo StageInfoPopup
        {
            get { return _stageInfoPopup; }
        }
        public PopupBuyGacha BuyGachaPopup
        {
            get { return _buyGachaPopup; }
        }
        public PopupMoreGold MoreGoldPopup
        {
            get { return _moreGoldPopup; }
        }
        public PopupBuyGems BuyGemsPopup
        {
            get { return _buyGemsPopup; }
        }
        public CocPopup EnemyHeroInfoPopup
        {
            get { return _enemyHeroInfoPopup; }
        }
        public PopupQATest QATestPopup
        {
            get { return _qaTestPopup; }
        }
        public PopupLanguages LanguagesPopup
        {
            get { return _languagesPopup; }
        }
        public PopupPrefightInfo PrefightInfoPopup
        {
            get { return _prefightInfoPopup; }
        }
        public PopupPurchaseWait PurchaseWaitPopup
        {
            get { return _purchaseWaitPopup; }
        }
        public PopupConfirmSkipMission ConfirmSkipMissionPopup
        {
            get { return _confirmSkipMissionPopup; }
        }
        #endregion Popups' properties


        /// <summary>
        /// The controller toggles this object directly to block and unblock input.
        /// </summary>
        public GameObject InputBlocker
        {
            get
            {
                return _inputBlocker;
            }
        }

    }
}
