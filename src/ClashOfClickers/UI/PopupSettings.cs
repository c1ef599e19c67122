/*
 * Drives the settings popup: it mirrors the user's sound, music and notification flags as button
 * colours and cross icons, and sends the other buttons to social, mail, rating, leaderboard and
 * language features. Init reads the flags from UserManager and picks Facebook or Weibo by
 * language. OnControlsActivate attaches or detaches every click handler as the popup's controls
 * are enabled or disabled. Each toggle handler writes the new flag back to UserManager, adjusts
 * AudioManager volume where relevant, and then repaints its button. Opening the languages popup
 * registers a close callback, so the social buttons are refreshed after the user picks a language.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaldeNor.UI;

using ClashOfClickers.Managers;
using ClashOfClickers.Documents;
using PluginsTemplate.Managers;



namespace ClashOfClickers.UI {
	public class PopupSettings : CocPopup {
	

		#region serialize fields
		[Header("SETTINGS POPUP")]
		[SerializeField] 
		private ControlInput 		_settingsCloseControlInput 				= null;
		[SerializeField] 
		private ControlInput 		_settingsSoundControlInput 				= null;
		[Header("Sound")]
		[SerializeField]
		private Image 				_settingsSoundImage						= null;
		[SerializeField]
		private Image 				_settingsSoundIcon						= null;
		[SerializeField]
		private Image 				_settingsSoundCross						= null;

		[Header("Music")]
		[SerializeField] 
		private ControlInput 		_settingsMusicControlInput 				= null;
		[SerializeField]
		private Image 				_settingsMusicImage						= null;
		[SerializeField]
		private Image 				_settingsMusicIcon						= null;
		[SerializeField]
		private Image 				_settingsMusicCross						= null;

		[Header("Notifications")]
		[SerializeField] 
		private ControlInput 		_settingsNotificationControlInput	 	= null;
		[SerializeField]
		private Image 				_settingsNotificationImage				= null;
		[SerializeField]
		private Image 				_settingsNotificationIcon				= null;
		[SerializeField]
		private Image 				_settingsNotificationCross				= null;

		[Header("Language")]
		[SerializeField] 
		private ControlInput 		_settingsLanguageControlInput 			= null;

		[Header("RateUs")]
		[SerializeField] 
		private ControlInput 		_settingsRateUsControlInput 			= null;

		[Header("Mail")]
		[SerializeField] 
		private ControlInput 		_settingsMailControlInput 				= null;

		[Header("Leaderboards")]
		[SerializeField] 
		private ControlInput 		_settingsLeaderboardControlInput 		= null;
		[SerializeField] 
		private Text 				_settingsLeaderboardText 				= null;

		[Header("Facebook")]
		[SerializeField]
		private string 				_facebookName							= null;
		[SerializeField] 
		private ControlInput 		_settingsFacebookControlInput 			= null;

		[Header("Twitter")]
		[SerializeField] 
		private ControlInput 		_settingsTwitterControlInput 			= null;

		[Header("Google Plus")]
		[SerializeField] 
		private ControlInput 		_settingsGooglePlusControlInput 		= null;
		[SerializeField] 
		private Text 				_settingsGooglePlusText 				= null;

		[Header("Weibo")]
		[SerializeField]		
		string						_weiboName								= null;
		[SerializeField] 
		private ControlInput 		_settingsWeiboControlInput 				= null;
		[SerializeField]		
		Text						_weiboFacebookText						= null;


		/// <summary>
		/// Colours shared by the sound, music and notification toggles: every image of a toggle
		/// gets the on colour while the option is enabled and the off colour while it is disabled.
		/// </summary>
		[Space(10.0f)]
		[SerializeField]
		Color						_settingsColorOn;
		[SerializeField] 
		Color						_settingsColorOff;

		#endregion

		#region public methods


		/// <summary>
		/// Runs the base setup and then paints the three toggles from the current UserManager
		/// flags, so the popup shows the stored state before any click. The social buttons are set
		/// last, from the stored language.
		/// </summary>
		public override void Init() {
			base.Init ();
			SetAudioButton(Singleton<UserManager>.Instance.SoundOn);
			SetMusicButton(Singleton<UserManager>.Instance.MusicOn);
			SetNotificationsButton(Singleton<UserManager>.Instance.NotificationOn);
			UpdateLocalization();
		}


		/// <summary>
		/// Single entry point for language-dependent refreshes, used both by Init and when the
		/// languages popup closes.
		/// </summary>
		private void UpdateLocalization()
		{
			SetSocialNetworksBasedOnLocalization();
		}


		/// <summary>
		/// Exactly one of the Facebook and Weibo buttons stays active: Chinese shows Weibo, and
		/// every other language shows Facebook. The shared label takes the matching serialized
		/// name, so for Chinese it reads _weiboName.
		/// </summary>
		private void SetSocialNetworksBasedOnLocalization()
		{
			Languages localization = Singleton<UserManager>.Instance.Language;
			bool isChinese = (localization == Languages.Chinese);

			// use facebook if language is not chinese
			_settingsFacebookControlInput.gameObject.SetActive( !isChinese );
			_settingsWeiboControlInput.gameObject.SetActive( isChinese );
			
			// show text baed on language
			_weiboFacebookText.text = (isChinese) ? _weiboName : _facebookName;
		}


		/// <summary>
		/// Each handler is removed before it is added. Enabling twice in a row therefore leaves one
		/// subscription, so one click never runs a handler twice. Disabling only removes the
		/// handlers.
		/// </summary>
		public override void OnControlsActivate(bool isEnable){
			base.OnControlsActivate(isEnable);
			if (isEnable) {
				_settingsCloseControlInput.OnInputClickEvent		-= OnSettingsCloseButtonClick;
				_settingsCloseControlInput.OnInputClickEvent		+= OnSettingsCloseButtonClick;

				_settingsSoundControlInput.OnInputClickEvent		-= OnSettingsSoundButtonClick;
				_settingsSoundControlInput.OnInputClickEvent		+= OnSettingsSoundButtonClick;

				_settingsMusicControlInput.OnInputClickEvent		-= OnSettingsMusicButtonClick;
				_settingsMusicControlInput.OnInputClickEvent		+= OnSettingsMusicButtonClick;

				_settingsNotificationControlInput.OnInputClickEvent	-= OnSettingsNotificationButtonClick;
				_settingsNotificationControlInput.OnInputClickEvent	+= OnSettingsNotificationButtonClick;
				
				_settingsRateUsControlInput.OnInputClickEvent		-= OnSettingsRateUsButtonClick;
				_settingsRateUsControlInput.OnInputClickEvent		+= OnSettingsRateUsButtonClick;

				_settingsLanguageControlInput.OnInputClickEvent		-= OnSettingsLanguageButtonClick;
				_settingsLanguageControlInput.OnInputClickEvent		+= OnSettingsLanguageButtonClick;

				_settingsMailControlInput.OnInputClickEvent			-= OnSettingsMailButtonClick;
				_settingsMailControlInput.OnInputClickEvent			+= OnSettingsMailButtonClick;

				_settingsLeaderboardControlInput.OnInputClickEvent	-= OnSettingsLeaderboardButtonClick;
				_settingsLeaderboardControlInput.OnInputClickEvent	+= OnSettingsLeaderboardButtonClick;

				_settingsTwitterControlInput.OnInputClickEvent		-= OnSettingsTwitterButtonClick;
				_settingsTwitterControlInput.OnInputClickEvent		+= OnSettingsTwitterButtonClick;

				_settingsFacebookControlInput.OnInputClickEvent		-= OnSettingsFacebookButtonClick;
				_settingsFacebookControlInput.OnInputClickEvent		+= OnSettingsFacebookButtonClick;

				_settingsWeiboControlInput.OnInputClickEvent		-= OnSettingsWeiboButtonClick;
				_settingsWeiboControlInput.OnInputClickEvent		+= OnSettingsWeiboButtonClick;

				_settingsGooglePlusControlInput.OnInputClickEvent	-= OnSettingsGooglePlusButtonClick;
				_settingsGooglePlusControlInput.OnInputClickEvent	+= OnSettingsGooglePlusButtonClick;
			} else {
				_settingsCloseControlInput.OnInputClickEvent		-= OnSettingsCloseButtonClick;
				_settingsSoundControlInput.OnInputClickEvent		-= OnSettingsSoundButtonClick;
				_settingsMusicControlInput.OnInputClickEvent		-= OnSettingsMusicButtonClick;
				_settingsNotificationControlInput.OnInputClickEvent	-= OnSettingsNotificationButtonClick;
				_settingsRateUsControlInput.OnInputClickEvent		-= OnSettingsRateUsButtonClick;
				_settingsLanguageControlInput.OnInputClickEvent		-= OnSettingsLanguageButtonClick;
				_settingsMailControlInput.OnInputClickEvent			-= OnSettingsMailButtonClick;
				_settingsLeaderboardControlInput.OnInputClickEvent	-= OnSettingsLeaderboardButtonClick;
				_settingsFacebookControlInput.OnInputClickEvent		-= OnSettingsFacebookButtonClick;
				_settingsTwitterControlInput.OnInputClickEvent		-= OnSettingsTwitterButtonClick;
				_settingsGooglePlusControlInput.OnInputClickEvent	-= OnSettingsGooglePlusButtonClick;
			}
		}
		

		/// <summary>
		/// The select-menu sound plays on every call, whether showing or hiding. The panel-enter
		/// sound is added only when showing. customData is not passed to the base call.
		/// </summary>
		public override void Show(bool show, bool animate, object customData = null) {
			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
			base.Show(show, animate);
			if (show) {
				Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
			}
		}

		/// <summary>
		/// Callback for the languages popup's close event. The social buttons are refreshed only
		/// when the sender is a PopupLanguages. The handler then removes itself from that sender,
		/// so it does not fire on a later close unless it is registered again.
		/// </summary>
		private void CloseLangagesHandler(CocPopup sender)
		{
			if (sender is PopupLanguages)
			{
				UpdateLocalization();
			}

			sender.OnClosePopup -= CloseLangagesHandler;
		}



		#endregion

		#region private and protected methods


		/// <summary>
		/// Plays the close sound and hides the popup through this class's Show, which also plays
		/// the select-menu sound.
		/// </summary>
		private void OnSettingsCloseButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

			// close popup
			Show(false, true);	

			// close campaign and show on normal screens
		    if ( !Singleton<GameBuilderManager>.Instance.IsModeNormal() )
		    {
		        // Outside normal game mode, the popups screen is closed and shown again right
		        // away, so the screen is rebuilt after the settings popup goes away.
		        CocScreenManager.Instance.CloseScreen(PopupsScreenController.ScreenController, null, 0f);
		        CocScreenManager.Instance.ShowScreen(PopupsScreenController.ScreenController, new ScreenManager.ShowParameters(75));
		    }
		}

		/// <summary>
		/// Flips the sound flag. Turning it on plays the click sound, sets SoundOn, then restores
		/// effects volume to 1. Turning it off mutes effects volume to 0 with no click sound. The
		/// button is repainted from the stored flag, not from a local value.
		/// </summary>
		private void OnSettingsSoundButtonClick(IControlInput controlInput, PointerEventData eventData) {
			if (!Singleton<UserManager>.Instance.SoundOn) {
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
				Singleton<UserManager>.Instance.SoundOn = true;	
				Singleton<AudioManager>.Instance.VolumeSoundFX = 1f;			
			}
			else {
				Singleton<UserManager>.Instance.SoundOn = false;		
				Singleton<AudioManager>.Instance.VolumeSoundFX = 0f;		
			}
			SetAudioButton(Singleton<UserManager>.Instance.SoundOn);
		}

		/// <summary>
		/// Same pattern as the sound toggle, applied to MusicOn and the music volume: on sets
		/// volume 1 after a click sound, off sets volume 0 silently.
		/// </summary>
		private void OnSettingsMusicButtonClick(IControlInput controlInput, PointerEventData eventData) {
			if (!Singleton<UserManager>.Instance.MusicOn) {
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);	
				Singleton<UserManager>.Instance.MusicOn = true;	
				Singleton<AudioManager>.Instance.VolumeMusic = 1f;			
			}
			else {
				Singleton<UserManager>.Instance.MusicOn = false;		
				Singleton<AudioManager>.Instance.VolumeMusic = 0f;		
			}
			SetMusicButton(Singleton<UserManager>.Instance.MusicOn);
		}

		/// <summary>
		/// The click sound plays on both directions here. The flag is simply negated in
		/// UserManager, with no audio volume involved.
		/// </summary>
		private void OnSettingsNotificationButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<UserManager>.Instance.NotificationOn = !Singleton<UserManager>.Instance.NotificationOn;

			SetNotificationsButton(Singleton<UserManager>.Instance.NotificationOn);
		}

		/// <summary>
		/// Passes false to the SocialManager rate-us prompt after the click sound.
		/// </summary>
		private void OnSettingsRateUsButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<SocialManager>.Instance.ShowRateUs(false);
		}

		/// <summary>
		/// Shows the languages popup and hooks CloseLangagesHandler to its close event. The
		/// remove-then-add keeps repeated clicks from stacking several callbacks on the same popup
		/// instance.
		/// </summary>
		private void OnSettingsLanguageButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			
			// find popup, set delegate, and show
			CocPopup popUp =  PopupsScreenController.GetAndShowPopup(PopupsScreenController.LanguagesPopup);
			popUp.OnClosePopup -= CloseLangagesHandler;
			popUp.OnClosePopup += CloseLangagesHandler;
		}

		/// <summary>
		/// Unlike most buttons, the mail and leaderboard buttons play no click sound before handing
		/// off to their manager.
		/// </summary>
		private void OnSettingsMailButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<SocialManager>.Instance.ShowMail();
		}

		private void OnSettingsLeaderboardButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<LeaderboardAchievementsManager>.Instance.ShowAchievements();
		}


		/// <summary>
		/// The Facebook and Weibo buttons are mutually exclusive by language, but each keeps its
		/// own handler.
		/// </summary>
		private void OnSettingsFacebookButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<SocialManager>.Instance.ShowFacebook();
		}

		private void OnSettingsWeiboButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<SocialManager>.Instance.ShowWeibo();
		}

		private void OnSettingsTwitterButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<SocialManager>.Instance.ShowTwitter();
		}

		private void OnSettingsGooglePlusButtonClick(IControlInput controlInput, PointerEventData eventData) {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);				
			Singleton<SocialManager>.Instance.ShowGoogle();
		}


		/// <summary>
		/// Example: isEnabled false paints the background, the icon and the cross with
		/// _settingsColorOff and activates the cross. isEnabled true paints them with
		/// _settingsColorOn and hides the cross.
		/// </summary>
		private void SetAudioButton(bool isEnabled) {
			_settingsSoundImage.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsSoundIcon.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsSoundCross.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;

			_settingsSoundCross.gameObject.SetActive(!isEnabled);
		}

		private void SetMusicButton(bool isEnabled) {
			_settingsMusicImage.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsMusicIcon.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsMusicCross.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;

			_settingsMusicCross.gameObject.SetActive(!isEnabled);
		}

		private void SetNotificationsButton(bool isEnabled) {
			_settingsNotificationImage.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsNotificationIcon.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;
			_settingsNotificationCross.color = (!isEnabled) ? _settingsColorOff : _settingsColorOn;

			_settingsNotificationCross.gameObject.SetActive(!isEnabled);
		}

		/// <summary>
		/// When the leaderboard button is inactive, moves the notification button to x = 0 in its
		/// anchored space and keeps its y.
		/// </summary>
		private void CenterNotificationButtonPosition() {
			if (!_settingsLeaderboardControlInput.gameObject.activeSelf) {
				RectTransform rect = _settingsNotificationControlInput.GetComponent<RectTransform>();
				rect.anchoredPosition = new Vector2(0f, rect.anchoredPosition.y);
			}
		}


		#endregion
	}

}
