/*
 * Opens showing the result of GameBuilderManager.UnProduceAllUnits(true) in the C1 resource text;
 * the accept button saves player data and closes the popup.
 */
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;

using ClashOfClickers.Managers;

using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class PopupDisband : CocPopup
    {
        #region Inspector variables
        [Header("DISBAND POPUP")]
        [SerializeField]
        private ControlInput _acceptButtonControlInput;
        [SerializeField]
        private Text _resourceC1Text;
        #endregion

        #region Public methods  
        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // The handler is removed before it is added, so repeated activation keeps a single
                // subscription.
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
                _acceptButtonControlInput.OnInputClickEvent += OnAcceptButtonClick;
            }
            else
            {
                _acceptButtonControlInput.OnInputClickEvent -= OnAcceptButtonClick;
            }
        }

        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                // This is recomputed on every open, before base.Show, so the text is current when
                // the popup appears.
                _resourceC1Text.text = GameBuilderManager.Instance.UnProduceAllUnits(true).ToPrettyString();
            }

            base.Show(show, animate);
        }
        #endregion

        #region Private methods
        private void OnAcceptButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            // Player data is saved before the popup closes.
            UserManager.Instance.SavePlayerData();

            Show(false, true);
        } 
        #endregion
    }
}
