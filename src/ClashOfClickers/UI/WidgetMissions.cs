/*
 * Missions button for the builder HUD. It toggles the missions panel, shows a call-to-action
 * marker while any achievement, mission or daily-mission flag is set, and plays mission-completed
 * notifications one at a time. Notifications are taken from MissionSystemManager's pending queue
 * when a mission completes, a HUD menu or popup closes, or the merchant screen finishes closing.
 * This happens only while no screen blocks the builder view. All these event subscriptions exist
 * only between OnControlsActivate and OnControlsDeactivate.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using ClashOfClickers.MissionSystem;
using TaldeNor.Audio;
using UnityEngine.UI;
using System;

namespace ClashOfClickers.UI
{
    public class WidgetMissions : CocWidget
    {
        [SerializeField]
        private ControlInput _openPanelButton;
        public ControlInput OpenPanelButton { get { return _openPanelButton; } }

        [SerializeField]
        private GameObject _notificationObject;
        [SerializeField]
        private Text _notificationText;
        [SerializeField]
        private CocAnimator _notificationAnimator;

        [SerializeField]
        private GameObject _callToActionObject;

        /// <summary>
        /// Cleared when a click starts the asynchronous panel load and set back inside the load
        /// callback. Clicks that arrive while the prefab is still loading are ignored, so a second
        /// load is not started.
        /// </summary>
        private bool _openButtonEnabled = true;

        public override void OnScreenLoaded()
        {

        }

        public override void OnControlsActivate()
        {
            _openPanelButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenPanelButtonClick);
            _openPanelButton.OnInputClickEvent += new OnInputClickDelegate(OnOpenPanelButtonClick);

            MissionSystemManager.Instance.OnMissionComplete -= new MissionSystemManager.MissionCompleteEventHandler(OnMissionCompleteHandler);
            MissionSystemManager.Instance.OnMissionComplete += new MissionSystemManager.MissionCompleteEventHandler(OnMissionCompleteHandler);

            // These events are reached through the controller types rather than an instance.
            // Leaving them subscribed past OnControlsDeactivate would keep this widget attached.
            BuilderHUDMenuScreenController.OnMenuClosed -= new BuilderHUDMenuScreenController.MenuActionEventHandler(OnHUDMenuClose);
            BuilderHUDMenuScreenController.OnMenuClosed += new BuilderHUDMenuScreenController.MenuActionEventHandler(OnHUDMenuClose);
            PopupsScreenController.OnPopUpClosed -= new PopupsScreenController.PopUpClosedEventHandler(OnPopUpClosedHandler);
            PopupsScreenController.OnPopUpClosed += new PopupsScreenController.PopUpClosedEventHandler(OnPopUpClosedHandler);
            CocScreenManager.Instance.OnScreenAnimationEnd -= new CocScreenManager.ScreenAnimationEndEventHandler(OnScreenAnimationEnd);
            CocScreenManager.Instance.OnScreenAnimationEnd += new CocScreenManager.ScreenAnimationEndEventHandler(OnScreenAnimationEnd);

            // Method-group subscriptions, unsubscribed first like the delegate-constructor ones
            // above.
            CallToActionManager.OnMissionsChange -= OnMissionsChangeHandler;
            CallToActionManager.OnMissionsChange += OnMissionsChangeHandler;
            CallToActionManager.OnDailyChange -= OnDailyChangeHandler;
            CallToActionManager.OnDailyChange += OnDailyChangeHandler;
            CallToActionManager.OnAchievementsChange -= OnAchievementsChangeHandler;
            CallToActionManager.OnAchievementsChange += OnAchievementsChangeHandler;
        }

        public override void OnControlsDeactivate()
        {
            _openPanelButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenPanelButtonClick);

            MissionSystemManager.Instance.OnMissionComplete -= new MissionSystemManager.MissionCompleteEventHandler(OnMissionCompleteHandler);
            BuilderHUDMenuScreenController.OnMenuClosed -= new BuilderHUDMenuScreenController.MenuActionEventHandler(OnHUDMenuClose);
            PopupsScreenController.OnPopUpClosed -= new PopupsScreenController.PopUpClosedEventHandler(OnPopUpClosedHandler);
            CocScreenManager.Instance.OnScreenAnimationEnd -= new CocScreenManager.ScreenAnimationEndEventHandler(OnScreenAnimationEnd);

            CallToActionManager.OnMissionsChange -= OnMissionsChangeHandler;
            CallToActionManager.OnDailyChange -= OnDailyChangeHandler;
            CallToActionManager.OnAchievementsChange -= OnAchievementsChangeHandler;
        }

        public override void OnScreenActivate()
        {
            // On activation the marker is refreshed and any notification queued while the widget
            // was inactive gets a chance to play.
            UpdateCallToActionState();
            CheckIfShouldNotifyPendingCompletedMission();
        }

        private void OnOpenPanelButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Clicks are dropped during a pending panel load, a screen-manager transition or
            // loading state, or a game transition.
            if (!_openButtonEnabled || ScreenManager.Instance.IsInTransitionOrLoadingState() || GameBuilderManager.Instance.IsGameInTransition()) {
                return;
            }

            // The toggle closes the panel only when it is visible and fully in the Open animation
            // state. A panel that is visible but still animating falls to the load-and-show
            // branch.
            if (CocScreenManager.Instance.IsScreenVisible<BuilderPanelMissionsScreenController>() && BuilderPanelMissionsScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open) {
                AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
                CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_PANEL_MISSIONS);
            }
            else {
                _openButtonEnabled = false;
                // Runs after the prefab loads. It closes any open HUD menu and the merchant screen
                // if visible, shows the missions panel at BUILDER_PANEL_MISSIONS order, and then
                // re-enables the button.
                CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderPanelMissionsScreenController>(() => {
                    BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu();
                    if (CocScreenManager.Instance.IsScreenVisible<BuilderMerchantScreenController>()) {
                        CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_MERCHANT_SCREEN);
                    }
                    CocScreenManager.Instance.ShowScreen(BuilderPanelMissionsScreenController.ScreenController, new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_PANEL_MISSIONS));
                    _openButtonEnabled = true;
                }, false, new CocScreenManager.ScreenAssetType[1]);
                // The select sound plays at click time, not when the asynchronous load finishes.
                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
            }
        }

        private void OnMissionCompleteHandler(Mission mission)
        {
            CheckIfShouldNotifyPendingCompletedMission();
        }

        private void OnHUDMenuClose()
        {
            CheckIfShouldNotifyPendingCompletedMission();
        }

        private void OnPopUpClosedHandler()
        {
            CheckIfShouldNotifyPendingCompletedMission();
        }

        private void OnScreenAnimationEnd(ScreenController screenController, bool isTransitionIn)
        {
            // Only the merchant screen finishing its transition out triggers a check. Other
            // screens' animations and transitions in are ignored.
            if (screenController is BuilderMerchantScreenController && !isTransitionIn) {
                CheckIfShouldNotifyPendingCompletedMission();
            }
        }

        private void OnMissionsChangeHandler()
        {
            UpdateCallToActionState();
        }

        private void OnDailyChangeHandler()
        {
            UpdateCallToActionState();
        }

        private void OnAchievementsChangeHandler()
        {
            UpdateCallToActionState();
        }

        private void UpdateCallToActionState()
        {
            // The marker is visible if at least one of the three flags is true, and hidden only
            // when all three are false.
            _callToActionObject.SetActive(CallToActionManager.C2AAchievements || CallToActionManager.C2AMissions || CallToActionManager.C2ADailyMission);
        }

        public void CheckIfShouldNotifyPendingCompletedMission()
        {
            // Takes at most one mission per call. If none are pending or a screen blocks the
            // builder view, the notification is hidden and the queue is left as it is.
            if (MissionSystemManager.Instance.ThereIsPendingCompletedMissionsToNotify && !CocScreenManager.Instance.IsScreenBlockingBuilderView()) {
                ShowMissionCompletedNotification(MissionSystemManager.Instance.DequeuePendingMissionCompletedToNotify());
            }
            else {
                _notificationObject.SetActive(false);
            }
        }

        private void ShowMissionCompletedNotification(Mission mission)
        {
            // The marker is refreshed here as well, alongside showing the mission's description.
            UpdateCallToActionState();
            _notificationText.text = mission.Description;
            _notificationObject.SetActive(true);
            // The in animation is followed by the out animation, whose completion calls
            // CheckIfShouldNotifyPendingCompletedMission again. With three pending missions this
            // gives three in/out cycles; the fourth check finds the queue empty and hides the
            // object.
            _notificationAnimator.Play(CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_IN, new Action(() => {
                _notificationAnimator.Play(CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_OUT, CheckIfShouldNotifyPendingCompletedMission);
            }));
        }
    }
}
