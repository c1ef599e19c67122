/*
 * Wires the two inputs of a quit confirmation: cancel hides the popup and accept quits the
 * application, each after playing the panel-close sound. Handlers are subscribed only while the
 * popup's controls are active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Popup that asks the player to confirm if (s)he wants to close the game
    /// </summary>
    public class PopupCloseGame : CocPopup
    {
        #region Serialized Fields
        [Header("Close Game Popup")]
        [SerializeField]
        private ControlInput _cancelControlInput;

        [SerializeField]
        private ControlInput _acceptControlInput;
        #endregion

        #region CocPopup Methods
        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Each handler is removed before it is added, so repeated activation leaves one
                // subscription.
                _cancelControlInput.OnInputClickEvent -= OnContinueGameClick;
                _cancelControlInput.OnInputClickEvent += OnContinueGameClick;

                _acceptControlInput.OnInputClickEvent -= OnCloseGameClick;
                _acceptControlInput.OnInputClickEvent += OnCloseGameClick;
            }
            else
            {
                _cancelControlInput.OnInputClickEvent -= OnContinueGameClick;
                _acceptControlInput.OnInputClickEvent -= OnCloseGameClick;
            }
        }
        #endregion

        #region Auxiliary Methods
        private void OnContinueGameClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnCloseGameClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            // In the Unity editor Application.Quit has no effect, so this path only ends a built
            // player.
            Application.Quit();
        }
        #endregion
    }
}
