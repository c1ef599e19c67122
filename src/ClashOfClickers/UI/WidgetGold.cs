/*
 * Same layout as the gems widget, but for Resource2. A button opens the "Gold" shop. The text is
 * refreshed on screen activation and on every C2 economy change, and a change also plays the text
 * animator. The button's enabled state follows entry 0 of AllowFremiumBar and is re-read when
 * OnAllowFremiumBar fires. All three subscriptions live only between OnControlsActivate and
 * OnControlsDeactivate.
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
    public class WidgetGold : CocWidget
    {
        [SerializeField]
        private Image _goldIcon;
        public Image GoldIcon { get { return _goldIcon; } }
        
        [SerializeField]
        private Text _goldText;

        [SerializeField]
        private CocAnimator _goldTextAnimator;

        [SerializeField]
        private ControlInput _moreGoldControlInput;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
            // Unsubscribing first makes a second OnControlsActivate call harmless, since it leaves
            // one handler per event instead of two.
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            GameBuilderManager.Instance.OnAllowFremiumBar += new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            EconomyManager.Instance.OnC2EconomyChange -= new EconomyManager.OnC2EconomyChangeEventHandler(OnEconomyC2ChangeHandler);
            EconomyManager.Instance.OnC2EconomyChange += new EconomyManager.OnC2EconomyChangeEventHandler(OnEconomyC2ChangeHandler);
            _moreGoldControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnMoreGoldClick);
            _moreGoldControlInput.OnInputClickEvent += new OnInputClickDelegate(OnMoreGoldClick);
        }

        public override void OnControlsDeactivate()
        {
            GameBuilderManager.Instance.OnAllowFremiumBar -= new GameBuilderManager.AllowFremiumBarHandler(OnAllowFremiumBarHandler);
            EconomyManager.Instance.OnC2EconomyChange -= new EconomyManager.OnC2EconomyChangeEventHandler(OnEconomyC2ChangeHandler);
            _moreGoldControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnMoreGoldClick);
        }

        public override void OnScreenActivate()
        {
            UpdateGold();
            SetButtonEnabled();
        }

        private void OnMoreGoldClick(IControlInput controlInput, PointerEventData eventData)
        {
            // A click during a game transition skips shop navigation, but the menu sound plays
            // either way.
            if (!GameBuilderManager.Instance.IsGameInTransition()) {
                GameBuilderManager.Instance.GoToShop("Gold");
            }
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        private void OnAllowFremiumBarHandler(object sender, System.EventArgs e)
        {
            SetButtonEnabled();
        }

        private void OnEconomyC2ChangeHandler(object sender, System.EventArgs e)
        {
            // The animator is started before the text changes. Both run in the same call, so the
            // new value is shown for the whole animation.
            _goldTextAnimator.Play();
            UpdateGold();
        }

        private void UpdateGold()
        {
            _goldText.text = UserManager.Instance.Resource2.ToPrettyString(2);
        }

        private void SetButtonEnabled()
        {
            // Reads entry 0 of AllowFremiumBar. A false value disables the gold purchase button
            // until the next OnAllowFremiumBar event or screen activation.
            _moreGoldControlInput.Enabled = UserManager.Instance.AllowFremiumBar[0];
        }
    }
}
