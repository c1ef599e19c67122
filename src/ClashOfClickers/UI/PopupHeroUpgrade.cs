using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
	/// <summary>
	/// Confirmation popup for merging heroes; the action itself lives in the hero info screen.
	/// </summary>
	public class PopupHeroUpgrade : CocPopup
	{
		#region SERIALIZED_PROPERTIES
		[Header("HERO UPGRADE POPUP")]
		[SerializeField]
		private ControlInput _closeControlInput = null;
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
				_closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_closeControlInput.OnInputClickEvent += OnCloseButtonClick;
				_acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
				_acceptControlInput.OnInputClickEvent += OnAcceptButtonClick;
			}
			else
			{
				_closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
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
		}
		/// <summary>
		/// Events launched when the user clicks on the accept button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			// Unlike the close button, accepting runs the merge before the popup hides.
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
			BuilderHeroInfoScreenController.ScreenController.ConfirmMerge();
			Show(false);
		}
		#endregion //PRIVATE_METHODS
	}
}
