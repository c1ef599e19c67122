/*
 * Two-step prestige flow: this popup works out the souls a prestige would grant and the orb bonus
 * gain it would bring, then shows them with a warning or hint chosen by whether prestige is
 * recommended. It stores both values in public static fields, which PopupPrestigeResult reads
 * later. Confirming hides the popup, notifies GameBuilderManager, hides the prestige screen's
 * general panel, starts the prestige animation and resets the crow rewards. The button handlers
 * are attached and detached through OnControlsActivate.
 */
namespace ClashOfClickers.UI
{
    using ClashOfClickers.Managers;
    using TaldeNor.Audio;
    using TaldeNor.DesignPatterns;
    using TaldeNor.UI;
    using TaldeNor.Utils;
    using UnityEngine;
    using UnityEngine.Assertions;

    public class PopupPrestigeConfirmation : CocPopup
    {

        #region Editor
        [Header("PRESTIGE CONFIRMATION POPUP")]
        [SerializeField] private UnityEngine.UI.Text _orbsBonusText;
        [SerializeField] private UnityEngine.UI.Text _soulsText;
        [SerializeField] private RectTransform _warningRectTransform;
        [SerializeField] private UnityEngine.UI.Text _warningText;
        [SerializeField] private ControlInput _cancelButtonControlInput;
        [SerializeField] private ControlInput _acceptButtonControlInput;
        [SerializeField] private GameObject _acceptButtonRecommended;
        [SerializeField] private ControlInput _acceptButtonNotRecommendedControlInput;
        [SerializeField] private GameObject _acceptButtonNotRecommended;
        [SerializeField] private Color _recommendedBonusColor;
        [SerializeField] private Color _notRecommendedBonusColor;
        [SerializeField] private Color _recommendedWarningColor;
        [SerializeField] private Color _notRecommendedWarningColor;
        [SerializeField] private UnityEngine.UI.Graphic _focusOnRewards; 
        #endregion

        #region Fields
        /// <summary>
        /// Written only by ConfigurePanelData. They keep their last values until the popup is shown
        /// again, and read as 0 if it has never been shown.
        /// </summary>
        public static CocDouble OrbsInLastRagnarok = 0;
        public static CocDouble SoulsInLastRagnarok = 0;
        const string OrbBonusImprovementFormat = "+{0}%";

        #endregion

        #region Public Properties

        public ControlInput CancelButtonControlInput => _cancelButtonControlInput;
        public ControlInput AcceptButtonControlInput => _acceptButtonControlInput;
        public UnityEngine.UI.Graphic FocusOnRewards => _focusOnRewards;

        #endregion
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Each handler is removed before it is added, so activating twice in a row still leaves a
        /// single subscription. Both accept buttons, recommended and not recommended, go to the
        /// same OnAcceptButtonClick.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _cancelButtonControlInput.OnInputClickEvent -= this.OnCancelButtonClick;
                _cancelButtonControlInput.OnInputClickEvent += this.OnCancelButtonClick;

                _acceptButtonControlInput.OnInputClickEvent -= this.OnAcceptButtonClick;
                _acceptButtonControlInput.OnInputClickEvent += this.OnAcceptButtonClick;

                _acceptButtonNotRecommendedControlInput.OnInputClickEvent -= this.OnAcceptButtonClick;
                _acceptButtonNotRecommendedControlInput.OnInputClickEvent += this.OnAcceptButtonClick;
            }
            else
            {
                _cancelButtonControlInput.OnInputClickEvent -= this.OnCancelButtonClick;
                _acceptButtonControlInput.OnInputClickEvent -= this.OnAcceptButtonClick;
                _acceptButtonNotRecommendedControlInput.OnInputClickEvent -= this.OnAcceptButtonClick;
            }
        }

        /// <summary>
        /// The panel data is refreshed before base.Show runs, so the texts are up to date when the
        /// popup appears. customData is not passed on to the base.
        /// </summary>
        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                ConfigurePanelData();

                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
            }
            base.Show(show, animate);
        }

        private void OnCancelButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false, true);
        }

        /// <summary>
        /// The popup is hidden first. Then the prestige notification, the hiding of the prestige
        /// screen's general panel, the start animation and the crow reset run in that order.
        /// </summary>
        private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

            Show(false, true);
            Singleton<GameBuilderManager>.Instance.NotifyOnPrestige(this, System.EventArgs.Empty);
            ((BuilderPanelPrestigeScreenView)BuilderPanelPrestigeScreenController.ScreenController.View).PanelGeneral.SetActive(false);
            Singleton<GameBuilderManager>.Instance.NotifyPrestigeStartAnim();
            Singleton<BuilderCrowRewardManager>.Instance.ResetAllCrow();
        }

        #region Methods

        /// <summary>
        /// The gain is the multiplier with the pending souls added to the lifetime points, minus
        /// the current multiplier, scaled to a percent. For example, going from 1.5 to 1.75 gives
        /// 0.25, which becomes 25 and shows as "+25%".
        /// </summary>
        private void ConfigurePanelData()
        {
            CocDouble souls = Singleton<PrestigeManager>.Instance.GetBasePrestigePoints();
            CocDouble orbs = Singleton<EconomyManager>.Instance.CalculatePrestigeMultiplier(souls + Singleton<UserManager>.Instance.LifetimePrestigePoints);
            CocDouble diffOrbs = orbs - Singleton<EconomyManager>.Instance.CalculatePrestigeMultiplier();
            diffOrbs *= 100f;
            bool isPrestigeRecommended = Singleton<PrestigeManager>.Instance.IsPrestigeRecommended();

            _acceptButtonRecommended.SetActive(isPrestigeRecommended);
            _acceptButtonNotRecommended.SetActive(!isPrestigeRecommended);
            // The recommendation picks which accept button is shown, plus the warning text and the
            // colours of both labels.
            if (!isPrestigeRecommended)
            {
                _warningText.text = Singleton<TextsInGameData>.Instance.PRESTIGE_WARNING;
                _warningText.color = _notRecommendedWarningColor;
                _orbsBonusText.color = _notRecommendedBonusColor;
            }
            else
            {
                _warningText.text = Singleton<TextsInGameData>.Instance.PRESTIGE_HINT;
                _warningText.color = _recommendedWarningColor;
                _orbsBonusText.color = _recommendedBonusColor;
            }

            _orbsBonusText.text = string.Format(OrbBonusImprovementFormat, diffOrbs.ToPrettyString());

            _soulsText.text = souls.ToPrettyString();
            // The stored value is the percent difference, not the raw multiplier, so the result
            // popup shows the same "+N%" figure.
            OrbsInLastRagnarok = diffOrbs;
            SoulsInLastRagnarok = souls;
        }

        #endregion

    }
}
