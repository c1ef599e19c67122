/*
 * Shows a popup that sends the player to the shop's "Items" section. Its close and go-to-shop
 * buttons have handlers that are attached when the base class enables controls and detached when
 * it disables them. Showing plays the entry sound after the base show.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
	public class PopupMorePotions : CocPopup
	{
        #region INSPECTOR

        [Header("MORE POTIONS POPUP")]

        [SerializeField]
        private ControlInput _closeControlInput = null;

        [SerializeField]
        private ControlInput _goToShopControlInput = null;

        #endregion

        #region  MÉTODOS_PÚBLICOS

        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Detach-then-attach stops a repeated enable from attaching a second copy of each
                // handler.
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

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            base.Show(show, animate, customData);
            // Only showing plays a sound here; hiding through Show(false) is silent, so the close
            // handler plays its own close sound.
            if (show)
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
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
            // The popup is not hidden here; only the shop navigation and the menu-select sound
            // happen.
            Singleton<GameBuilderManager>.Instance.GoToShop("Items");

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        #endregion
    }
}
