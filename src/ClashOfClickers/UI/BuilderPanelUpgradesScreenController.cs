/*
 * Drives the builder upgrades screen. It responds to screen-manager lifecycle calls, connects
 * button clicks and economy events to its view, and passes purchases to the economy manager.
 * OnScreenLoaded must run first, because it caches and initialises the view that every other
 * method uses. Activation starts row creation in the view and hands it the buy, info and finished
 * callbacks; the finished callback marks the rows ready and raises OnUpgradeRowsInitialized.
 * Economy changes, discoveries and multiplier clicks all make the view refresh its rows, and
 * evolves play particles on a perk icon.
 */
using System;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using Reports;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
    public class BuilderPanelUpgradesScreenController : AnimatedScreenController
    {
        /// <summary>
        /// Purchase multipliers that the multiplier button cycles through. _upgradeMultiplierIndex
        /// points into this array and starts at the first entry, 1.
        /// </summary>
        private int[] _upgradeMultipliers = {1 , 10 , 50};

        private BuilderPanelUpgradesScreenView _builderPanelUpgradesScreenView;
        private int _upgradeMultiplierIndex = 0;

        /// <summary>
        /// Raised when the view finishes creating rows on an activation. It starts as an empty
        /// delegate, so it can be invoked without a null check.
        /// </summary>
        public Action OnUpgradeRowsInitialized = () => { };

        #region Properties

        public override string SceneName
        {
            get
            {
                return "SCR_BuilderPanelUpgrades";
            }
        }

        /// <summary>
        /// Como se comportara la persistencia del screen
        /// </summary>
        public override ScreenManager.PersistenceHint Persistence
        {
            get
            {
                return ScreenManager.PersistenceHint.UnloadAlways;
            }
        }


        public static BuilderPanelUpgradesScreenController ScreenController
        {
            get
            {
                return Singleton<ScreenManager>.Instance.GetScreen<BuilderPanelUpgradesScreenController>();
            }
        }
        
        /// <summary>
        /// Set to true when row creation finishes; nothing in this class sets it back to false.
        /// </summary>
        public bool UpgradeRowsInitialized { get; private set; }

        #endregion

        #region Methods

        #region ScreenManager Callbacks
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            // Caches the base view cast to the concrete type. Every later method uses this field,
            // so it must be set before activation or control callbacks run.
            _builderPanelUpgradesScreenView = (BuilderPanelUpgradesScreenView)_screenView;
            _builderPanelUpgradesScreenView.Init();
        }
        public override void OnScreenClose()
        {
            
        }

        public override void OnScreenDestroy()
        {
            
        }

        public override void OnScreenActivate()
        {
            Singleton<AnalyticsManager>.Instance.SendScreen("MenuUpgrades");
            BreadCrumbsReport.Log("MenuUpgrades");

            // Row creation runs as a coroutine in the view, so rows appear over several frames and
            // ScreenViewFinishedInstantiatingRows is called only when the loop ends.
            _builderPanelUpgradesScreenView.InstantiateUpgradeRowPrefabs(OnBuyButtonClick, OnInfoButtonClick, ScreenViewFinishedInstantiatingRows);

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
        }

        public override void OnScreenDeactivate()
        {
            
        }
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Each handler is removed before it is added, so repeated enable calls leave one
            // subscription per event instead of stacking duplicates.
            if (isEnable)
            {
                _builderPanelUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderPanelUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent += OnCloseButtonClick;

                _builderPanelUpgradesScreenView.BackgroundControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderPanelUpgradesScreenView.BackgroundControlInput.OnInputClickEvent += OnCloseButtonClick;

                Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;
                Singleton<EconomyManager>.Instance.OnC1EconomyChange += OnEconomyC1ChangeHandler;

                Singleton<EconomyManager>.Instance.OnUpgradeDiscovery -= OnUpgradeDiscoveryHandler;
                Singleton<EconomyManager>.Instance.OnUpgradeDiscovery += OnUpgradeDiscoveryHandler;

                _builderPanelUpgradesScreenView.UpgradeMultiplierControlInput.OnInputClickEvent -= OnUpgradeMultiplierButtonClick;
                _builderPanelUpgradesScreenView.UpgradeMultiplierControlInput.OnInputClickEvent += OnUpgradeMultiplierButtonClick;

                Singleton<EconomyManager>.Instance.OnUpgradeEvolve -= OnUpgradeEvolveHandler;
                Singleton<EconomyManager>.Instance.OnUpgradeEvolve += OnUpgradeEvolveHandler;

            }
            else
            {
                // Disabling drops every subscription added above and closes the info panel with
                // false for both animate and deactiveOnClose.
                _builderPanelUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderPanelUpgradesScreenView.BackgroundControlInput.OnInputClickEvent -= OnCloseButtonClick;
                Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;
                Singleton<EconomyManager>.Instance.OnUpgradeDiscovery -= OnUpgradeDiscoveryHandler;
                _builderPanelUpgradesScreenView.UpgradeMultiplierControlInput.OnInputClickEvent -= OnUpgradeMultiplierButtonClick;
                Singleton<EconomyManager>.Instance.OnUpgradeEvolve -= OnUpgradeEvolveHandler;
                _builderPanelUpgradesScreenView.CloseUpgradePanel(false, false);
            }
        }

        public override void OnBackButtonClicked()
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>().CloseOpenMenu();
        }

        #endregion

        #region Logic

        public int GetCurrentMultiplier()
        {
            return _upgradeMultipliers[_upgradeMultiplierIndex];
        }

        #endregion

        #region AnimatedScreenController Implementation

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            // The finished callback and then DisableBuilderHiddenElements both run only after the
            // panel's show animation completes.
            _builderPanelUpgradesScreenView.UpgradesPanel.Show(true, true, () =>
            {
                onFinishedCallback();

                DisableBuilderHiddenElements();
            });
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            // The hide animation is started without waiting for it: the info panel closes
            // animated, and EnableBuilderHiddenElements runs right away, before the hide finishes.
            _builderPanelUpgradesScreenView.UpgradesPanel.Show(false, true, onFinishedCallback);
            _builderPanelUpgradesScreenView.CloseUpgradePanel(true, false);

            EnableBuilderHiddenElements();
        }

        #endregion


        #region Callbacks

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            // Unlike the back button, the close and background clicks also set the UI mode back to
            // NORMAL before closing the menu.
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
            CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>().CloseOpenMenu();
        }

        private void OnUpgradeMultiplierButtonClick(IControlInput controlInput, PointerEventData eventdata)
        {
            // The index steps 0, 1, 2 and wraps to 0, giving multipliers 1, 10, 50, 1 and so on;
            // for example, index 1 shows "x10" on the button. Rows are then refreshed with
            // updateCache true.
            _upgradeMultiplierIndex++;
            if (_upgradeMultiplierIndex >= _upgradeMultipliers.Length)
            {
                _upgradeMultiplierIndex = 0;
            }
            _builderPanelUpgradesScreenView.UpgradeMultiplierButtonText.text = "x" + GetCurrentMultiplier();

            _builderPanelUpgradesScreenView.UpdateUpgradesRows(true);

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
        }

        private void OnBuyButtonClick(int upgradeIndex, EconomyManager.UpgradeLevelUpPurchaseData purchaseData)
        {
            // Clicks made during a screen transition or load are ignored.
            if (ScreenManager.Instance.IsInTransitionOrLoadingState())
                return;

            // On success this checks the GearUp achievement and plays the row's buy effect; on
            // failure only the disabled sound plays.
            if (Singleton<EconomyManager>.Instance.TryToBuyNextUpgradeLevelsOrEvolve(upgradeIndex, purchaseData))
            {
                Singleton<LeaderboardAchievementsManager>.Instance.CheckAchievement(LeaderboardAchievementsManager.Achieve.GearUp);

                _builderPanelUpgradesScreenView.RunUpgradeBuySuccessFX(upgradeIndex);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
            }
        }

        private void OnInfoButtonClick(int upgradeIndex)
        {
            if (ScreenManager.Instance.IsInTransitionOrLoadingState())
                return;
            _builderPanelUpgradesScreenView.OpenAndConfigureUpgradePanel(upgradeIndex);

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
        }
        private void OnEconomyC1ChangeHandler(object sender, EventArgs e)
        {
            // Passes false for updateCache, whereas the discovery and multiplier paths pass true.
            _builderPanelUpgradesScreenView.UpdateUpgradesRows(false);
        }

        private void OnUpgradeDiscoveryHandler()
        {
            _builderPanelUpgradesScreenView.UpdateUpgradesRows(true);
        }

        private void ScreenViewFinishedInstantiatingRows()
        {
            // The flag is set before the event fires, so listeners reading UpgradeRowsInitialized
            // already see true.
            UpgradeRowsInitialized = true;
            OnUpgradeRowsInitialized();
        }

        private void OnUpgradeEvolveHandler(int upgradeIndex)
        {
            PlayParticlesAtPerkIcon(upgradeIndex);

        }
        private void PlayParticlesAtPerkIcon(int upgradeIndex)
        {
            // PerksLevel is treated as a count starting at 1, so the icon sits at index PerksLevel
            // - 1; for example, a level of 3 uses the third perk icon, index 2. Row positions
            // match upgrade indices because the view adds rows in order.
            int evolveLevelIndex = Singleton<UserManager>.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex].PerksLevel;
            var icon = _builderPanelUpgradesScreenView.UpgradeRowsList[upgradeIndex].UpgradePerksIconImageList[evolveLevelIndex - 1];
            FXScreenController.ScreenController.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, icon.rectTransform
                , _builderPanelUpgradesScreenView.ParticlesScale);
        }
        #endregion

        #endregion
    }
}
