using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Shows the stage the player fights next; the top bar sets it through UpdateStage after a
    /// battle, a prestige or a fast forward.
    /// </summary>
    public class WidgetStage : CocWidget
    {
        [SerializeField]
        private Text _stageText;

        [SerializeField]
        private CocAnimator _stageAnimator;

        public override void OnScreenLoaded()
        {
        }

        public override void OnControlsActivate()
        {
        }

        public override void OnControlsDeactivate()
        {
        }

        public override void OnScreenActivate()
        {
            UpdateStage(UserManager.Instance.Stage, false);
        }

        public void UpdateStage(int stage, bool animate)
        {
            _stageText.text = stage.ToString();
            if (animate)
            {
                _stageAnimator.Play();
            }
        }
    }
}
