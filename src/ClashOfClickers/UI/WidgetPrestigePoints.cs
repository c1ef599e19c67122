/*
 * Shows the player's prestige points with a locked or unlocked look. The number is refreshed on
 * screen activation and on each PP economy change, and a change also plays the animator. The look
 * is chosen from entry 0 of AllowBuilderMenu, both on screen activation and whenever
 * OnAllowBuilderMenu fires. Icon, background and text each get one of two inspector-set colours,
 * and the lock image is shown only in the locked state.
 */
using UnityEngine;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class WidgetPrestigePoints : CocWidget
    {
        [SerializeField]
        private Image _prestigePointsIcon;
        public Image PrestigePointsIcon { get { return _prestigePointsIcon; } }

        /// <summary>
        /// Icon, text and background each have a locked and an unlocked colour set in the
        /// inspector. SetPrestigePointsState picks one colour of each pair from the same flag, so
        /// the three always switch together.
        /// </summary>
        [SerializeField]
        private Color _prestigePointsIconLocked;

        [SerializeField]
        private Color _prestigePointsIconUnlocked;

        [SerializeField]
        private Text _prestigePointsText;

        [SerializeField]
        private Color _prestigePointsTextLocked;

        [SerializeField]
        private Color _prestigePointsTextUnlocked;

        [SerializeField]
        private Image _prestigePointsBackground;

        [SerializeField]
        private Color _prestigePointsBackgroundLocked;

        [SerializeField]
        private Color _prestigePointsBackgroundUnlocked;

        /// <summary>
        /// Shown only while the flag read in SetPrestigePointsState is false.
        /// </summary>
        [SerializeField]
        private Image _prestigePointsLock;

        [SerializeField]
        private CocAnimator _prestigePointsAnimator;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Remove-then-add keeps one subscription per event across repeated activation calls.
            GameBuilderManager.Instance.OnAllowBuilderMenu -= new GameBuilderManager.AllowGenerationBuilderMenuHandler(OnAllowBuilderMenuHandler);
            GameBuilderManager.Instance.OnAllowBuilderMenu += new GameBuilderManager.AllowGenerationBuilderMenuHandler(OnAllowBuilderMenuHandler);
            EconomyManager.Instance.OnPPEconomyChange -= new EconomyManager.OnPPEconomyChangeEventHandler(OnEconomyPPChangeHandler);
            EconomyManager.Instance.OnPPEconomyChange += new EconomyManager.OnPPEconomyChangeEventHandler(OnEconomyPPChangeHandler);
        }

        public override void OnControlsDeactivate()
        {
            GameBuilderManager.Instance.OnAllowBuilderMenu -= new GameBuilderManager.AllowGenerationBuilderMenuHandler(OnAllowBuilderMenuHandler);
            EconomyManager.Instance.OnPPEconomyChange -= new EconomyManager.OnPPEconomyChangeEventHandler(OnEconomyPPChangeHandler);
        }

        public override void OnScreenActivate()
        {
            UpdatePrestigePoints();
            SetPrestigePointsState();
        }

        private void OnAllowBuilderMenuHandler(object sender, System.EventArgs e)
        {
            SetPrestigePointsState();
        }

        private void OnEconomyPPChangeHandler(object sender, System.EventArgs e)
        {
            // The text is updated before the animator plays, which is the reverse of the order in
            // the gold and gems widgets.
            UpdatePrestigePoints();
            _prestigePointsAnimator.Play();
        }

        private void UpdatePrestigePoints()
        {
            _prestigePointsText.text = UserManager.Instance.PrestigePoints.ToPrettyString(2);
        }

        private void SetPrestigePointsState()
        {
            // True gives the unlocked colours and a hidden lock image. False gives the locked
            // colours with the lock image visible.
            var isEnabled = UserManager.Instance.AllowBuilderMenu[0];
            _prestigePointsIcon.color = isEnabled ? _prestigePointsIconUnlocked : _prestigePointsIconLocked;
            _prestigePointsBackground.color = isEnabled ? _prestigePointsBackgroundUnlocked : _prestigePointsBackgroundLocked;
            _prestigePointsText.color = isEnabled ? _prestigePointsTextUnlocked : _prestigePointsTextLocked;
            _prestigePointsLock.gameObject.SetActive(!isEnabled);
        }
    }
}
