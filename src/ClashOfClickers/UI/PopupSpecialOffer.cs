/*
 * Shows the currently running special offer. The offer document is captured at Start so it can be
 * matched against purchase events. Each Show first checks that EventManager still has a running
 * offer: if so, it counts the display and reports it to analytics, otherwise it hides straight
 * away. While the controls are active, a close click or a purchase event for the same offer closes
 * the popup through a shared path that plays the close sound.
 */
using ClashOfClickers.Data;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class PopupSpecialOffer : CocPopup
    {
        #region serialize fields

        [Header("SPECIAL OFFER PACK POPUP")]
        [SerializeField] private ControlInput _closeControlInput = null;
        [SerializeField] private ShopSpecialOfferCellControl _specialOffer = null;


        #endregion

        #region private members

        /// <summary>
        /// The offer document this popup was built for. It is compared with == against purchased
        /// offers, so purchases of other offers leave the popup open.
        /// </summary>
        DocSpecialOffer _offerDoc = null;

        #endregion

        #region Monobehaviour callbacks

        /// <summary>
        /// Plays the enter sound and configures the cell from EventManager.RunningOffer, which is
        /// assumed to be non-null at this point.
        /// </summary>
        void Start()
        {
            // sound popup enter
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            
            _offerDoc = Singleton<EventManager>.Instance.RunningOffer.Doc;
            _specialOffer.Configure(Singleton<EventManager>.Instance.RunningOffer);
        }

        #endregion

        #region public methods

        public override void Init()
        {
            base.Init();
        }


        /// <summary>
        /// Example: if RunningOffer is null when show is true, the call re-enters as Show(false,
        /// false). That hides without animation through the else branch, and no shown-count or
        /// analytics event is recorded.
        /// </summary>
        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                // first check if offer is still available. Offer might have expired while popup was showing
                if (Singleton<EventManager>.Instance.RunningOffer != null)
                {
                    // update some data in the runningOffer helpful for analytics, when sending the popup "offer closed" event 
                    Singleton<EventManager>.Instance.RunningOffer.Data.PopupShownTimes++;
                    Singleton<AnalyticsManager>.Instance.SendEventPopupOffer(Singleton<EventManager>.Instance.RunningOffer);

                    base.Show(show, animate, customData); 
                }
                else
                {
                    Show(false, false); // skip animation
                }
            }
            else
            {
                base.Show(show, animate, customData);
            }
        }


        /// <summary>
        /// Subscribes to both the close button and PurchasesManager's offer-given event only while
        /// controls are enabled. Removing before adding keeps a single subscription each.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);
            if (isEnable)
            {
                _closeControlInput.OnInputClickEvent                -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent                += OnCloseButtonClick;

                Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven -= OnSpecialOfferGivenHandler;
                Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven += OnSpecialOfferGivenHandler;
            }
            else
            {
                _closeControlInput.OnInputClickEvent                -= OnCloseButtonClick;
                Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven -= OnSpecialOfferGivenHandler;
            }
        }


        #endregion

        #region event handlers

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            ClosePopup();
        }


        private void OnSpecialOfferGivenHandler (PurchasesManager purchaseManager, DocSpecialOffer offer)
        {
            // if the special offer opened on this popup was bought, then close the popup
            if (offer == _offerDoc)
            {
                ClosePopup();
            }
        }

        #endregion

        #region private and protected methods

        /// <summary>
        /// Shared close path for the button and the purchase event: the close sound plays, then the
        /// popup hides with animation.
        /// </summary>
        private void ClosePopup()
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            // close
            Show(false, true);
        }

        #endregion

    }
}
