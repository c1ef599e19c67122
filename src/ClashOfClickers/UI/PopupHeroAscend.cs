using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
	using static Documents.User;
	using Managers;

	/// <summary>
	/// Confirmation popup for raising a hero's rarity; the hero shown is passed in as customData.
	/// </summary>
	public class PopupHeroAscend : CocPopup
	{
		#region SERIALIZED_PROPERTIES
		[Header("HERO ASCEND POPUP")]
		[SerializeField]
		private ControlInput _closeControlInput = null;
		[SerializeField]
		private ControlInput _acceptControlInput = null;
		#endregion // SERIALIZED_PROPERTIES

		#region PRIVATE_VARIABLES
		/// <summary>
		/// The data of the hero that we are seeing.
		/// </summary>
		private HeroData _heroData;
		#endregion // PRIVATE_VARIABLES

		#region PROPERTIES
		public ControlInput CloseControlInput
		{
			get
			{
				return _closeControlInput;
			}
		}
		public ControlInput AcceptControlInput
		{
			get
			{
				return _acceptControlInput;
			}
		}
		#endregion // PROPERTIES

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
		/// <summary>
		/// Shows or hides this popup
		/// </summary>
		/// <param name="show">True or False</param>
		/// <param name="animate">If show or hide with animation</param>
		/// <param name="customData">Specific data to pass to the popup</param>
		public override void Show(bool show = true, bool animate = true, object customData = null)
		{
			if (show)
			{
				// The hero data is stored before base.Show runs, and the base receives null
				// instead of customData.
				_heroData = (HeroData)customData;
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
			}
			base.Show(show, animate, null);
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
		/// Event launched when the user clicks on the ok button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			// The rarity change runs first, then the hero list card is redrawn so it shows the new
			// rarity.
			BuilderHeroInfoScreenController.ScreenController.ConfirmRarityUp();
			// The hero list screen may not be loaded, so its card refresh is skipped in that case.
			if (CocScreenManager.Instance.IsScreenLoaded<BuilderPanelHeroesScreenController>())
			{
				CocScreenManager.Instance.GetScreen<BuilderPanelHeroesScreenController>().RefreshCardView(_heroData.Id);
			}
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
			Show(false);
		}
		#endregion //PRIVATE_METHODS
	}
}
