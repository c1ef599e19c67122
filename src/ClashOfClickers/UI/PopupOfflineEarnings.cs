/*
 * Shows the earnings gathered while the player was away and lets them be claimed normally or
 * doubled through a rewarded ad. Show fills in the base, booster, total and doubled figures. The
 * accept button grants the earnings at once. The double button only starts the ad; the doubled
 * grant happens in the ad's close callback, which is subscribed only while controls are enabled.
 * Each grant generates the earnings, saves player data, plays the feedback animation from the
 * claimed figure and hides the popup.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using ClashOfClickers.Documents;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class PopupOfflineEarnings : CocPopup
    {
        #region INSPECTOR

        [Header("OFFLINE EARNINGS POPUP")]

        [SerializeField]
        private ControlInput _acceptButtonControlInput = null;

        [SerializeField]
        private ControlInput _acceptDoubleButtonControlInput = null;

        [SerializeField]
        private Text _resourceC1Text = null;

        [SerializeField]
        private Text _boosterResourceC1Text = null;

        [SerializeField]
        private Text _totalC1Text = null;

        [SerializeField]
        private Text _doubleC1Text = null;

        [SerializeField]
        private Image _boosterResourceBackground = null;

        /// <summary>
        /// Background colours for the booster figure: the active colour when an offline-earnings
        /// booster bonus is above zero, the normal colour otherwise.
        /// </summary>
        [SerializeField]
        private Color _boosterResourceBackgroundNormalColor;

        [SerializeField]
        private Color _boosterResourceBackgroundActiveColor;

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
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _acceptButtonControlInput.OnInputClickEvent += OnAcceptButtonClick;

                _acceptDoubleButtonControlInput.OnInputClickEvent -= OnAcceptDoubleButtonClick;
                _acceptDoubleButtonControlInput.OnInputClickEvent += OnAcceptDoubleButtonClick;

                // The rewarded ad's close callback is attached together with the buttons, and
                // remove-then-add keeps a single copy. Because it is detached on disable, an ad
                // that closes after controls are disabled grants nothing through this popup.
                Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.OfflineOrbsId, AdType.Rewarded).OnClose -= OnPlayAdCallback;
                Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.OfflineOrbsId, AdType.Rewarded).OnClose += OnPlayAdCallback;
            }
            else
            {
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _acceptDoubleButtonControlInput.OnInputClickEvent -= OnAcceptDoubleButtonClick;

                Singleton<AdsManager>.Instance.GetCallbacks(Singleton<AdsManager>.Instance.OfflineOrbsId, AdType.Rewarded).OnClose -= OnPlayAdCallback;
            }
        }

        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                // Any bonus value above 0 counts as an active booster; with no booster, the
                // booster line shows a fixed text instead of a number.
                bool isBoosterActive = Singleton<BoosterManager>.Instance.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings) > 0f;

                _resourceC1Text.text = Singleton<GameBuilderManager>.Instance.GetOfflineC1EarningsWithoutBoosters().ToPrettyString();

                _boosterResourceBackground.color = isBoosterActive ? _boosterResourceBackgroundActiveColor : _boosterResourceBackgroundNormalColor;
                _boosterResourceC1Text.text = isBoosterActive ? Singleton<GameBuilderManager>.Instance.GetBoosterOfflineC1Earnings().ToPrettyString() : Singleton<TextsInGameData>.Instance.OFFLINE_EARNINGS_NO_BOOSTER;

                _totalC1Text.text = Singleton<GameBuilderManager>.Instance.GetOfflineC1Earnings().ToPrettyString();

                // The doubled figure is the total times 2, e.g. 350 becomes 700.
                _doubleC1Text.text = (Singleton<GameBuilderManager>.Instance.GetOfflineC1Earnings() * 2).ToPrettyString();
            }

            // customData is not forwarded to the base show.
            base.Show(show, animate);
        }

        #endregion

        #region  MÉTODOS_PRIVADOS

        private void OnAcceptButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            GiveAndCloseOfflineEarnings();
        }

        private void OnAcceptDoubleButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
			// The ad is shown, then another is fetched for the next use; no earnings are given
			// here, only when OnPlayAdCallback runs.
			Singleton<AdsManager>.Instance.Show(Singleton<AdsManager>.Instance.OfflineOrbsId, AdType.Rewarded);
			Singleton<AdsManager>.Instance.Fetch(Singleton<AdsManager>.Instance.OfflineOrbsId, AdType.Rewarded);
		}
		
		private void GiveAndCloseOfflineEarnings(bool doubleEarnings = false)
        {
                Singleton<GameBuilderManager>.Instance.GenerateOfflineEarnings(doubleEarnings);
                // Player data is saved right after the earnings are generated and before the popup
                // closes.
                Singleton<UserManager>.Instance.SavePlayerData();
                // The feedback animation starts from the text the player accepted: the total for a
                // normal claim, the doubled figure for an ad claim.
                CloseOfflineEarnings(!doubleEarnings ? _totalC1Text.rectTransform : _doubleC1Text.rectTransform);

        }

		private void CloseOfflineEarnings(RectTransform initialRectTransform)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

			FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferOrbs, 0);
            FXScreenController.ScreenController.StartFeedbackAnimation(initialRectTransform);

            Show(false, true);
        }

        private void OnPlayAdCallback()
        {
            GiveAndCloseOfflineEarnings(true);
        }
        #endregion
    }
}
