/*
 * Settings button that opens the settings popup. Its enabled state follows entry 2 of
 * AllowFremiumBar and is set on screen activation and again whenever OnAllowFremiumBar fires. Both
 * the click handler and that event are subscribed only between OnControlsActivate and
 * OnControlsDeactivate.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class WidgetSettings : CocWidget
    {
        [SerializeField]
        private ControlInput _settingsControlInput;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Each handler is removed before being added, so calling OnControlsActivate twice
            // still leaves one subscription.
            _settingsControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnSettingsButtonClick);
            _settingsControlInput.OnInputClickEvent += new OnInputClickDelegate(OnSettingsButtonClick);
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            GameBuilderManager.Instance.OnAllowFremiumBar += new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
        }

        public override void OnControlsDeactivate()
        {
            _settingsControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnSettingsButtonClick);
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
        }

        public override void OnScreenActivate()
        {
            SetButtonEnabled();
        }

        private void OnSettingsButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Outside normal mode, the popups screen is first closed and then shown again at POPUP
            // order with Push show mode before the popup is requested. In normal mode this step is
            // skipped.
            if (!GameBuilderManager.Instance.IsModeNormal()) {
                CocScreenManager.Instance.CloseScreen(PopupsScreenController.ScreenController);
                CocScreenManager.Instance.ShowScreen(PopupsScreenController.ScreenController, new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.POPUP, 0, 0, true, ScreenManager.ShowMode.Push));
            }
            // The settings popup is requested in every mode, after the screen handling above when
            // that ran.
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.SettingsPopup, true, true);
        }

        private void OnAllowFremiumBarHandler(object sender, System.EventArgs e)
        {
            SetButtonEnabled();
        }

        private void SetButtonEnabled()
        {
            // Reads entry 2 of AllowFremiumBar. A false value disables the settings button until
            // the next event or screen activation.
            _settingsControlInput.Enabled = UserManager.Instance.AllowFremiumBar[2];
        }
    }
}
