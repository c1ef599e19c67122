/*
 * The crow offering arrives as custom data on opening. Its name comes from TextsInGameData, and
 * its amount from the OfferingInfoFuncs entry for its offer kind, using the ad value and the crow
 * as dealer. Collect asks OfferingManager to give the crow reward paid by AD, plays the feedback
 * animation from the reward icon with the returned info, and closes.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Opened when the crow's rewarded ad closes, with the crow offering as custom data: shows the
    /// ad reward and gives it when the player collects it.
    /// </summary>
    public class PopupCrowAdResult : CocPopup
    {
        #region Serialized Fields
        [Header("CROW AD RESULT POPUP")]
        [SerializeField]
        private Text _rewardDescription;

        [SerializeField]
        private Text _rewardAmount;

        [SerializeField]
        private RectTransform _rewardIconRectTransform;

        [SerializeField]
        private ControlInput _collectControlInput;
        #endregion

        /// <summary>
        /// Used only to build the texts when the popup opens.
        /// </summary>
        private OfferingCrowData _offering;

        #region CocPopup Methods
        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                _offering = (OfferingCrowData)customData;

                _rewardDescription.text = TextsInGameData.Instance.GetOfferingName(_offering.DocOffer.OfferKind, _offering.DocOffer.Subtype);
                // ValAd is the value formatted here, matching the AD payment type used on collect.
                _rewardAmount.text = OfferingManager.Instance.OfferingInfoFuncs[_offering.DocOffer.OfferKind].Invoke(_offering.DocOffer.Subtype, _offering.DocOffer.ValAd, Documents.User.OfferingDealer.Crow);

                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
            }

            // The base popup receives null, not the offering.
            base.Show(show, animate, null);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Unsubscribing first keeps repeated activations from stacking the collect handler.
            _collectControlInput.OnInputClickEvent -= OnCollectClick;

            if (isEnable)
            {
                _collectControlInput.OnInputClickEvent += OnCollectClick;
            }
        }
        #endregion

        #region Auxiliary Methods
        private void OnCollectClick(IControlInput controlInput, PointerEventData eventData)
        {
            OfferingManager.RewardInfo rewardInfo = OfferingManager.Instance.GiveCrowReward(Documents.User.OfferPaymentType.AD);

            // The RewardInfo returned by GiveCrowReward drives the animation, which starts at the
            // reward icon's rect.
            FXScreenController.ScreenController.StartFeedbackAnimation(_rewardIconRectTransform, null, null, rewardInfo);
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.CrowReward);

            Show(false, true);
        }
        #endregion
    }
}
