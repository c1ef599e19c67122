/*
 * Result popup shown after prestige: it displays the souls and orb bonus percent that
 * PopupPrestigeConfirmation saved in its static fields. It offers three ways out, close, skill
 * tree and runes shop, and each one hides the popup. Every hide records the economy notify state
 * and plays a souls feedback animation aimed at the souls graphic. The open menu is closed on hide
 * unless _isMenuOpen is already true.
 */
namespace ClashOfClickers.UI
{
    using ClashOfClickers.Managers;
    using TaldeNor.Audio;
    using TaldeNor.DesignPatterns;
    using TaldeNor.UI;
    using UnityEngine;

    public class PopupPrestigeResult : CocPopup
    {

        #region Editor
        [Header("PRESTIGE RESULT POPUP")]
        [SerializeField] private UnityEngine.UI.Text _orbsBonusText;
        [SerializeField] private UnityEngine.UI.Text _soulsText;
        [SerializeField] private ControlInput _closeButtonControlInput;
        [SerializeField] private ControlInput _skillTreeButtonControlInput;
        [SerializeField] private ControlInput _runesButtonControlInput;
        [SerializeField] private UnityEngine.UI.Graphic _focusOnSouls; 
        #endregion

        #region Fields
        /// <summary>
        /// Only the skill tree and runes handlers set this to true, and they do it after their own
        /// Show(false), so it only affects later hides. No shown code sets it back to false.
        /// </summary>
        private bool _isMenuOpen = false;
        const string OrbBonusImprovementFormat = "+{0}%";
        #endregion

        #region Public Properties
        /// <summary>
        /// Despite its name, this exposes the skill tree button.
        /// </summary>
        public ControlInput OkButtonControlInput => _skillTreeButtonControlInput;
        public ControlInput RunesButtonControlInput => _runesButtonControlInput;
        public UnityEngine.UI.Graphic FocusOnSouls => _focusOnSouls;
        #endregion

        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _closeButtonControlInput.OnInputClickEvent -= this.OnCloseButtonClick;
                _closeButtonControlInput.OnInputClickEvent += this.OnCloseButtonClick;

                _skillTreeButtonControlInput.OnInputClickEvent -= this.OnSkillTreeButtonClick;
                _skillTreeButtonControlInput.OnInputClickEvent += this.OnSkillTreeButtonClick;

                _runesButtonControlInput.OnInputClickEvent -= this.OnRunesButtonClick;
                _runesButtonControlInput.OnInputClickEvent += this.OnRunesButtonClick;
            }
            else
            {
                _closeButtonControlInput.OnInputClickEvent -= this.OnCloseButtonClick;
                _skillTreeButtonControlInput.OnInputClickEvent -= this.OnSkillTreeButtonClick;
                _runesButtonControlInput.OnInputClickEvent -= this.OnRunesButtonClick;
            }
        }

        /// <summary>
        /// On hide, the menu close, the economy notify update and the feedback animation all run
        /// before base.Show.
        /// </summary>
        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
                ConfigurePanelData();
            }
            else
            {
                if (!_isMenuOpen)
                {
                    BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu(true, false);
                }

                Singleton<EconomyManager>.Instance.SetLastEconomyNotify(Singleton<EconomyManager>.Instance.CheckIfPPEconomyChanged);
                FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferSouls, 0, _focusOnSouls.rectTransform);
                FXScreenController.ScreenController.StartFeedbackAnimation();
            }
            base.Show(show, animate);
        }

        /// <summary>
        /// Reads the static values from the confirmation popup. If that popup has not been
        /// configured yet, both texts show zero.
        /// </summary>
        public void ConfigurePanelData()
        {
            _soulsText.text = PopupPrestigeConfirmation.SoulsInLastRagnarok.ToPrettyString();
            _orbsBonusText.text = string.Format(OrbBonusImprovementFormat, PopupPrestigeConfirmation.OrbsInLastRagnarok.ToPrettyString());
        }

        private void OnCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnSkillTreeButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Show(false);
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            // Loads the skill tree screen asynchronously, after this popup has been told to hide.
            ClashOfClickers.Managers.CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderSkillTreeScreenController>(new TaldeNor.UI.ScreenManager.ShowParameters(56));

            _isMenuOpen = true;
        }

        private void OnRunesButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Show(false);
            // Opens the shop on its "Gacha" section.
            Singleton<GameBuilderManager>.Instance.GoToShop("Gacha");
            _isMenuOpen = true;
        }
    }
}
