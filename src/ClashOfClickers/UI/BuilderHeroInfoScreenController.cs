/*
 * Backs the hero info screen. Each time it loads or activates, it rebuilds the list of spare hero
 * ids for the view. These are the user's heroes in merge-sorted order, skipping the shown hero and
 * any hero in the deck. Enabling controls hooks button, notification, UI-mode and localization
 * events, and disabling them unhooks the same set. Merge and ascend confirmations go through
 * HeroesManager, resync the view, and push a level-up or ascend screen once its prefab loads
 * asynchronously. Closing re-sorts and refreshes the heroes panel when that panel is visible.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TaldeNor.Audio;
using System;
using static ClashOfClickers.Documents.User;
using PluginsTemplate.Managers;
using static UnityEngine.Debug;
using I2.Loc;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// The view is taken from the base screen's _screenView. Every method that touches it assumes
    /// OnScreenLoaded has already run.
    /// </summary>
    public class BuilderHeroInfoScreenController : AnimatedScreenController
    {
        #region Private
        /// <summary>
        /// Stays null until OnScreenLoaded casts _screenView to this type.
        /// </summary>
        private BuilderHeroInfoScreenView _builderHeroInfoScreenView;
        /// <summary>
        /// Created on first use, then cleared and refilled in place on every UpdateStockHeroIds
        /// call.
        /// </summary>
        private List<int> _stockHeroIds;
        #endregion

        #region Contructor
        public BuilderHeroInfoScreenController() {}
        #endregion

        #region Overrides

        /// <summary>
        /// Scene name the screen manager uses to load this screen.
        /// </summary>
        public override string SceneName { get { return "SCR_BuilderHeroInfo"; } }
        /// <summary>
        /// Tells the screen manager to keep this screen rather than discard it.
        /// </summary>
        public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.KeepAlways; } }
        #endregion

        #region Get/Set

        /// <summary>
        /// Looks the screen up through the ScreenManager singleton on every access instead of
        /// caching it.
        /// </summary>
        public static BuilderHeroInfoScreenController ScreenController
        { get { return Singleton<ScreenManager>.Instance.GetScreen<BuilderHeroInfoScreenController>(); } }

        /// <summary>
        /// Reset on each load: false here, while the ascend flag is set to true.
        /// </summary>
        public bool AskForBuyMergeConfirmation { get; set; }
        public bool AskForBuyAscendConfirmation { get; set; }
        /// <summary>
        /// Returns the same list instance, so holders see it change whenever the ids are rebuilt.
        /// </summary>
        public List<int> StockHeroIds { get { return _stockHeroIds; } }
        #endregion

        #region AnimatedScreenController

        /// <summary>
        /// The order matters here. The view must be cast before UpdateStockHeroIds reads its
        /// current hero, and the count passed to Init comes from that rebuilt list.
        /// </summary>
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            AskForBuyMergeConfirmation = false;
            AskForBuyAscendConfirmation = true;
            _builderHeroInfoScreenView = _screenView as BuilderHeroInfoScreenView;
            UpdateStockHeroIds();

            _builderHeroInfoScreenView.InitTabs();
            _builderHeroInfoScreenView.Init(_stockHeroIds.Count);
            _builderHeroInfoScreenView.TestButtons.SetActive(false);
        }

        public override void OnScreenClose() {}

        public override void OnScreenDestroy() {}

        /// <summary>
        /// Recomputes the spare ids on every activation so Init gets a fresh count. The view's
        /// panel, card, ascend badge and tabs are then refreshed before the initial page is shown.
        /// </summary>
        public override void OnScreenActivate()
        {
            AnalyticsManager.Instance.SendScreen("MenuHeroInfo");
            Reports.BreadCrumbsReport.Log("MenuHeroInfo");
            UpdateStockHeroIds();
            _builderHeroInfoScreenView.Init(_stockHeroIds.Count);
            _builderHeroInfoScreenView.RefreshPanel();
            _builderHeroInfoScreenView.RefreshCard();

            CheckHeroAscendNotificationState();
            _builderHeroInfoScreenView.UpdateTabs();
            _builderHeroInfoScreenView.GoToInitialPage();

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
        }

        /// <summary>
        /// Puts the UI back to NORMAL mode only when the prefight screen is visible and the heroes
        /// panel is not.
        /// </summary>
        public override void OnScreenDeactivate()
        {
            if (CocScreenManager.Instance.IsScreenVisible<BuilderPrefightScreenController>() &&
                !CocScreenManager.Instance.IsScreenVisible<BuilderPanelHeroesScreenController>())
            {
                CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so enabling twice never leaves a duplicate
        /// subscription. Disabling removes every handler that enabling added.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _builderHeroInfoScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderHeroInfoScreenView.CloseButtonControlInput.OnInputClickEvent += OnCloseButtonClick;

                _builderHeroInfoScreenView.UseAppleButtonControlInput.OnInputClickEvent -= OnUseAppleButtonClick;
                _builderHeroInfoScreenView.UseAppleButtonControlInput.OnInputClickEvent += OnUseAppleButtonClick;

                _builderHeroInfoScreenView.HealButtonControlInput.OnInputClickEvent -= OnHealButtonClick;
                _builderHeroInfoScreenView.HealButtonControlInput.OnInputClickEvent += OnHealButtonClick;

                _builderHeroInfoScreenView.AffinitiesButton.ControlInput.OnInputClickEvent -= OnAffinitiesClick;
                _builderHeroInfoScreenView.AffinitiesButton.ControlInput.OnInputClickEvent += OnAffinitiesClick;

                // These are singletons that outlive the screen, so they are unsubscribed again on
                // disable.
                CallToActionManager.Instance.OnHeroesNotificationStateChange -= OnHeroesNotificationStateChangedEventHandler;
                CallToActionManager.Instance.OnHeroesNotificationStateChange += OnHeroesNotificationStateChangedEventHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

                LocalizationManager.OnLocalizeEvent -= OnLocalize;
                LocalizationManager.OnLocalizeEvent += OnLocalize;
            }
            else
            {
                _builderHeroInfoScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderHeroInfoScreenView.UseAppleButtonControlInput.OnInputClickEvent -= OnUseAppleButtonClick;
                _builderHeroInfoScreenView.HealButtonControlInput.OnInputClickEvent -= OnHealButtonClick;
                _builderHeroInfoScreenView.AffinitiesButton.ControlInput.OnInputClickEvent -= OnAffinitiesClick;

                CallToActionManager.Instance.OnHeroesNotificationStateChange -= OnHeroesNotificationStateChangedEventHandler;
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                LocalizationManager.OnLocalizeEvent -= OnLocalize;
            }
        }
        #endregion

        #region Custom
        public void ConfigurePanel(int heroId)
        {
            _builderHeroInfoScreenView.Configure(heroId);
        }

        public void RefreshPanel()
        {
            UpdateStockHeroIds();
            _builderHeroInfoScreenView.RefreshPanel();
        }

        /// <summary>
        /// Records the hero's level before the purchase so a level change can be detected
        /// afterwards. For example, level 3 before and 4 after opens the level-up screen configured
        /// with 3. The level-up sound plays on any successful merge, even if the level did not
        /// change.
        /// </summary>
        public void ConfirmMerge()
        {
            int heroLevelBeforUpgrade = _builderHeroInfoScreenView.CurrentHeroData.Level;

            // C2 change handling is paused for the whole purchase and resumed below whether
            // TryBuyMerge succeeds or fails.
            _builderHeroInfoScreenView.PauseHandlingC2ChangeEvent();
            if (Singleton<HeroesManager>.Instance.TryBuyMerge(_builderHeroInfoScreenView.CurrentHeroData,
                                                              _builderHeroInfoScreenView.HeroesIdsToMerge))
            {
                UpdateStockHeroIds();
                _builderHeroInfoScreenView.Init(_stockHeroIds.Count);
                
                if(heroLevelBeforUpgrade != _builderHeroInfoScreenView.CurrentHeroData.Level)
                {
                    // The level-up screen is configured and pushed only after its prefab finishes
                    // loading. The view's merge-finished callback runs inside that same callback.
                    CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHeroLevelUpScreenController>(() =>
                    {
                        BuilderHeroLevelUpScreenController.ScreenController.Configure(_builderHeroInfoScreenView.CurrentHeroData,heroLevelBeforUpgrade);
                        CocScreenManager.Instance.ShowScreen(BuilderHeroLevelUpScreenController.ScreenController,
                            new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HERO_LEVEL_UP, 0f, 0f, false, ScreenManager.ShowMode.Push, 0f, null, null));
                        _builderHeroInfoScreenView.OnFinishedMergeAnimation();
                    });
                }
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioHeroLevelUp);
            }
            _builderHeroInfoScreenView.UnpauseHandlingC2ChangeEvent();
        }
        
        /// <summary>
        /// Calls Ascend without checking a result, then rebuilds the spare ids. SimulatedHero is
        /// reset to a duplicate of the now-ascended hero before Init runs.
        /// </summary>
        public void ConfirmRarityUp()
        {

            Singleton<HeroesManager>.Instance.Ascend(_builderHeroInfoScreenView.CurrentHeroData);
            UpdateStockHeroIds();
            _builderHeroInfoScreenView.SimulatedHero = _builderHeroInfoScreenView.CurrentHeroData.DuplicateHero();
            _builderHeroInfoScreenView.Init(_stockHeroIds.Count);
            _builderHeroInfoScreenView.OnFinishedRarityUpAnimation();
            // The ascend screen is configured with the current hero once its prefab has loaded,
            // then pushed at the BUILDER_HERO_ASCEND order.
            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHeroAscendScreenController>(() =>
            {
                BuilderHeroAscendScreenController.ScreenController.Configure(_builderHeroInfoScreenView.CurrentHeroData);
                CocScreenManager.Instance.ShowScreen(BuilderHeroAscendScreenController.ScreenController,
                    new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HERO_ASCEND, 0f, 0f, false, ScreenManager.ShowMode.Push, 0f, null, null));
            });
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioHeroAscend);
        }

        public void EnableNotification(bool enable)
        {
            _builderHeroInfoScreenView.EnableAscendNotification(enable);
        }
        #endregion

        #region callbacks
        /// <summary>
        /// Reuses the close handler, which does not read its arguments, so passing nulls is fine.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            OnCloseButtonClick(null, null);
        }
        #endregion

        #region event handlers

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            _builderHeroInfoScreenView.ScreenHero.Show(true, true, onFinishedCallback, useRotations);
        }

        /// <summary>
        /// Hides the hero with an animation only while it is showing.
        /// </summary>
        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            if (_builderHeroInfoScreenView.ScreenHero.IsShowing)
            {
                _builderHeroInfoScreenView.ScreenHero.Show(false, true, onFinishedCallback);
            }
        }

        /// <summary>
        /// The screen is closed by its order slot first. If the heroes panel is still visible, the
        /// shared sorted list is re-sorted and the panel cards refreshed. The view's hero list is
        /// cleared last.
        /// </summary>
        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_HERO_INFO);

            if (CocScreenManager.Instance.IsScreenVisible<BuilderPanelHeroesScreenController>())
            {
                Singleton<UserManager>.Instance.SortHeroSortedList();
                BuilderPanelHeroesScreenController.ScreenController.RefreshCardView();
            }
            _builderHeroInfoScreenView.ClearHeroList();   
        }

        /// <summary>
        /// Opens the revive popup for the hero currently shown; the heal handler below does the
        /// same with the heal popup.
        /// </summary>
        private void OnUseAppleButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            HeroData hero = _builderHeroInfoScreenView.CurrentHeroData;
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.ReviveHeroPopup, true, true, hero);
        }

        private void OnHealButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            HeroData hero = _builderHeroInfoScreenView.CurrentHeroData;
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.HealHeroPopup, true, true, hero);
        }

        /// <summary>
        /// The affinity popup receives the hero's Type rather than the hero object.
        /// </summary>
        private void OnAffinitiesClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            object data = _builderHeroInfoScreenView.CurrentHeroData.Type;
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.AffinityBonusPopup, true, true, data);
        }

        /// <summary>
        /// Ignores notification changes for other heroes. Only the ascend flag is forwarded to the
        /// view.
        /// </summary>
        private void OnHeroesNotificationStateChangedEventHandler(bool enabled, int heroId, bool enableAscendNotification)
        {
            if (heroId == _builderHeroInfoScreenView.CurrentHeroId)
            {
                EnableNotification(enableAscendNotification);
            }
        }

        /// <summary>
        /// FULL_SCREEN hides every canvas of the view. NORMAL and FULL_SCREEN_MENU show them, and
        /// any other mode leaves them as they are.
        /// </summary>
        private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    _builderHeroInfoScreenView.EnableAllCanvas(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                        _builderHeroInfoScreenView.EnableAllCanvas(false);

                    break;
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _builderHeroInfoScreenView.EnableAllCanvas(true);
                    break;
            }
        }
        #endregion

        #region tools
#pragma warning disable CS0169
        /// <summary>
        /// Test helper that sets the current hero's Hp to zero and refreshes the panel.
        /// </summary>
        private void OnTestKillButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _builderHeroInfoScreenView.CurrentHeroData.Hp = 0;
            RefreshPanel();
        }

        private void OnTestSlapButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Test helper that lowers Hp by 0.1 per click, then refreshes.
            _builderHeroInfoScreenView.CurrentHeroData.Hp -= 0.1f;
            RefreshPanel();
        }
#pragma warning restore CS0169
        #endregion

        /// <summary>
        /// Sorts the user's hero list relative to the current hero, then keeps ids in that order
        /// unless the id is the current hero or a deck member. For example, a sorted list of 5, 2,
        /// 9, 7 with current hero 2 and hero 9 in the deck gives 5, 7.
        /// </summary>
        private void UpdateStockHeroIds()
        {
            if (_stockHeroIds != null)
            {
                _stockHeroIds.Clear();
            }
            else
            {
                _stockHeroIds = new List<int>();
            }

            Singleton<UserManager>.Instance.SortHeroSortedListForMerge(_builderHeroInfoScreenView.CurrentHeroData);
            foreach (UserManager.HeroSortData heroSortData in Singleton<UserManager>.Instance.SortedHeroList)
            {
                if (heroSortData.Id != _builderHeroInfoScreenView.CurrentHeroId &&
                    !Singleton<UserManager>.Instance.IsHeroInDeck(heroSortData.Id))
                {
                    _stockHeroIds.Add(heroSortData.Id);
                }
            }
        }

        /// <summary>
        /// Shows the ascend badge exactly when HeroesManager reports that the current hero can
        /// ascend.
        /// </summary>
        private void CheckHeroAscendNotificationState()
        {
            EnableNotification(Singleton<HeroesManager>.Instance.CanAscend(_builderHeroInfoScreenView.CurrentHeroData));
        }

        /// <summary>
        /// Runs on localization events so texts built at runtime are regenerated in the new
        /// language.
        /// </summary>
        private void OnLocalize()
        {
            _builderHeroInfoScreenView.RefreshDynamicTexts();
        }
    }

}
