/*
 * Shows a popup that offers the player a way into the shop's "Items" section, with a close button
 * and a go-to-shop button. Click handlers are attached when the base class enables controls and
 * detached when it disables them. Showing plays the entry sound after the base show runs, and
 * closing plays the close sound. The shop button hides the popup without animation before
 * navigating.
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
	public class PopupMoreApples : CocPopup
	{
        #region INSPECTOR

        [Header("MORE APPLES POPUP")]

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
                // Removing before adding keeps one copy of each handler attached if activation
                // runs twice in a row; removing a handler that is not attached has no effect.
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
            // Hidden without animation so the popup disappears at once while the shop opens.
            Show(false, false);
            Singleton<GameBuilderManager>.Instance.GoToShop("Items");

            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

		#endregion
	}
}
