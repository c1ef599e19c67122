/*
 * Lets the player pick one of eight game languages and marks the chosen one with a tick image.
 * Init builds the tick array and then syncs the stored language from the localization library's
 * current language. OnControlsActivate attaches or detaches the click handlers. Each language
 * handler calls EnableLanguage, which stores the choice in UserManager, switches the localization
 * library by the enum's integer value, refreshes the builder HUD and moves the tick. Init must run
 * before any handler, because DisableTicks and CheckLanguage read the array it creates.
 */
namespace ClashOfClickers.UI
{
	using System.Diagnostics.CodeAnalysis;
	using ClashOfClickers.Documents;
	using ClashOfClickers.Managers;
	using TaldeNor.Audio;
	using TaldeNor.DesignPatterns;
	using TaldeNor.UI;
	using UnityEngine;
	using UnityEngine.UI;
	/// <summary>
	/// Popup to select the language of the game.
	/// </summary>
	[SuppressMessage("Style", "IDE1006", Justification = "Held over from original code.")]
	public class PopupLanguages : CocPopup
	{
		#region SERIALIZED_PROPERTIES
		[Header("LANGUAGES POPUP")]
		[SerializeField]
		private ControlInput _languagesCloseControlInput = null;

		[SerializeField]
		private ControlInput _languagesEnglishControlInput = null;
		[SerializeField]
		private Text _languagesEnglishText = null;
		[SerializeField]
		private Image _languagesEnglishTick = null;

		[SerializeField]
		private ControlInput _languagesSpanishControlInput = null;
		[SerializeField]
		private Text _languagesSpanishText = null;
		[SerializeField]
		private Image _languagesSpanishTick = null;

		[SerializeField]
		private ControlInput _languagesPortugueseControlInput = null;
		[SerializeField]
		private Text _languagesPortugueseText = null;
		[SerializeField]
		private Image _languagesPortugueseTick = null;

		[SerializeField]
		private ControlInput _languagesFrenchControlInput = null;
		[SerializeField]
		private Text _languagesFrenchText = null;
		[SerializeField]
		private Image _languagesFrenchTick = null;

		[SerializeField]
		private ControlInput _languagesGermanControlInput = null;
		[SerializeField]
		private Text _languagesGermanText = null;
		[SerializeField]
		private Image _languagesGermanTick = null;

		[SerializeField]
		private ControlInput _languagesRussianControlInput = null;
		[SerializeField]
		private Text _languagesRussianText = null;
		[SerializeField]
		private Image _languagesRussianTick = null;

		[SerializeField]
		private ControlInput _languagesChineseControlInput = null;
		[SerializeField]
		private Text _languagesChineseText = null;
		[SerializeField]
		private Image _languagesChineseTick = null;


		[SerializeField]
		private ControlInput _languagesJapaneseControlInput = null;
		[SerializeField]
		private Text _languagesJapaneseText = null;
		[SerializeField]
		private Image _languagesJapaneseTick = null;

		/// <summary>
		/// Stays null until Init runs; iterating a null array in DisableTicks or CheckLanguage
		/// would throw a NullReferenceException.
		/// </summary>
		private Image[] _languageTicks = null;
		#endregion // SERIALIZED_PROPERTIES

