/*
 * Displays one row of the mission list, bound to either a regular Mission or a
 * TutorialData.Mission. Init must run before anything else. It stores the claim, tutorial-claim
 * and skip callbacks, hooks the claim and skip buttons, collects the row's CocAnimations by type,
 * and caches the transforms. ConfigMissionRow rebinds the row to a mission, sets its text and
 * icons, and draws its progress. Only regular missions are followed afterwards through
 * OnMissionUpdate; tutorial rows change only when configured again. PlayAnimations slides the row
 * horizontally and, given a callback, reports once every animation of that type has finished.
 */
using System.Collections.Generic;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ClashOfClickers.Documents;
using ClashOfClickers.MissionSystem;
using ClashOfClickers.Managers;
using System;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class MissionRowControl : MonoBehaviour
    {
        #region Inspector variables
        [SerializeField]
        private Text _description = null;
        [SerializeField]
        private Text _progressText = null;
        [SerializeField]
        private Image _progressBar = null;
        [SerializeField]
        Sprite _missionInProgressBarSprite = null;
        [SerializeField]
        Sprite _missionCompletedBarSprite = null;
        [SerializeField]
        float _progressBarEmptyAnchorValue = 0;
        [SerializeField]
        float _progressBarFullAnchorValue = 0;
        [SerializeField]
        private Image _missionIcon = null;
        [SerializeField]
        private Image _rewardIcon = null;
        [SerializeField]
        private Text _rewardAmount = null;
        [SerializeField]
        private Text _pointsAmount = null;
        [SerializeField]
        private RectTransform _chestMissionPointsIcon = null;
        [SerializeField]
        private CocButton _claimRewardControlInput = null;
        [SerializeField]
        private ControlInput _skipControlInput = null;
        #endregion

        #region Public Variables
        public IMission GenericMission
        {
            // Returns whichever mission is bound; ConfigMissionRow keeps the other reference null.
            get { return Mission == null ? (IMission)TutorialMission : Mission; }
        }

        public Mission Mission { get; private set; }

        public TutorialData.Mission TutorialMission { get; private set; }

        public RectTransform RectTransform { get; private set; }

        public RectTransform RewardIconTransform { get; private set; }

        public RectTransform ChestPointsTransform
        {
            get { return _chestMissionPointsIcon; }
        }

        public CocButton ClaimRewardButton
        {
            get { return _claimRewardControlInput; }
        }
        #endregion

        #region Controler Variables

        private Action<Mission> _onClaimRewardButtonClickAction;
        private Action<TutorialData.Mission> _onClaimTutorialRewardButtonClickAction;
        private Action<Mission> _onSkipMissionButtonClickAction;

        /// <summary>
        /// Count of animations from the current PlayAnimations call still running; the completion
        /// callback fires when it reaches zero.
        /// </summary>
        int _pendingAnimationsToFinish = 0;
        Action<MissionRowControl> OnAnimationFinishedAction;

        private Dictionary<CocAnimation.AnimationTypes, List<CocAnimation>> _animations;

        private const string ProgressTextFormat = "{0}/{1}";
        #endregion

        #region Public Classes
        public class IconsInfo
        {
            public Sprite RewardIcon;

            public Sprite MissionIcon;
        }
        #endregion

        #region Public Methods
        public void Init(Action<Mission> claimRewardCallback, Action<TutorialData.Mission> claimTutorialRewardCallback, Action<Mission> skipMissionCallback)
        {
            _onClaimRewardButtonClickAction = claimRewardCallback;
            _onClaimTutorialRewardButtonClickAction = claimTutorialRewardCallback;
            _onSkipMissionButtonClickAction = skipMissionCallback;

            _claimRewardControlInput.ControlInput.OnInputClickEvent += OnClaimButtonClickedHandler;
            _skipControlInput.OnInputClickEvent += OnSkipButtonClickedHandler;

            // Animations grouped by type; PlayAnimations and SetHeight work only on this cached
            // map.
            _animations = CocAnimation.GetAnimationsOf(gameObject);

            RectTransform = GetComponent<RectTransform>();

            RewardIconTransform = _rewardIcon.GetComponent<RectTransform>();
        }

        private void OnDestroy()
        {
            _claimRewardControlInput.ControlInput.OnInputClickEvent -= OnClaimButtonClickedHandler;
			_skipControlInput.OnInputClickEvent -= OnSkipButtonClickedHandler;

            if (Mission != null)
            {
                Mission.OnMissionUpdate -= OnMissionUpdateHandler;
            }
        }

        public void ConfigMissionRow(IMission mission, IconsInfo iconsInfo)
        {
            // Detaches from the previously bound mission, so a reused row stops reacting to that
            // mission's updates.
            if (Mission != null)
            {
                Mission.OnMissionUpdate -= OnMissionUpdateHandler;
            }

            // Regular missions push changes through OnMissionUpdate. The other kind is stored
            // without a subscription and is redrawn only by the next ConfigMissionRow call.
            if (mission is Mission)
            {
                Mission = mission as Mission;
                TutorialMission = null;

                Mission.OnMissionUpdate += OnMissionUpdateHandler;
            }
            else
            {
                TutorialMission = mission as TutorialData.Mission;
                Mission = null;
            }

            SetMissionInfo(mission, iconsInfo);
            UpdateMissionProgress(mission);
        }

        public void PlayAnimations(CocAnimation.AnimationTypes animationType, float rowHeight, float startPosition, float finalPosition, Action<MissionRowControl> animationFinishedCallback = null)
        {
            // The row must have an entry for animationType, since the dictionary indexer does not
            // tolerate a missing key.
            List<CocAnimation> animations = _animations[animationType];
            if (animationFinishedCallback != null)
            {
                // For example, with 3 animations the callback runs after the third one finishes,
                // through OnAnimationFinishedHandler.
                _pendingAnimationsToFinish = animations.Count;
                OnAnimationFinishedAction = animationFinishedCallback;
            }
            for (int i = 0; i < animations.Count; ++i)
            {
                // Start and end share the same y, so the row only moves horizontally from
                // startPosition to finalPosition.
                animations[i].PosEnd.y = animations[i].PosStart.y = rowHeight;
                animations[i].PosStart.x = startPosition;
                animations[i].PosEnd.x = finalPosition;
                if (animationFinishedCallback == null)
                {
                    animations[i].Play();
                }
                else
                {
                    animations[i].Play(OnAnimationFinishedHandler);
                }

            }
        }

        /// <summary>
        /// Changes the y of every animation type without playing anything, keeping later slides at
        /// the new row height.
        /// </summary>
        public void SetHeight(float rowHeight)
        {
            foreach (List<CocAnimation> animations in _animations.Values)
            {
                for (int i = 0; i < animations.Count; ++i)
                {
                    animations[i].PosEnd.y = animations[i].PosStart.y = rowHeight;
                }
            }
        }
        #endregion

        #region Private Methods
        private void OnClaimButtonClickedHandler(IControlInput controlInput, PointerEventData eventData)
        {
            // The button goes OFF before dispatching. The bound mission then decides between the
            // regular and tutorial callbacks.
            _claimRewardControlInput.SetState(CocButton.State.OFF);
            if (Mission != null)
            {
                _onClaimRewardButtonClickAction(Mission);
            }
            else
            {
                _onClaimTutorialRewardButtonClickAction(TutorialMission);
            }
        }

        private void OnSkipButtonClickedHandler(IControlInput controlInput, PointerEventData eventData)
        {
            // Tutorial rows pass null here, since Mission is unset for them.
            _onSkipMissionButtonClickAction(Mission);
        }

        private void OnMissionUpdateHandler()
        {
            UpdateMissionProgress(Mission);
        }

        private void OnAnimationFinishedHandler()
        {
            // Pre-decrement: the completion callback runs on the call that brings the count to
            // exactly zero.
            if (--_pendingAnimationsToFinish == 0)
            {
                OnAnimationFinishedAction(this);
            }
        }

        private void SetMissionInfo(IMission mission, IconsInfo iconsInfo)
        {
            _description.text = mission.Description;
            _rewardAmount.text = mission.RewardAmount.ToPrettyString();
            _rewardIcon.sprite = iconsInfo.RewardIcon;
            _missionIcon.sprite = iconsInfo.MissionIcon;

            _pointsAmount.text = mission.ChestMissionPoints.ToString();
        }

        private void UpdateMissionProgress(IMission mission)
        {
            Vector2 vector = _progressBar.rectTransform.offsetMax;
            // Mathf.Lerp clamps progress to 0..1, and the result is negated into the right offset.
            // For example, with empty 300, full 0 and progress 0.25, the lerp gives 225, so
            // offsetMax.x becomes -225 and pulls the bar's right edge in by 225.
            vector.x = -Mathf.Lerp(_progressBarEmptyAnchorValue, _progressBarFullAnchorValue, mission.NormalizedProgress);
            _progressBar.rectTransform.offsetMax = vector;
            _progressText.text = string.Format(ProgressTextFormat, mission.CurrentAmount.ToPrettyString(), mission.TargetAmount.ToPrettyString());
            // Completion swaps the skip button for the claim button and switches the bar to its
            // completed sprite.
            bool completed = mission.CurrentState == Mission.State.Complete;
            _skipControlInput.gameObject.SetActive(!completed);
            _claimRewardControlInput.gameObject.SetActive(completed);
            _progressBar.sprite = completed ? _missionCompletedBarSprite : _missionInProgressBarSprite;
            ChestMission chestMission = Singleton<MissionSystemManager>.Instance.ChestMission;
        }

        #endregion
    }
}
