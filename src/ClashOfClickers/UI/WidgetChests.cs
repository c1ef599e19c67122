/*
 * Widget with one button that opens the shop at its "Gacha" section. The click handler is attached
 * while controls are active and removed when they are deactivated.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class WidgetChests : CocWidget
    {
        [SerializeField]
        private ControlInput _openChestsButton;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Removing the handler before adding it keeps a single subscription even if
            // OnControlsActivate runs twice in a row. Removing a handler that was never attached
            // does nothing.
            _openChestsButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenChestsButtonClick);
            _openChestsButton.OnInputClickEvent += new OnInputClickDelegate(OnOpenChestsButtonClick);
        }

        public override void OnControlsDeactivate()
        {
            _openChestsButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenChestsButtonClick);
        }

        public override void OnScreenActivate()
        {
        }

        private void OnOpenChestsButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            GameBuilderManager.Instance.GoToShop("Gacha");
        }
    }
}
