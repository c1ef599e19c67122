/*
 * Drives the ship upgrade screen: on activation it fills the view's current and next columns, the
 * level labels and the upgrade button with data from EconomyManager, UserManager and
 * GameBuilderManager. While controls are enabled it listens to the close and upgrade buttons and
 * to the economy's C1 change and ship level-up events, and it refreshes the button or the level
 * labels as these fire. An upgrade click checks the economy, starts the view's count-up animation
 * with values read before the level-up call, and then asks EconomyManager to level the ship.
 * Closing hands control back to the builder HUD menu.
 */
using System;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using Reports;
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.UI
{
    public class BuilderShipUpgradesScreenController : AnimatedScreenController
    {
        public BuilderShipUpgradesScreenView _builderShipUpgradesScreenView;

        public override string SceneName => "SCR_BuilderShipUpgrades";

        public override ScreenManager.PersistenceHint Persistence => ScreenManager.PersistenceHint.UnloadAlways;
        public static BuilderShipUpgradesScreenController ScreenController => ScreenManager.Instance.GetScreen<BuilderShipUpgradesScreenController>();


        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            // The view is cast once here and every other method uses this field, so the field is
            // null until the screen has loaded.
            _builderShipUpgradesScreenView = _screenView as BuilderShipUpgradesScreenView;
        }
        public override void OnScreenClose()
        { }

        public override void OnScreenDestroy()
        { }

        public override void OnScreenActivate()
        {
            AnalyticsManager.Instance.SendScreen("MenuShip", true);
            BreadCrumbsReport.Log("MenuShip");
            // Init runs first so the animated stat labels are ready before the update calls below
            // write to the view.
            _builderShipUpgradesScreenView.Init();
            UpdateButtonUpgradeState();
            UpdateStrengthCap();
            // This call passes no animate flag, so opening the screen shows the level without
            // animation; only a successful level-up animates it.
            UpdateShipLevel();

            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1, 0, 1);
        }

        public override void OnScreenDeactivate()
        {
            // Stops the count-up coroutine and its loop sound so neither carries on after the
            // screen goes away.
            _builderShipUpgradesScreenView.CancelAnimation();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Each handler is removed before it is added, so enabling controls twice still leaves
            // one subscription per event and one call per click.
            if (isEnable)
            {
                _builderShipUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderShipUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent += OnCloseButtonClick;

                _builderShipUpgradesScreenView.ButtonUpgrade.OnInputClickEvent -= OnButtonUpgradeClick;
                _builderShipUpgradesScreenView.ButtonUpgrade.OnInputClickEvent += OnButtonUpgradeClick;

                Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;
                Singleton<EconomyManager>.Instance.OnC1EconomyChange += OnEconomyC1ChangeHandler;

                Singleton<EconomyManager>.Instance.OnShipTryLevelUp -= OnShipTryUpgradeHandler;
                Singleton<EconomyManager>.Instance.OnShipTryLevelUp += OnShipTryUpgradeHandler;
            }
            else
            {
                // Disabling removes all four handlers, so no button or economy event reaches this
                // screen while its controls are off.
                _builderShipUpgradesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderShipUpgradesScreenView.ButtonUpgrade.OnInputClickEvent -= OnButtonUpgradeClick;

                Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;
                Singleton<EconomyManager>.Instance.OnShipTryLevelUp -= OnShipTryUpgradeHandler;
            }
        }

        public override void OnBackButtonClicked()
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            // The sound plays first, then the builder HUD closes its open menu, and that is how
            // this screen is dismissed.
            CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>().CloseOpenMenu();
        }

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            // The animation callback runs first, and the builder's hidden elements are disabled
            // only once the panel has finished showing.
            _builderShipUpgradesScreenView.ShipPanel.Show(true, true, () =>
            {
                onFinishedCallback();
                DisableBuilderHiddenElements();
            });
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            _builderShipUpgradesScreenView.ShipPanel.Show(false, true, onFinishedCallback);
            // Hidden builder elements are enabled right after the hide starts, not in the finished
            // callback, so they come back while the panel is still animating out.
            EnableBuilderHiddenElements();
        }

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // The UI mode is reset to NORMAL before the shared back path plays the close sound and
            // closes the menu.
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
            OnBackButtonClicked();
        }

        private void OnButtonUpgradeClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Clicks that arrive during a screen transition or a load are ignored.
            if (ScreenManager.Instance.IsInTransitionOrLoadingState())
            { return; }

            // Both the economy check and the stage check against the user's RecordStage must pass;
            // if either fails, only the disabled-button sound plays.
            if (Singleton<EconomyManager>.Instance.CanShipLevelUp() && Singleton<EconomyManager>.Instance.CanUpgradeShipAtStage(Singleton<UserManager>.Instance.RecordStage))
            {
                // If any of the three unit counts is above zero the disband popup is shown, and
                // the upgrade still goes ahead in the same call.
                if (UserManager.Instance.UnitAAmount > 0 || UserManager.Instance.UnitBAmount > 0 || UserManager.Instance.UnitCAmount > 0)
                {
                    PopupsScreenController.GetAndShowPopup(PopupsScreenController.DisbandPopup);
                }

                // The animation reads the unit level and the ship level before TryShipLevelUp is
                // called, so its from and to values belong to the level being left.
                StartStatsAnimation();
                EconomyManager.Instance.TryShipLevelUp();               
            }
            else
            {
              AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
            }
        }

        private void OnShipTryUpgradeHandler(bool shipTryUpgrade)
        {
            // Only a true result refreshes the button and animates the level labels; a false
            // result leaves the screen as it is.
            if (shipTryUpgrade)
            {
                UpdateButtonUpgradeState();
                UpdateShipLevel(true);
            }
        }

        private void OnEconomyC1ChangeHandler(object sender, EventArgs e)
        {
            // Whether the player can pay depends on currency, so every C1 change re-evaluates the
            // button.
            UpdateButtonUpgradeState();
        }

        private void UpdateStrengthCap()
        { 
            // The current column pairs warrior stats at the user's unit level with the ship's cost
            // at its current level, and the next column pairs the next stats with the cost one
            // level higher; at ship level 4 it shows the costs at levels 4 and 5.
            var currentStats = EconomyManager.Instance.GetWarriorStats(UserManager.Instance.UnitLevel);
            CocDouble currentCost = EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel, true);
            _builderShipUpgradesScreenView.UpdateCurrentLevel(currentStats.BigDamage, currentStats.BigHp, currentCost);

            currentStats = EconomyManager.Instance.GetWarriorStatsNext(UserManager.Instance.UnitLevel);
            CocDouble nextCost = EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel + 1, true);

            _builderShipUpgradesScreenView.UpdateNextLevel(currentStats.BigDamage, currentStats.BigHp, nextCost );
        }

        private void UpdateShipLevel(bool animate = false)
        {
            _builderShipUpgradesScreenView.UpdateShipLevel(UserManager.Instance.Ship.CurrentLevel, animate);
        }

        private void UpdateButtonUpgradeState()
        {
            // The pay and stage checks come from the builder ship, while the cost and the stage
            // that unlocks the next level come from EconomyManager; the view decides what to show
            // from these four values.
            bool canPay = GameBuilderManager.Instance.Ship.CheckIfCanEvolveWithCurrentResources();
            bool stageUnlocked = GameBuilderManager.Instance.Ship.CheckIfCanEvolveInCurrentStage();

            var coinsForEvolve = EconomyManager.Instance.GetShipCostAtNextLevel();
            var nextLevelStage = EconomyManager.Instance.GetNextLevelStageForShipUpgrade();
            _builderShipUpgradesScreenView.UpdateEvolveButtonState(canPay, stageUnlocked, coinsForEvolve, nextLevelStage);
        }

        private void StartStatsAnimation()
        {
            // Three stat sets are read: at the unit level, the next after it, and the next after
            // the unit level plus NumberEnemyLevelsForPlayerLevel. The costs are taken at ship
            // levels L, L+1 and L+2; with L = 4 the view counts from the level 4 cost to the level
            // 5 cost and then shows the level 6 cost in the next column.
            var currentStats = EconomyManager.Instance.GetWarriorStats(UserManager.Instance.UnitLevel);
            var nextStats = EconomyManager.Instance.GetWarriorStatsNext(UserManager.Instance.UnitLevel);
            var nextStats1 = EconomyManager.Instance.GetWarriorStatsNext(UserManager.Instance.UnitLevel + EconomyManager.GlobalParameters.NumberEnemyLevelsForPlayerLevel);

            _builderShipUpgradesScreenView.StartStatsAnimation(currentStats, nextStats, nextStats1,
                                                                EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel, true),
                                                                EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel + 1, true),
                                                                EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel + 2, true)
                                                               );
        }

        DataShip _buildingShip => UserManager.Instance.Ship;
    }
}
