/*
 * Popup shown while a purchase is pending: showing it plays the panel-enter sound as a new audio
 * instance, and it passes customData through to the base. It subscribes to no controls.
 */
namespace ClashOfClickers.UI
{
    using TaldeNor.Audio;
    using TaldeNor.DesignPatterns;
    using TaldeNor.UI;

    public class PopupPurchaseWait : CocPopup
    {
        public override void Init()
        {
            base.Init();
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            }

            base.Show(show, animate, customData);
        }

        /// <summary>
        /// Only the base activation runs, since the enable branch is empty.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
            }
        }

        private void OnCloseButtonClick()
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }
    }
}
