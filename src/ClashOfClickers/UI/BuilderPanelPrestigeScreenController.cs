/*
 * Runs the builder HUD's prestige panel. On activation it logs the screen to analytics and
 * breadcrumbs, resets the view, and sets the skill-tree and prestige badges. OnControlsActivate
 * hooks up the buttons and the GameBuilderManager and CallToActionManager events while controls
 * are enabled, and removes them when they are not. When GameBuilderManager signals the start of
 * the prestige animation, `_playingPrestigeAnimation` is set, building generation and the builder
 * menu are switched off, and the view starts its effects. The end signal undoes all of that,
 * closes the menu and hands off to the view's EndAnimation. While the flag is set, the close
 * button, the background tap and the back button do nothing.
 */
using System;
using ClashOfClickers.Managers;
using TaldeNor;
using TaldeNor.Audio;
using TaldeNor.UI;
using Reports;
using UnityEngine;
using UnityEngine.EventSystems;
using AnalyticsManager = PluginsTemplate.Managers.AnalyticsManager;
using ScreenManager = TaldeNor.UI.ScreenManager;

namespace ClashOfClickers.UI
{
    public class BuilderPanelPrestigeScreenController : AnimatedScreenController
    {
        /// <summary>
        /// Assigned in OnScreenLoaded by casting the base `_screenView`. Every other member assumes
        /// OnScreenLoaded has already run and that the cast succeeded.
        /// </summary>
        private BuilderPanelPrestigeScreenView _builderPanelPrestigeScreenView;
        /// <summary>
        /// True only between the prestige start and end handlers. It blocks every user path into
        /// CloseMenu so the panel can't be dismissed mid-animation.
        /// </summary>
        private bool _playingPrestigeAnimation;

        public override string SceneName => "SCR_BuilderPrestige";

        public override ScreenManager.PersistenceHint Persistence =>
            ScreenManager.PersistenceHint.UnloadAlways;

        /// <summary>
        /// Looks the screen up through ScreenManager on every access instead of caching it, so it
        /// reflects whatever instance is currently registered.
        /// </summary>
        public static BuilderPanelPrestigeScreenController ScreenController =>
            ScreenManager.Instance.GetScreen<BuilderPanelPrestigeScreenController>();

        /// <summary>
        /// Both delays are read straight from the view's serialized settings, so they are only
        /// valid after OnScreenLoaded.
        /// </summary>
        public float RaysDelay => _builderPanelPrestigeScreenView.RaysDelay;
        public float BigRayDelay => _builderPanelPrestigeScreenView.BigRayDelay;

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            _builderPanelPrestigeScreenView = _screenView as BuilderPanelPrestigeScreenView;
        }

        public override void OnScreenClose()
        {
        }

        public override void OnScreenDestroy()
        {
        }

        public override void OnScreenActivate()
        {
            AnalyticsManager.Instance.SendScreen("MenuPrestige");
            BreadCrumbsReport.Log("MenuPrestige");

            // Init rebuilds the panel and the prestige button lock first; the flag reset and badge
            // updates that follow then work on a fresh view.
            _builderPanelPrestigeScreenView.Init();
            // Cleared on every activation so a flag left set from an earlier session can't keep
            // the panel from closing.
            _playingPrestigeAnimation = false;

            CheckSkillTreeNotification();
            // Unlike the skill-tree badge, the prestige badge has no change event here, so it is
            // only refreshed when the screen activates.
            EnablePrestigeNotification(UserManager.Instance.IsRagnarokNotificationEnabled);
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
        }

        public override void OnScreenDeactivate()
        {
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Each handler is removed before it is added, so repeated enable calls keep exactly
            // one subscription and a click never fires a handler twice.
            if (isEnable)
            {
                _builderPanelPrestigeScreenView.CloseBtt.OnInputClickEvent -= OnCloseScreenHandler;
                _builderPanelPrestigeScreenView.CloseBtt.OnInputClickEvent += OnCloseScreenHandler;

                _builderPanelPrestigeScreenView.BackgroundControlInput.OnInputClickEvent -=
                    OnCloseScreenHandler;
                _builderPanelPrestigeScreenView.BackgroundControlInput.OnInputClickEvent +=
                    OnCloseScreenHandler;

                _builderPanelPrestigeScreenView.OpenSkillTreeBtt.OnInputClickEvent -=
                    OnOpenSkillTreeHandler;
                _builderPanelPrestigeScreenView.OpenSkillTreeBtt.OnInputClickEvent +=
                    OnOpenSkillTreeHandler;

                _builderPanelPrestigeScreenView.DoPrestigeBtt.OnInputClickEvent -=
                    OnDoPrestigeHandler;
                _builderPanelPrestigeScreenView.DoPrestigeBtt.OnInputClickEvent +=
                    OnDoPrestigeHandler;

                _builderPanelPrestigeScreenView.PrestigeLockedTooltipBtt.OnInputClickEvent -=
                    PrestigeLockedTooltipHandler;
                _builderPanelPrestigeScreenView.PrestigeLockedTooltipBtt.OnInputClickEvent +=
                    PrestigeLockedTooltipHandler;

                GameBuilderManager.Instance.OnPrestigeStartAnim -= OnPrestigeStartAnimHandler;
                GameBuilderManager.Instance.OnPrestigeStartAnim += OnPrestigeStartAnimHandler;

                GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimHandler;
                GameBuilderManager.Instance.OnPrestigeEndAnim += OnPrestigeEndAnimHandler;

                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged -=
                    OnSkillTreeNotificationStateChangedHandler;
                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged +=
                    OnSkillTreeNotificationStateChangedHandler;
            }
            else
            {
                // The disable branch removes the same seven subscriptions, including the manager
                // events, so prestige animation signals are ignored while controls are off.
                _builderPanelPrestigeScreenView.CloseBtt.OnInputClickEvent -= OnCloseScreenHandler;
                _builderPanelPrestigeScreenView.OpenSkillTreeBtt.OnInputClickEvent -=
                    OnOpenSkillTreeHandler;
                _builderPanelPrestigeScreenView.DoPrestigeBtt.OnInputClickEvent -=
                    OnDoPrestigeHandler;
                _builderPanelPrestigeScreenView.PrestigeLockedTooltipBtt.OnInputClickEvent -=
                    PrestigeLockedTooltipHandler;
                _builderPanelPrestigeScreenView.BackgroundControlInput.OnInputClickEvent -=
                    OnCloseScreenHandler;
                GameBuilderManager.Instance.OnPrestigeStartAnim -= OnPrestigeStartAnimHandler;
                GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimHandler;
                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged -=
                    OnSkillTreeNotificationStateChangedHandler;
            }
        }

