namespace ClashOfClickers.UI
{
	using static ClashOfClickers.Documents.User;
	using ClashOfClickers.Managers;
	using TaldeNor.Audio;
	using TaldeNor.DesignPatterns;
	using TaldeNor.UI;
	using UnityEngine;
	using UnityEngine.UI;
	/// <summary>
	/// Popup to heal a hero using life potions.
	/// </summary>
	public class PopupHealHero : CocPopup
	{
		#region SERIALIZED_PRIVATE_PROPERTIES
		[Header("HEAL HERO POPUP")]
		[SerializeField]
		private ControlInput _closeControlInput = null;
		[SerializeField]
		private ControlInput _useSmallPotionButton = null;
		[SerializeField]
		private ControlInput _useBigPotionButton = null;
		[SerializeField]
		private PrefabInstantiator _heroCardInstantiator = null;

		[SerializeField]
		private Text _amountSmallPotions = null;
		[SerializeField]
		private Text _amountBigPotions = null;

		[SerializeField]
		private string _healPercentTextFormat = "";
		[SerializeField]
		private Text _healPercentSmallPotion = null;
		[SerializeField]
		private Text _healPercentBigPotion = null;

		[SerializeField]
		Graphic _focusOnHero = null;

		[SerializeField]
		Graphic _focusOnHeal = null;
		#endregion//SERIALIZED_PRIVATE_PROPERTIES

		#region PRIVATE_MEMBERS
		/// <summary>
		/// Component hero card display.
		/// </summary>
		private HeroCardControl _heroCard;
		/// <summary>
		/// The data of the hero that we are seeing.
		/// </summary>
		private ClashOfClickers.Documents.User.HeroData _heroData;
		#endregion// PRIVATE_MEMBERS

		/// <summary>
		/// Exposed with the focus graphics below so other code can point at these controls, for
		/// example to highlight them.
		/// </summary>
		public ControlInput UseSmallPotionButton
		{
			get
			{
				return _useSmallPotionButton;
			}
		}

		public ControlInput UseBigPotionButton
		{
			get
			{
				return _useBigPotionButton;
			}
		}

		public Graphic FocusOnHero
		{
			get
			{
				return _focusOnHero;
			}
		}

		public Graphic FocusOnHeal
		{
			get
			{
				return _focusOnHeal;
			}
		}

		#region PUBLIC_METHODS
		/// <summary>
		/// Initialize this popup.
		/// </summary>
		public override void Init()
		{
			base.Init();
			// The hero card is created only once; later Init calls reuse it and leave the heal
			// labels as they are.
			if (_heroCard == null)
			{
				_heroCard = _heroCardInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
				// The labels show fixed 100 and 25 values through the serialized format; with a
				// format of "{0}%" they read "100%" and "25%".
				_healPercentBigPotion.text = string.Format(_healPercentTextFormat, 100f.ToString());
				_healPercentSmallPotion.text = string.Format(_healPercentTextFormat, 25f.ToString());
			}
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
				_useSmallPotionButton.OnInputClickEvent -= OnUseSmallPotionButtonClick;
				_useSmallPotionButton.OnInputClickEvent += OnUseSmallPotionButtonClick;
				_useBigPotionButton.OnInputClickEvent -= OnUseBigPotionButtonClick;
				_useBigPotionButton.OnInputClickEvent += OnUseBigPotionButtonClick;
				// The card's full-life-bar event closes this popup, so it follows the same
				// add-once, remove-on-disable rule as the buttons.
				_heroCard.OnLifeBarCompletelyFilled -= OnLifeBarCompletelyFilled;
				_heroCard.OnLifeBarCompletelyFilled += OnLifeBarCompletelyFilled;
			}
			else
			{
				_closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_useSmallPotionButton.OnInputClickEvent -= OnUseSmallPotionButtonClick;
				_useBigPotionButton.OnInputClickEvent -= OnUseBigPotionButtonClick;
				_heroCard.OnLifeBarCompletelyFilled -= OnLifeBarCompletelyFilled;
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
			base.Show(show, animate);
			if (show)
			{
				// Showing requires customData to be a HeroData; any other object fails this cast,
				// and null fails on the next line when Id is read.
				_heroData = (HeroData)customData;
				_heroCard.Configure(_heroData.Id, _heroData, showLifeBar: true);
				UpdatePotionsInventory();
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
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
		/// Event launched when the user clicks on the small potion button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnUseSmallPotionButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			TryGivePotionToHero(UserManager.LifePotionType.SMALL);
		}
		/// <summary>
		/// Event launched when the user clicks on the big potion button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnUseBigPotionButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			// The big potion button spends the MEDIUM potion type; no other type is used by this
			// popup.
			TryGivePotionToHero(UserManager.LifePotionType.MEDIUM);
		}

		/// <summary>
		/// The popup closes itself once the heal animation has filled the bar.
		/// </summary>
		private void OnLifeBarCompletelyFilled()
		{
			Show(false);
		}

		private void UpdatePotionsInventory()
		{
			_amountSmallPotions.text = Singleton<UserManager>.Instance.LifePotionS.ToString();
			_amountBigPotions.text = Singleton<UserManager>.Instance.LifePotionM.ToString(); ;
		}

		private void TryGivePotionToHero(UserManager.LifePotionType lifePotionType)
		{
			// A potion is spent only while Hp is below 1; the && stops UseLifePotion from being
			// called for a hero already at full life.
			if (_heroData.Hp < 1 && Singleton<HeroesManager>.Instance.UseLifePotion(_heroData.Id, lifePotionType))
			{
				UpdatePotionsInventory();
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioMead);
				_heroCard.PlayLifeBarHealFeedback();
				// The hero info panel is refreshed only while it is visible so its displayed
				// health matches the healed hero.
				if (Singleton<ScreenManager>.Instance.IsScreenVisible<BuilderHeroInfoScreenController>())
				{
					BuilderHeroInfoScreenController.ScreenController.RefreshPanel();
				}
			}
			else
			{
				// An injured hero reaching this branch means the potion could not be used, so the
				// player is offered more potions; a hero at full life only gets the disabled
				// sound.
				if (_heroData.Hp < 1)
				{
					PopupsScreenController.GetAndShowPopup(PopupsScreenController.MorePotionsPopup);
				}
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
			}
		}
		#endregion //PRIVATE_METHODS
	}
}
