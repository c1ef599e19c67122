/*
 * Announces that a new hero rarity has been reached, showing the current stage number and the
 * rarity's frame sprite, name and colour. Init clears the user's pending-popup flag and fills
 * these fields once, so the content reflects the stage at Init time rather than at each show. The
 * entry and new-rarity sounds play when controls are enabled. Both buttons close through one
 * shared path; the shop button first calls the HUD menu's OpenOrCloseShopMenu.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
    public class PopupNewRarityUnlocked : CocPopup
    {
        #region INSPECTOR

        [Header("New Rarity Unlocked Popup")]

        [SerializeField]
        private Text _stageReached = null;

        [SerializeField]
        private Image _rarityFrame = null;

        [SerializeField]
        private Text _rarityName = null;

        /// <summary>
        /// Every graphic listed here is tinted with the rarity's card colour.
        /// </summary>
        [SerializeField]
        private Graphic[] _colorRarityDependentGraphics = null;

        [Header("Controls")]

        [SerializeField]
        private ControlInput _shopButton = null;

        [SerializeField]
        private ControlInput _closeButton = null;

        #endregion

        #region  Fields

        private AnimatedScreenController _shopAnimatedScreenController = null;

        #endregion

        #region  MÉTODOS_PÚBLICOS

        public override void Init()
        {
            base.Init();

            // Cleared as soon as the popup initializes, before any button is clicked.
            Singleton<UserManager>.Instance.PendingNewRarityPopup = false;
            
            SetRarityUnlockedInfo();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _shopButton.OnInputClickEvent -= OnShopButtonClick;
                _shopButton.OnInputClickEvent += OnShopButtonClick;

                _closeButton.OnInputClickEvent -= OnCloseButtonClick;
                _closeButton.OnInputClickEvent += OnCloseButtonClick;

                // These sounds are tied to control activation, so they play each time controls are
                // enabled, not on Show.
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioNewRarity);
            }
            else
            {
                _shopButton.OnInputClickEvent -= OnShopButtonClick;
                _closeButton.OnInputClickEvent -= OnCloseButtonClick;
            }
        }

        #endregion

        #region  MÉTODOS_PRIVADOS

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            CloseNewRarityPopup();
        }

        private void OnShopButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            BuilderHUDMenuScreenController.ScreenController.OpenOrCloseShopMenu(false);

            CloseNewRarityPopup();
        }

        private void CloseNewRarityPopup()
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
        }

        private void SetRarityUnlockedInfo()
        {
            // The highest rarity available at the current stage selects the frame, name and colour
            // below.
            int rarity = Singleton<EconomyManager>.Instance.GetMaxRarityAtStage(Singleton<UserManager>.Instance.Stage);

            _stageReached.text = Singleton<UserManager>.Instance.Stage.ToString();
            _rarityFrame.sprite = Singleton<HeroAssetsManager>.Instance.GetFrameSprite(rarity);
            _rarityName.text = Singleton<TextsInGameData>.Instance.GetHeroRarity(rarity);

            Color cardColor = Singleton<HeroAssetsManager>.Instance.GetRarityCardColor(rarity);

            foreach (Graphic raritiDependentGraphic in _colorRarityDependentGraphics)
            {
                raritiDependentGraphic.color = cardColor;
            }
        }

        #endregion
    }
}
