/*
 * The widget listens to EconomyManager's ship events only between control activation and
 * deactivation. The level text always comes from UserManager's ship. It is refreshed when the
 * screen activates, after a successful level-up together with an animation, and after a reset
 * without one.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Shows the ship's current level; it follows level-ups and the ship reset of a prestige.
    /// </summary>
    public class WidgetShip : CocWidget
    {
        [SerializeField]
        private Text _shipLevelText;

        [SerializeField]
        private CocAnimator _shipLevelAnimator;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Delegates of the same method on the same target compare equal, so removing a freshly
            // created one drops the earlier subscription and the handler is never added twice.
            EconomyManager.Instance.OnShipTryLevelUp -= new EconomyManager.OnShipTryUpgradeEventHandler(OnShipTryLevelUpHandler);
            EconomyManager.Instance.OnShipTryLevelUp += new EconomyManager.OnShipTryUpgradeEventHandler(OnShipTryLevelUpHandler);
            EconomyManager.Instance.OnShipReset -= new EconomyManager.OnShipResetEventHandler(OnShipResetHandler);
            EconomyManager.Instance.OnShipReset += new EconomyManager.OnShipResetEventHandler(OnShipResetHandler);
        }

        public override void OnControlsDeactivate()
        {
            EconomyManager.Instance.OnShipTryLevelUp -= new EconomyManager.OnShipTryUpgradeEventHandler(OnShipTryLevelUpHandler);
            EconomyManager.Instance.OnShipReset -= new EconomyManager.OnShipResetEventHandler(OnShipResetHandler);
        }

        public override void OnScreenActivate()
        {
            UpdateShipLevel();
        }

        private void OnShipTryLevelUpHandler(bool shipLeveledUp)
        {
            // A try that did not level the ship up changes nothing.
            if (shipLeveledUp)
            {
                _shipLevelAnimator.Play();
                UpdateShipLevel();
            }
        }

        private void OnShipResetHandler(object sender, System.EventArgs e)
        {
            UpdateShipLevel();
        }

        private void UpdateShipLevel()
        {
            // The level is read from UserManager, not from the event, so each refresh shows the
            // current value.
            _shipLevelText.text = UserManager.Instance.Ship.CurrentLevel.ToString();
        }
    }
}
