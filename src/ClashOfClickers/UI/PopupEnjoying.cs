namespace ClashOfClickers.UI
{
	using TaldeNor.Audio;
	using TaldeNor.DesignPatterns;
	using TaldeNor.UI;
	using UnityEngine;

	/// <summary>
	/// Popup asking the user whether they are enjoying the game.
	/// </summary>
	public class PopupEnjoying : CocPopup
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
				// Removing before adding keeps exactly one subscription, so enabling the controls
				// twice never makes one click fire the handler twice.
				_cancelControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_cancelControlInput.OnInputClickEvent += OnCloseButtonClick;
				_acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
				_acceptControlInput.OnInputClickEvent += OnAcceptButtonClick;
			}
			else
			{
				// Handlers are dropped when controls are disabled, so clicks during hide
				// animations or while another popup owns input do nothing.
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
			// Both answers play the close sound and hide this popup before opening the next one,
			// so only one of the pair is on screen at a time.
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			Show(false);
			// A "no" answer routes the player to the feedback popup instead of the rating popup.
			PopupsScreenController.GetAndShowPopup(PopupsScreenController.MailPopup);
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
			// A "yes" answer routes the player to the rating popup.
			PopupsScreenController.GetAndShowPopup(PopupsScreenController.RatePopup);
		}
		#endregion //PRIVATE_METHODS
	}
}
