/*
 * Shows the result of a fast-forward: a stage counter climbs from the current stage to the target
 * stage, then the reward title, the reward amount and icon, and a continue prompt appear one after
 * another with scale tweens. Show(true) loads the config, hides the reveal elements and starts two
 * coroutines: IncreaseStage runs the reveal and UpdateFx spins the glow. Show(false) only closes
 * the popup once IncreaseStage has set _animFinished. When it does close, it starts the screen
 * feedback animation from the reward icon.
 */
using System.Collections;
using static ClashOfClickers.UI.FXScreenController;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using Easing = TaldeNor.UI.TweenManager.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class PopupResultFastForward : CocPopup
    {
        #region Inspector Serialized Variables
        [SerializeField]
        private Text _currentStageText;
        
        [SerializeField]
        private Graphic _rewardTextTitleText;
        
        [SerializeField]
        private Graphic _rewardText;
        
        [SerializeField]
        private Graphic _rewardIcon;
        
        [SerializeField]
        private Graphic _continueText;

        [Header("RESULT FAST FORWARD POPUP")]
        [SerializeField]
        protected float _showRewardTitleScaleDuration = 0.5f;
        
        [SerializeField]
        protected float _showRewardTitleScaleDelayAfterCounter = 0.5f;
        
        [SerializeField]
        protected Easing _showRewardTitleScaleEasing = Easing.EaseOutElastic;

        [SerializeField]
        protected float _showRewardScaleDuration = 0.5f;

        [SerializeField]
        protected float _showRewardScaleDelayAfterRewardTitle = 0.5f;
        
        [SerializeField]
        protected Easing _showRewardScaleEasing = Easing.EaseOutElastic;

        [SerializeField]
        protected float _showContinueScaleDuration = 0.5f;

        [SerializeField]
        protected float _showContinueScaleDelayAfterReward = 1f;
        
        [SerializeField]
        protected Easing _showContinueScaleEasing = Easing.EaseOutElastic;

        [SerializeField]
        protected float _deltaRotationGlow = 0.1f;

        [SerializeField]
        private Transform _glowFlash;
        #endregion
        /// <summary>
        /// Reset to false on every show and set to true only at the end of IncreaseStage, so a
        /// close request during the reveal is ignored.
        /// </summary>
        private bool _animFinished;
        /// <summary>
        /// These three fields keep their values between shows, so a show without a valid config
        /// reuses the previous data.
        /// </summary>
        private CocDouble _reward;
        private int _currentStage;
        private int _targetStage;
        public class PopupResultFastForwardConfig
        {
            public CocDouble Reward;
            public int CurrentStage;
            public int TargetStage;

            public PopupResultFastForwardConfig(CocDouble reward, int currentStage, int targetStage)
            {
                Reward = reward;
                CurrentStage = currentStage;
                TargetStage = targetStage;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if(isEnable)
            {
            }
        }

        public override void Show(bool show, bool animate, object customData = null)
        {
            if (show)
            {
                // The "as" cast yields null for any other type, and then the values already held
                // are shown unchanged.
                PopupResultFastForwardConfig config = customData as PopupResultFastForwardConfig;
                if (config != null)
                {
                    SetData(config);
                }

                _currentStageText.text = _currentStage.ToString();

                _rewardTextTitleText.gameObject.SetActive(false);

                // The amount is written while the element is still hidden, and this requires a
                // Text component on the same object as the _rewardText Graphic.
                _rewardText.GetComponent<Text>().text = _reward.ToPrettyString(2);
                _rewardText.gameObject.SetActive(false);
                _rewardIcon.gameObject.SetActive(false);
                _continueText.gameObject.SetActive(false);

                _animFinished = false;

                base.Show(show, animate);

                StartCoroutine(IncreaseStage());
                StartCoroutine(UpdateFx());
            }
            else
            {
                // Until the reveal sequence has finished, a hide request does nothing and the
                // popup stays open.
                if (_animFinished)
                {
                    EconomyManager.Instance.SetLastEconomyNotify(EconomyManager.Instance.CheckIfC2EconomyChanged);

                    // The reward icon's rect transform is passed as the anchor for the feedback
                    // animation.
                    FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferGold, 0, _rewardIcon.rectTransform);
                    FXScreenController.ScreenController.StartFeedbackAnimation();

                    base.Show(show, animate);
                }
            }
        }

        IEnumerator UpdateFx()
        {
            // The loop stops once the glow or any parent becomes inactive, for example after the
            // popup is hidden. The rotation is per frame, not scaled by time, so 0.1 degrees at 60
            // fps gives 6 degrees per second.
            while (_glowFlash.gameObject.activeInHierarchy)
            {
                _glowFlash.Rotate(new Vector3(0, 0, _deltaRotationGlow));

                yield return null;
            }
        }

        IEnumerator IncreaseStage()
        {
            int stage = _currentStage;
            // The counter advances one stage per rendered frame, so going from 3 to 10 takes 7
            // frames.
            while(stage < _targetStage)
            {
                stage++;
                _currentStageText.text = stage.ToString();

                yield return null;
            }
            // This sets the target explicitly, which covers the case where the target is not above
            // the current stage and the loop never runs.
            _currentStageText.text = _targetStage.ToString();

            // wait before show reward title
            yield return new WaitForSeconds(_showRewardTitleScaleDelayAfterCounter);

            _rewardTextTitleText.gameObject.SetActive(true);

            // Any running scale tween on the element is stopped first, so an earlier show's tween
            // can't fight the new one.
            TweenManager.Instance.TryStopScaleCurve(_rewardTextTitleText);
            TweenManager.Instance.NewScaleCurve(_rewardTextTitleText, Vector3.zero, Vector3.one, _showRewardTitleScaleDuration, _showRewardTitleScaleEasing);

            yield return new WaitForSeconds(_showRewardScaleDelayAfterRewardTitle);

            _rewardText.gameObject.SetActive(true);
            TweenManager.Instance.TryStopScaleCurve(_rewardText);
            TweenManager.Instance.NewScaleCurve(_rewardText, Vector3.zero, Vector3.one, _showRewardScaleDuration, _showRewardScaleEasing);

            // The icon uses the same duration and easing as the amount text, so the two pop in
            // together.
            _rewardIcon.gameObject.SetActive(true);
            TweenManager.Instance.TryStopScaleCurve(_rewardIcon);
            TweenManager.Instance.NewScaleCurve(_rewardIcon, Vector3.zero, Vector3.one, _showRewardScaleDuration, _showRewardScaleEasing);

            yield return new WaitForSeconds(_showContinueScaleDelayAfterReward);

            _continueText.gameObject.SetActive(true);
            TweenManager.Instance.TryStopScaleCurve(_continueText);
            TweenManager.Instance.NewScaleCurve(_continueText, Vector3.zero, Vector3.one, _showContinueScaleDuration, _showContinueScaleEasing);


            // This is set once the continue tween has started, not when it completes, so closing
            // becomes possible as the prompt begins to appear.
            _animFinished = true;
        }

        private void SetData(PopupResultFastForwardConfig config)
        {
            _reward = config.Reward;
            _currentStage = config.CurrentStage;
            _targetStage = config.TargetStage;
        }
    }
}