		#region PUBLIC_METHODS
		/// <summary>
		/// Initialize this popup.
		/// </summary>
		public override void Init()
		{
			base.Init();
			// CheckLanguage lights the tick at position (int)Language, so this order is assumed to
			// follow the Languages enum's numeric values; for example, a language with value 1
			// lights element 1, the Spanish tick.
			_languageTicks = new Image[] { _languagesEnglishTick, _languagesSpanishTick, _languagesPortugueseTick, _languagesFrenchTick, _languagesGermanTick, _languagesRussianTick , _languagesChineseTick, _languagesJapaneseTick };
			// Runs after the array is built, since it indexes into it.
			CheckLanguage();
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
				// Removing each handler before adding it leaves exactly one subscription, even
				// when controls are enabled several times, so one click never runs a handler
				// twice; removing a handler that was never added does nothing.
				_languagesCloseControlInput.OnInputClickEvent -= OnLanguagesCloseButtonClick;
				_languagesCloseControlInput.OnInputClickEvent += OnLanguagesCloseButtonClick;

				_languagesEnglishControlInput.OnInputClickEvent -= OnLanguagesEnglishButtonClick;
				_languagesEnglishControlInput.OnInputClickEvent += OnLanguagesEnglishButtonClick;

				_languagesSpanishControlInput.OnInputClickEvent -= OnLanguagesSpanishButtonClick;
				_languagesSpanishControlInput.OnInputClickEvent += OnLanguagesSpanishButtonClick;

				_languagesPortugueseControlInput.OnInputClickEvent -= OnLanguagesPortugueseButtonClick;
				_languagesPortugueseControlInput.OnInputClickEvent += OnLanguagesPortugueseButtonClick;

				_languagesFrenchControlInput.OnInputClickEvent -= OnLanguagesFrenchButtonClick;
				_languagesFrenchControlInput.OnInputClickEvent += OnLanguagesFrenchButtonClick;

				_languagesGermanControlInput.OnInputClickEvent -= OnLanguagesGermanButtonClick;
				_languagesGermanControlInput.OnInputClickEvent += OnLanguagesGermanButtonClick;

				_languagesRussianControlInput.OnInputClickEvent -= OnLanguagesRussianButtonClick;
				_languagesRussianControlInput.OnInputClickEvent += OnLanguagesRussianButtonClick;

				_languagesChineseControlInput.OnInputClickEvent -= OnLanguagesChineseButtonClick;
				_languagesChineseControlInput.OnInputClickEvent += OnLanguagesChineseButtonClick;

				_languagesJapaneseControlInput.OnInputClickEvent -= OnLanguagesJapaneseButtonClick;
				_languagesJapaneseControlInput.OnInputClickEvent += OnLanguagesJapaneseButtonClick;
			}
			else
			{
				// With controls off, every handler is detached, so clicks on these inputs do
				// nothing.
				_languagesCloseControlInput.OnInputClickEvent -= OnLanguagesCloseButtonClick;
				_languagesEnglishControlInput.OnInputClickEvent -= OnLanguagesEnglishButtonClick;
				_languagesSpanishControlInput.OnInputClickEvent -= OnLanguagesSpanishButtonClick;
				_languagesPortugueseControlInput.OnInputClickEvent -= OnLanguagesPortugueseButtonClick;
				_languagesFrenchControlInput.OnInputClickEvent -= OnLanguagesFrenchButtonClick;
				_languagesGermanControlInput.OnInputClickEvent -= OnLanguagesGermanButtonClick;
				_languagesRussianControlInput.OnInputClickEvent -= OnLanguagesRussianButtonClick;
				_languagesChineseControlInput.OnInputClickEvent -= OnLanguagesChineseButtonClick;
				_languagesJapaneseControlInput.OnInputClickEvent -= OnLanguagesJapaneseButtonClick;
			}
		} /// <summary>
		  /// Shows or hides this popup
		  /// </summary>
		  /// <param name="show">True or False</param>
		  /// <param name="animate">If show or hide with animation</param>
		  /// <param name="customData">Specific data to pass to the popup</param>
		public override void Show(bool show, bool animate, object customData = null)
		{
			// The sound plays on both show and hide, and customData is not passed on to the base
			// popup.
			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
			base.Show(show, animate);
		}
		#endregion // PUBLIC_METHODS
		#region PRIVATE_METHODS
		/// <summary>
		/// Event launched when the user clicks on the close button.
		/// </summary>
		/// <param name="controlInput"></param>
		/// <param name="eventData"></param>
		private void OnLanguagesCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
			// Both arguments are given because this override has no default values for show and
			// animate.
			Show(false, true);
		}
		/// <summary>
		/// Each language handler passes its own enum value and the tick image that belongs to the
		/// same row.
		/// </summary>
		private void OnLanguagesEnglishButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.English, _languagesEnglishTick);
		}
		private void OnLanguagesSpanishButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.Spanish, _languagesSpanishTick);
		}
		private void OnLanguagesPortugueseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.Portuguese, _languagesPortugueseTick);
		}
		private void OnLanguagesFrenchButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.French, _languagesFrenchTick);
		}
		private void OnLanguagesGermanButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.German, _languagesGermanTick);
		}
		private void OnLanguagesRussianButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.Russian, _languagesRussianTick);
		}
		private void OnLanguagesChineseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.Chinese, _languagesChineseTick);
		}
		private void OnLanguagesJapaneseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			EnableLanguage(Languages.Japanese, _languagesJapaneseTick);
		}

		private void EnableLanguage(Languages language, Image languageTick)
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIUpgradeOrbs);
			// The choice is saved in UserManager before the localization library is switched.
			Singleton<UserManager>.Instance.Language = language;
			// Uses the enum's integer value as an index into GetAllLanguages(true), so that list
			// must be in the same order as Languages; a value of 2 picks the third entry. The
			// index must fall within the list.
			I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.GetAllLanguages(true)[(int)language];
			// Runs after CurrentLanguage has been set, so the HUD update happens under the new
			// language.
			BuilderHUDScreenController.ScreenController.UpdateBalanceSignal();
			// Clearing every tick first and then enabling the chosen one leaves exactly one tick
			// visible; clicking the language that is already active just shows the same tick
			// again.
			DisableTicks();
			languageTick.enabled = true;
		}

		private void DisableTicks()
		{
			foreach(Image tick in _languageTicks)
			{
				tick.enabled = false;
			}
		}

		private void CheckLanguage()
		{
			// The stored language is overwritten with the localization library's current language
			// each time Init runs, so UserManager follows the library rather than the other way
			// round.
			Singleton<UserManager>.Instance.Language = GetCurrentLanguageAsEnum();
			int index = (int)Singleton<UserManager>.Instance.Language;
			for (int i = 0; i < _languageTicks.Length; i++)
			{
				// Only the tick whose position equals the enum value is enabled; a value of 8 or
				// more leaves every tick hidden.
				_languageTicks[i].enabled = index == i;
			}
		}

		private Languages GetCurrentLanguageAsEnum()
		{
			string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
			// Keeps only the text before the first space, so "Chinese (Simplified)" becomes
			// "Chinese".
			currentLanguage = currentLanguage.Split(' ')[0];
			// Enum.Parse here is case-sensitive and throws an ArgumentException when the name does
			// not match a Languages member.
			return (Languages)System.Enum.Parse(typeof(Languages), currentLanguage);
		}
		#endregion //PRIVATE_METHODS
	}
}
