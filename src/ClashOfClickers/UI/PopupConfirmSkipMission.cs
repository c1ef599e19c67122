/*
 * Opening keeps the mission that was passed in and shows the global skip price. Accept reads the
 * price once, checks the hard-currency balance, and then either spends the gems and asks
 * MissionSystemManager to skip the mission, or plays the disabled sound and opens the buy-gems
 * popup. Cancel only closes the popup.
 */
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;

using ClashOfClickers.Managers;
using ClashOfClickers.MissionSystem;

using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Confirmation popup for skipping a mission: shows the gem price and, on accept, pays it and
    /// has the mission replaced; without the gems it opens the buy-gems popup.
    /// </summary>
    public class PopupConfirmSkipMission : CocPopup
    {
        #region Inspector variables
        [Header("CONFIRM SKIP MISSION POPUP")]
        [SerializeField]
        private ControlInput _acceptButtonControlInput;
        [SerializeField]
        private ControlInput _cancelButtonControlInput;
        [SerializeField]
        private Text _priceText;
        #endregion

        /// <summary>
        /// Source label sent with the gem spend.
        /// </summary>
        private const string SkipMissionSource = "SkipMission";

        /// <summary>
        /// Set on each opening and read by accept; it is not cleared when the popup closes.
        /// </summary>
        private Mission _mission;

        #region Public methods
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Removing before adding keeps a second activation from subscribing the handler
                // twice.
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _acceptButtonControlInput.OnInputClickEvent += OnAcceptButtonClick;

                _cancelButtonControlInput.OnInputClickEvent -= OnCancelButtonClick;
                _cancelButtonControlInput.OnInputClickEvent += OnCancelButtonClick;
            }
            else
            {
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _cancelButtonControlInput.OnInputClickEvent -= OnCancelButtonClick;
            }
        }

        /// <summary>
        /// customData is the mission to skip.
        /// </summary>
        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                // A customData that is not a Mission makes this cast throw; a null passes through
                // as null.
                _mission = (Mission)customData;
                _priceText.text = EconomyManager.GlobalParameters.SkippMissionPrice.ToPrettyString();
            }

            // customData is not forwarded to the base popup.
            base.Show(show, animate);
        }
        #endregion

        #region Private methods
        private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The price is read once, so the check, the charge and the buy-gems request all use
            // the same value.
            CocDouble price = EconomyManager.GlobalParameters.SkippMissionPrice;

            // A balance exactly equal to the price is enough.
            if (UserManager.Instance.Resource3Hard >= price)
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
                // The gems are charged as a negative update, before the skip is requested.
                Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-price, SkipMissionSource);
                Singleton<MissionSystemManager>.Instance.SkipMission(_mission);

                Show(false, true);
            }
            else
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
                // This popup is not closed on this path.
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, price);
            }
        }

        private void OnCancelButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }
        #endregion
    }
}
