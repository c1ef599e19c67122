/*
 * Widget with one button that opens the shop at its "Items" section. The click handler is attached
 * between OnControlsActivate and OnControlsDeactivate.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class WidgetItems : CocWidget
    {
        [SerializeField]
        private ControlInput _openItemsButton;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Remove-then-add keeps exactly one handler even if activation is called more than
            // once.
            _openItemsButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenItemsButtonClick);
            _openItemsButton.OnInputClickEvent += new OnInputClickDelegate(OnOpenItemsButtonClick);
        }

        public override void OnControlsDeactivate()
        {
            _openItemsButton.OnInputClickEvent -= new OnInputClickDelegate(OnOpenItemsButtonClick);
        }

        public override void OnScreenActivate()
        {
        }

        private void OnOpenItemsButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            GameBuilderManager.Instance.GoToShop("Items");
        }
    }
}
