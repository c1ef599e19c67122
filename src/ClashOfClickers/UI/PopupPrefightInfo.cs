/*
 * Shows a pre-fight information popup with a single close button. Show plays the entry sound when
 * opening and the close sound when hiding, so every hide through Show is audible, including the
 * one from the close button. The button handler is attached while controls are enabled.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;

using UnityEngine;
using UnityEngine.EventSystems;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class PopupPrefightInfo : CocPopup
    {
		#region INSPECTOR

		[Header("Prefight Info")]

		[SerializeField]
		private ControlInput _closeControlInput = null;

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
			    Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            }
            else
            {
			    Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelClose);
            }

			base.Show(show, animate, customData);
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			if (isEnable)
			{
				// Detaching before attaching keeps one handler even after repeated enables.
				_closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_closeControlInput.OnInputClickEvent += OnCloseButtonClick;
			}
			else
			{
				_closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
			}
		}

		#endregion

		#region MÉTODOS_PRIVADOS

		private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			Show(false);
		}

		#endregion
	}
}
