/*
 * Shows the player's Resource1 count as text and exposes its image through OrbsImage. The text is
 * set on screen activation and rewritten on each C1 economy change event, which is subscribed only
 * while controls are active. There is no button, and unlike the gold and gems widgets no animation
 * plays on change.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class WidgetOrbs : CocWidget
    {
        [SerializeField]
        private Text _orbsText;

        [SerializeField]
        private Image _orbsImage;

        public Image OrbsImage { get { return _orbsImage; } }

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Unsubscribing before subscribing keeps a single handler if activation repeats.
            EconomyManager.Instance.OnC1EconomyChange -= new EconomyManager.OnC1EconomyChangeEventHandler(OnEconomyC1ChangeHandler);
            EconomyManager.Instance.OnC1EconomyChange += new EconomyManager.OnC1EconomyChangeEventHandler(OnEconomyC1ChangeHandler);
        }

        public override void OnControlsDeactivate()
        {
            EconomyManager.Instance.OnC1EconomyChange -= new EconomyManager.OnC1EconomyChangeEventHandler(OnEconomyC1ChangeHandler);
        }

        public override void OnScreenActivate()
        {
            UpdateOrbs();
        }

        private void OnEconomyC1ChangeHandler(object sender, System.EventArgs e)
        {
            UpdateOrbs();
        }

        private void UpdateOrbs()
        {
            // Formatted with ToPrettyString(2), like the other currency widgets.
            _orbsText.text = UserManager.Instance.Resource1.ToPrettyString(2);
        }
    }
}
