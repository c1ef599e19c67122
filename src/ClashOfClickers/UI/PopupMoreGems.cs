/*
 * Shows a popup that sends the player to the shop's "Gems" section. Handlers for the close and
 * go-to-shop buttons follow the base class's control activation: they are attached on enable and
 * detached on disable. Unlike the similar popups, the entry sound is played before the base show
 * runs.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class PopupMoreGems : CocPopup
    {
        #region INSPECTOR

        [Header("MORE GEMS POPUP")]

        [SerializeField]
        private ControlInput _closeControlInput = null;

        [SerializeField]
        private ControlInput _goToShopControlInput = null;

        #endregion

        #region MÉTODOS_PÚBLICOS

        public override void Init()
        {
            base.Init();
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                // A new audio instance is used for the entry sound, while the close path uses
                // PlayAudio.
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            }
            base.Show(show, animate, customData);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Detach-then-attach means repeated activations leave one handler per button
                // instead of stacking copies.
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;

                _goToShopControlInput.OnInputClickEvent -= OnGoToShopButtonClick;
                _goToShopControlInput.OnInputClickEvent += OnGoToShopButtonClick;
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _goToShopControlInput.OnInputClickEvent -= OnGoToShopButtonClick;
            }
        }

        #endregion

        #region  MÉTODOS_PRIVADOS

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false);
        }

        private void OnGoToShopButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Unlike the close handler, this path does not hide the popup; it only navigates and
            // plays the menu-select and buy sounds, each as a new instance.
            Singleton<GameBuilderManager>.Instance.GoToShop("Gems");

			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIBuy);
		}

        #endregion
    }
}
