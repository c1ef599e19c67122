/*
 * Shows the player's Resource3Hard count and a button that opens the "Gems" shop.
 * OnControlsActivate subscribes to hard-currency changes, AllowFremiumBar changes and the button's
 * clicks, and OnControlsDeactivate removes all three. OnScreenActivate sets the text and the
 * button state once, because the events only report later changes. A currency change plays the
 * text animator and then rewrites the text.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class WidgetGems : CocWidget
    {
        [SerializeField]
        private Image _gemsIcon;
        public Image GemsIcon { get { return _gemsIcon; } }
        
        [SerializeField]
        private Text _gemsText;

        [SerializeField]
        private CocAnimator _gemsTextAnimator;

        [SerializeField]
        private ControlInput _moreGemsControlInput;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Each subscription is removed before it is added, so repeated activation never
            // attaches a handler twice.
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            GameBuilderManager.Instance.OnAllowFremiumBar += new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            EconomyManager.Instance.OnHCEconomyChange -= new EconomyManager.OnHCEconomyChangeEventHandler(OnEconomyHCChangeHandler);
            EconomyManager.Instance.OnHCEconomyChange += new EconomyManager.OnHCEconomyChangeEventHandler(OnEconomyHCChangeHandler);
            _moreGemsControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnMoreGemsClick);
            _moreGemsControlInput.OnInputClickEvent += new OnInputClickDelegate(OnMoreGemsClick);
        }

        public override void OnControlsDeactivate()
        {
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            EconomyManager.Instance.OnHCEconomyChange -= new EconomyManager.OnHCEconomyChangeEventHandler(OnEconomyHCChangeHandler);
            _moreGemsControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnMoreGemsClick);
        }

        public override void OnScreenActivate()
        {
            UpdateGems();
            SetButtonEnabled();
        }

        private void OnMoreGemsClick(IControlInput controlInput, PointerEventData eventData)
        {
            // While the game is in transition the shop is not opened, but the click sound still
            // plays in both cases.
            if (!GameBuilderManager.Instance.IsGameInTransition()) {
                GameBuilderManager.Instance.GoToShop("Gems");
            }
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        private void OnAllowFremiumBarHandler(object sender, System.EventArgs e)
        {
            SetButtonEnabled();
        }

        private void OnEconomyHCChangeHandler(object sender, System.EventArgs e)
        {
            _gemsTextAnimator.Play();
            UpdateGems();
        }

        private void UpdateGems()
        {
            // ToPrettyString(2) is the same formatting the gold, orbs and prestige widgets use.
            _gemsText.text = UserManager.Instance.Resource3Hard.ToPrettyString(2);
        }

        private void SetButtonEnabled()
        {
            // The button's enabled flag comes from entry 1 of AllowFremiumBar. The gold widget
            // reads entry 0 and the settings widget reads entry 2.
            _moreGemsControlInput.Enabled = UserManager.Instance.AllowFremiumBar[1];
        }
    }
}