        public void EnableSkillTreeNotification(bool enable)
        {
            _builderPanelPrestigeScreenView.EnableSkillTreeNotification(enable);
        }

        public void OpenSkillTree()
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            // The skill tree prefab loads asynchronously, and the screen is only fetched and shown
            // inside the completion callback, once it exists.
            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderSkillTreeScreenController>(() =>
                {
                    CocScreenManager.Instance.ShowScreen(
                        CocScreenManager.Instance
                            .GetScreen<BuilderSkillTreeScreenController>(),
                        new ScreenManager.ShowParameters(56));
                }
            );
        }

        public override void OnBackButtonClicked()
        {
            // The back button follows the same animation guard as the close button and the
            // background tap.
            if (!_playingPrestigeAnimation) CloseMenu();
        }

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            // The base completion callback runs first; the builder's hidden elements are disabled
            // only after the panel has finished showing.
            _builderPanelPrestigeScreenView.PrestigePanel.Show(true, true, () =>
                {
                    onFinishedCallback();
                    DisableBuilderHiddenElements();
                }
            );
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            // Builder elements are re-enabled right away rather than in the callback, so they
            // reappear while the panel is still hiding.
            _builderPanelPrestigeScreenView.PrestigePanel.Show(false, true, onFinishedCallback);
            EnableBuilderHiddenElements();
        }

        private void OnSkillTreeNotificationStateChangedHandler(bool enable)
        {
            EnableSkillTreeNotification(enable);
        }

        private void OnCloseScreenHandler(IControlInput controlInput, PointerEventData eventData)
        {
            if (!_playingPrestigeAnimation) CloseMenu();
        }

        private void CloseMenu()
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            // The UI mode is reset to NORMAL before the HUD is asked to close its open menu, which
            // is what actually dismisses this panel.
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);

            BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu();
        }

        private void OnOpenSkillTreeHandler(IControlInput controlInput, PointerEventData eventData)
        {
            OpenSkillTree();
        }

        private void OnDoPrestigeHandler(IControlInput controlInput, PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            // This only opens the confirmation popup; the animation starts later, when
            // GameBuilderManager raises OnPrestigeStartAnim.
            PopupsScreenController.GetAndShowPopup(
                PopupsScreenController.PrestigeConfirmationPopup
            );
        }

        private void PrestigeLockedTooltipHandler(IControlInput controlInput,
            PointerEventData eventData)
        {
            // This button is only visible while prestige is not recommended (see the view's
            // UnlockPrestigeButton), so it explains why the prestige button is locked.
            _builderPanelPrestigeScreenView.DoPrestigeLockText.SetActive(true);
        }

        private void OnPrestigeStartAnimHandler(object sender, EventArgs e)
        {
            _playingPrestigeAnimation = true;
            // Passes one flag per entry, three for buildings and five for menu entries, all false,
            // to freeze the game while the effects play.
            GameBuilderManager.Instance.AllowGenerationOnBuildings(new bool[] {false, false, false});
            GameBuilderManager.Instance.AllowBuilderMenu(new bool[] {false, false, false, false, false});
            AudioManager.Instance.PlayAudio(Sounds.Prestige);
            _builderPanelPrestigeScreenView.StartAnimation();
        }

        private void OnPrestigeEndAnimHandler(object sender, EventArgs e)
        {
            // Mirrors the start handler with every flag set back to true. CloseMenu runs before
            // the view's EndAnimation, which then shows the result popup.
            _playingPrestigeAnimation = false;
            GameBuilderManager.Instance.AllowGenerationOnBuildings(new bool[] {true, true, true});
            GameBuilderManager.Instance.AllowBuilderMenu(new bool[] {true, true, true, true, true});
            CloseMenu();
            _builderPanelPrestigeScreenView.EndAnimation();
        }

        private void CheckSkillTreeNotification()
        {
            // Pulls the current badge state once on activation; after that, updates arrive through
            // OnSkillTreeNotificationStateChanged.
            EnableSkillTreeNotification(CallToActionManager.Instance.IsSkillTreeNotificationActive());
        }

        private void EnablePrestigeNotification(bool enable)
        {
            _builderPanelPrestigeScreenView.EnablePrestigeNotification(enable);
        }
    }
}
