using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
	using Managers;

	/// <summary>
	/// Popup offering the user to send feedback.
	/// </summary>
	public class PopupMail : CocPopup
	{
		#region SERIALIZED_PROPERTIES
		[Header("HERO ASCEND POPUP")]
		[SerializeField]
		private ControlInput _cancelControlInput = null;
		[SerializeField]
		private ControlInput _acceptControlInput = null;
		#endregion // SERIALIZED_PROPERTIES

		#region PUBLIC_METHODS
		/// <summary>
		/// Initialize this popup.
		/// </summary>
		public override void Init()
		{
			base.Init();
		}
		/// <summary>
		/// Handles the controls state non-virtual override.
		/// </summary>
		/// <param name="isEnable"></param>
		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);
			if (isEnable)
			{
				_cancelControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_cancelControlInput.OnInputClickEvent += OnCloseButtonClick;
				_acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
				_acceptControlInput.OnInputClickEvent += OnAcceptButtonClick;
			}
			else
			{
				_cancelControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
			}
		}
		#endregion // PUBLIC_METHODS
		#region PRIVATE_METHODS
		/// <summary>
		/// Event launched when the user clicks on the close button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			Show(false);
			// The rate manager is told about the refusal only after this popup is hidden.
			Singleton<RateManager>.Instance.CloseFeedbackPanel();
		}
		/// <summary>
		/// Event launched when the user clicks on the accept button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			Show(false);
			// Accepting hands over to the rate manager's feedback flow once the popup is hidden.
			Singleton<RateManager>.Instance.Feedback();
		}
		#endregion //PRIVATE_METHODS
	}
}
