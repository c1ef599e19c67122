/*
 * A popup with a cancel control and an accept control, attached while controls are active and
 * detached otherwise. Both controls play the panel-close sound and hide the popup. Cancel then
 * calls RateManager.CloseRatingPanel, and accept calls RateManager.Rate.
 */
using UnityEngine;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
    public class PopupRate : CocPopup
    {
        [Header("HERO ASCEND POPUP")]
        #region SERIALIZE_FIELDS
        #pragma warning disable 0108, 0109
        
        [SerializeField]
        ControlInput _cancelControlInput;
        [SerializeField]
        ControlInput _acceptControlInput;

        #pragma warning restore 0108, 0109
        #endregion // SERIALIZE_FIELDS

        public PopupRate() : base () {}
        public override void Init()
        {
            base.Init();
        }

    	/// <summary>
    	/// When enabling, each handler is removed before it is added, so repeated enables keep
    	/// exactly one subscription per control.
    	/// </summary>
    	public override void OnControlsActivate (bool isEnable)
    	{
    		base.OnControlsActivate (isEnable);            

            if (isEnable)
            {
                _cancelControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _cancelControlInput.OnInputClickEvent += OnCloseButtonClick;

                _acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _acceptControlInput.OnInputClickEvent += OnAcceptButtonClick;
            }
            else
            {
                _cancelControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _acceptControlInput.OnInputClickEvent -= OnAcceptButtonClick;
            }
        }

        #region CLICKS
        /// <summary>
        /// The popup is hidden before RateManager is told the rating panel was closed.
        /// </summary>
        void OnCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
            RateManager.Instance.CloseRatingPanel();
        }

        /// <summary>
        /// Hides the popup the same way as cancel, then calls RateManager.Rate in place of
        /// CloseRatingPanel.
        /// </summary>
        void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
            RateManager.Instance.Rate();
        }
        #endregion
    }
}
