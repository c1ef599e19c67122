/*
 * Controls the missions panel screen, loaded from its own scene and unloaded whenever it closes.
 * Once the scene loads, it takes the view, starts its tabs and allows closing; each activation
 * switches the UI to normal mode, plays the enter sound and refreshes the three tab badges. While
 * controls are active it listens to the close button, UI mode changes and CallToActionManager's
 * three change events, and it drops all five subscriptions when controls are disabled. Both the
 * close button and the back button go through CloseMenu, which is gated by ClosePanelAllowed.
 */
using System;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using IControlInput = TaldeNor.UI.IControlInput;

namespace ClashOfClickers.UI
{
    public class BuilderPanelMissionsScreenController : AnimatedScreenController
    {
        private BuilderPanelMissionsScreenView _builderPanelMissionsScreenView;

        /// <summary>
        /// Looks the screen up through ScreenManager.
        /// </summary>
        public static BuilderPanelMissionsScreenController ScreenController
        {
            get
            {
                return ScreenManager.Instance.GetScreen<BuilderPanelMissionsScreenController>();
            }
        }

        /// <summary>
        /// This and the other view-backed properties read the view set in OnScreenLoaded, so they
        /// are unusable before the scene has loaded.
        /// </summary>
        public ControlInput FirstMissionClaimButton
        {
            get
            {
                return _builderPanelMissionsScreenView.TabMissions.FirstMissionClaimButton;
            }
        }

        public Graphic FirstMissionPanel
        {
            get
            {
                return _builderPanelMissionsScreenView.TabMissions.FirstMissionPanel;
            }
        }
        public Graphic FocusOnPanelMissions
        {
            get
            {
                return _builderPanelMissionsScreenView.TabMissions.FocusOnPanel;
            }
        }

        public ControlInput ClosePanelButton
        {
            get
            {
                return _builderPanelMissionsScreenView.ClosePanelButton;
            }
        }

        /// <summary>
        /// When false, CloseMenu does nothing; it is reset to true on each load.
        /// </summary>
        public bool ClosePanelAllowed { get; set; }

        public bool ClickChestProgressAllowed
        {
            get
            {
                return _builderPanelMissionsScreenView.TabMissions.ClickChestProgressAllowed;
            }
            set
            {
                _builderPanelMissionsScreenView.TabMissions.ClickChestProgressAllowed = value;
            }
        }

        public override string SceneName
        {
            get
            {
                return "SCR_BuilderPanelMissions";
            }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            get
            {
                // UnloadAlways means no state here survives a close; everything is rebuilt on the
                // next load.
                return ScreenManager.PersistenceHint.UnloadAlways;
            }
        }

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            _builderPanelMissionsScreenView = _screenView as BuilderPanelMissionsScreenView;
            // Tabs must be initialised before TabMissions or TabManager are read.
            _builderPanelMissionsScreenView.InitTabs();

            ClosePanelAllowed = true;
        }

        public override void OnScreenClose()
        {

        }
        public override void OnScreenDestroy()
        {

        }

        public override void OnScreenActivate()
        {
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1.0f, 0.0f, 1.0f);

            // The badges are refreshed on activation because change events are only heard while
            // controls are active.
            UpdateCallToActionMissions();
            UpdateCallToActionDaily();
            UpdateCallToActionAchievements();
        }

        public override void OnScreenDeactivate()
        {

        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Each handler is removed before being added so repeated enable calls leave
                // exactly one subscription.
                _builderPanelMissionsScreenView.ClosePanelButton.OnInputClickEvent -= OnClosePanelHandler;
                _builderPanelMissionsScreenView.ClosePanelButton.OnInputClickEvent += OnClosePanelHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

                CallToActionManager.OnMissionsChange -= OnMissionsChangeHandler;
                CallToActionManager.OnMissionsChange += OnMissionsChangeHandler;

                CallToActionManager.OnDailyChange -= OnDailyChangeHandler;
                CallToActionManager.OnDailyChange += OnDailyChangeHandler;

                CallToActionManager.OnAchievementsChange -= OnAchievementsChangeHandler;
                CallToActionManager.OnAchievementsChange += OnAchievementsChangeHandler;
            }
            else
            {
                // Disabling removes every subscription added above, so no event reaches this
                // screen while its controls are off.
                _builderPanelMissionsScreenView.ClosePanelButton.OnInputClickEvent -= OnClosePanelHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

                CallToActionManager.OnMissionsChange -= OnMissionsChangeHandler;

                CallToActionManager.OnDailyChange -= OnDailyChangeHandler;

                CallToActionManager.OnAchievementsChange -= OnAchievementsChangeHandler;
            }
        }

        public void ChangeToPage(int tab)
        {
            // Passes the tab index straight to the tab manager's ClickTab.
            _builderPanelMissionsScreenView.TabManager.ClickTab(tab);
        }

        void OnClosePanelHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            CloseMenu();
        }

        void OnMissionsChangeHandler()
        {
            UpdateCallToActionMissions();
        }

        void OnDailyChangeHandler()
        {
            UpdateCallToActionDaily();
        }

        void OnAchievementsChangeHandler()
        {
            UpdateCallToActionAchievements();
        }

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            _builderPanelMissionsScreenView.AnimatedPanel.Show(true, true, onFinishedCallback, useRotations);
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            // The out animation always plays with rotations on, unlike the in animation, which
            // takes its setting from the caller.
            _builderPanelMissionsScreenView.AnimatedPanel.Show(false, true, onFinishedCallback, true);
        }

        public override void OnBackButtonClicked()
        {
            CloseMenu();
        }

        void CloseMenu()
        {
            // Both the close button and the back button end here, so setting ClosePanelAllowed to
            // false blocks both.
            if (ClosePanelAllowed)
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose, false, 1.0f, 0.0f);
                CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_PANEL_MISSIONS);
            }
        }

        void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            // Only FULL_SCREEN hides the view's canvases; NORMAL and FULL_SCREEN_MENU show them,
            // and any other mode leaves them as they are.
            switch (mode)
            {
                case ClashOfClickers.Managers.CocScreenManager.UIMode.NORMAL:
                    _builderPanelMissionsScreenView.EnableAllCanvas(true);
                    break;

                case ClashOfClickers.Managers.CocScreenManager.UIMode.FULL_SCREEN:
                    _builderPanelMissionsScreenView.EnableAllCanvas(false);
                    break;

                case ClashOfClickers.Managers.CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _builderPanelMissionsScreenView.EnableAllCanvas(true);
                    break;
            }
        }

        private void UpdateCallToActionMissions()
        {
            // Each badge's active state simply follows the matching CallToActionManager flag.
            _builderPanelMissionsScreenView.CallToActionTabMissions.SetActive(CallToActionManager.C2AMissions);
        }

        private void UpdateCallToActionDaily()
        {
            _builderPanelMissionsScreenView.CallToActionTabDaily.SetActive(CallToActionManager.C2ADailyMission);
        }

        private void UpdateCallToActionAchievements()
        {
            _builderPanelMissionsScreenView.CallToActionTabAchievements.SetActive(CallToActionManager.C2AAchievements);
        }
    }
}
