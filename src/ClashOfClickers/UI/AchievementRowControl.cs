/*
 * Shows one achievement row. Configure binds the row to an achievement, reads its claimed stars
 * from the LeaderboardAchievementsManager singleton, and draws the stars, progress bar, title and
 * description without animation. The claim button calls TryClaimStar. When fewer than three stars
 * are claimed and progress has reached 1, it grants the hard-currency reward, records the claim
 * with the manager, animates the next star, and then marks the row complete or refreshes progress.
 * _activeStars is the row's local copy of the claimed-star count and is also the index of the next
 * star to claim. Awake must run before Configure so the incomplete background color is known.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class AchievementRowControl : MonoBehaviour
    {
        [Header("Background")]
        [SerializeField]
        private Image _background;

        /// <summary>
        /// Captured in Awake and restored by SetComplete(false), so a row reused for an unfinished
        /// achievement loses the completed tint.
        /// </summary>
        private Color _backgroundOriginalColor;
        [SerializeField]
        private Color _backgroundCompletedColor;

        [Header("Stars")]
        [SerializeField]
        private List<Image> _starImages;

        [SerializeField]
        private List<CocAnimation> _starAnimations;

        [SerializeField]
        private List<CocAnimation> _starShineAnimations;
        /// <summary>
        /// Each star list is indexed 0 to 2, so it must hold at least three entries.
        /// </summary>
        private const int _numStars = 3;

        [Header("Info")]
        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _description;

        private LeaderboardAchievementsManager.Achieve _achievement;

        /// <summary>
        /// Claimed stars, 0 to 3, which doubles as the index of the next star to claim.
        /// </summary>
        private int _activeStars;

        [Header("Progress")]
        [SerializeField]
        private GameObject _incompletedObject;

        [SerializeField]
        private Text _completedText;

        [SerializeField]
        private Image _rewardIcon;

        [SerializeField]
        private float _rewardAnimationDelay;

        [SerializeField]
        private Text _reward;

        [SerializeField]
        private ControlInput _claimButton;

        [SerializeField]
        private CocAnimation _claimButtonAnimation;

        [SerializeField]
        private Text _progressText;

        [SerializeField]
        private float _progressBarEmptyAnchorValue = 5000;
        [SerializeField]
        private float _progressBarFullAnchorValue = 21;

        [SerializeField]
        private RectTransform _progressBarRectTransform;

        [SerializeField]
        private Image _progressBarImage;

        [SerializeField]
        private Sprite _progressBarCompleteSprite;

        [SerializeField]
        private Sprite _progressBarIncompleteSprite;

        [SerializeField]
        private CocAnimation _completeTextAnimation;
        
        [SerializeField]
        private CocAnimation _completeShineAnimation;

        [Header("Particles")]
        [SerializeField]
        private float _starParticlesDelay = 0.4f;
        [SerializeField]
        private Vector3 _starParticlesScale = Vector3.one;

        public void Configure(LeaderboardAchievementsManager.Achieve achievement)
        {
            // Removing before adding keeps exactly one handler when Configure is called again on a
            // reused row.
            _claimButton.OnInputClickEvent -= OnClaimButtonClickedHandler;
            _claimButton.OnInputClickEvent += OnClaimButtonClickedHandler;

            _achievement = achievement;

            _activeStars = Singleton<LeaderboardAchievementsManager>.Instance.GetCurrentStars(_achievement);

            // Stars below the claimed count are shown and the rest hidden; with 2 claimed, indices
            // 0 and 1 show and index 2 is hidden.
            for (int i = 0; i < _numStars; ++i)
            {
                SetStar(i, i < _activeStars, false);
            }

            SetComplete(_activeStars >= _numStars, false);
            
            // Progress is refreshed even for complete rows, though SetComplete has already hidden
            // the incomplete section.
            UpdateProgress(false);
            UpdateName();
            UpdateDescription();
        }

        public void PlayFirstTimeAnimations()
        {
            for (int i = 0; i < _numStars; ++i)
            {
                // Only stars that are currently shown (already claimed) get the shine effect.
                if (_starImages[i].gameObject.activeInHierarchy)
                {
                    _starShineAnimations[i].Play(null, true);
                }
            }

            if (_claimButton.gameObject.activeInHierarchy)
            {
                _claimButtonAnimation.Play(null, true);
            }
        }

        private void OnClaimButtonClickedHandler(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            TryClaimStar();
        }

        private void TryClaimStar()
        {
            // Both checks must pass: no claim once all three stars are held, and only when the
            // manager reports progress of at least 1.
            if (_activeStars < _numStars && Singleton<LeaderboardAchievementsManager>.Instance.GetCurrentProgress(_achievement) >= 1.0f)
            {
                // The reward is read before ClaimStar changes the manager's state, so it is the
                // reward of the star being claimed.
                Singleton<GameBuilderManager>.Instance.ModifyResource3Hard(Singleton<LeaderboardAchievementsManager>.Instance.GetReward(_achievement), "Achievements");
                // The gem feedback effect starts from the reward icon after _rewardAnimationDelay
                // seconds.
                StartCoroutine(DelayCoroutine(_rewardAnimationDelay, () => 
                {
                    FXScreenController.ScreenController.ConfigureFeedbackInformation(GlobalConstants.OfferGems, 0, _rewardIcon.rectTransform);
                    FXScreenController.ScreenController.StartFeedbackAnimation(null, null, null, null);
                }));
                // _activeStars is passed before the increment below, so the particles land on the
                // star being claimed.
                StartCoroutine(PlayParticlesOnStar(_activeStars));
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioAchievement, 1.0f, 0.0f, 1.0f);
                Singleton<LeaderboardAchievementsManager>.Instance.ClaimStar(_achievement);

                // The star is shown at the old index and the count incremented afterwards; with 1
                // claimed, star 1 lights and the count becomes 2.
                SetStar(_activeStars, true, true);
                _activeStars++;

                if (_activeStars == _numStars)
                {
                    SetComplete(true, true);
                }
                else
                {
                    // Re-reads progress from the manager after the claim, which also hides the
                    // claim button unless progress is still at least 1.
                    UpdateProgress(true);
                }

                // Once the count reaches three, the description switches to the post-completion
                // text.
                UpdateDescription();
            }
        }

        /// <summary>
        /// Runs the action after the delay; it never runs if the object is deactivated first,
        /// because Unity stops its coroutines.
        /// </summary>
        private IEnumerator DelayCoroutine(float secondsDelay, Action action)
        {
            yield return new WaitForSeconds(secondsDelay);

            action();
        }

        private IEnumerator PlayParticlesOnStar(int star)
        {
            yield return new WaitForSeconds(_starParticlesDelay);

            FXScreenController.ScreenController.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, _starImages[star].rectTransform, _starParticlesScale);
        }

        private void SetStar(int star, bool active, bool animate)
        {
            _starImages[star].gameObject.SetActive(active);

            if (animate)
            {
                _starAnimations[star].Play(null, true);
                _starShineAnimations[star].Play(null, true);
            }
        }

        private void UpdateProgress(bool animate)
        {
            float progress = Singleton<LeaderboardAchievementsManager>.Instance.GetCurrentProgress(_achievement);
            string current = Singleton<LeaderboardAchievementsManager>.Instance.GetCurrentValueString(_achievement);
            string goal = Singleton<LeaderboardAchievementsManager>.Instance.GetGoalValueString(_achievement);

            SetProgress(progress, current, goal, animate);
        }

        /// <summary>
        /// min and max are display strings only; the bar and claim button depend solely on
        /// progress.
        /// </summary>
        private void SetProgress(float progress, string min, string max, bool animate)
        {
            _reward.text = Singleton<LeaderboardAchievementsManager>.Instance.GetReward(_achievement).ToString();

            // Berserker rows show no counter text.
            if (_achievement == LeaderboardAchievementsManager.Achieve.Berserker)
            {
                _progressText.text = string.Empty;
            }
            else
            {
                _progressText.text = min + "/" + max;
            }

            Vector2 anchorMax = _progressBarRectTransform.offsetMax;
            // Progress is clamped to 0..1 and lerped between the two offsets; at 0.5 with the
            // defaults, offsetMax.x = -(5000 + (21 - 5000) * 0.5) = -2510.5.
            anchorMax.x = -Mathf.Lerp(_progressBarEmptyAnchorValue, _progressBarFullAnchorValue, Mathf.Clamp01(progress));
            _progressBarRectTransform.offsetMax = anchorMax;

            // At progress of 1 or more the claim button appears and the bar switches to the
            // complete sprite.
            bool canClaim = (progress >= 1.0f);

            _claimButton.gameObject.SetActive(canClaim);
            
            if (canClaim && animate)
            {
                _claimButtonAnimation.Play(null, true);
            }

            _progressBarImage.sprite = canClaim ? _progressBarCompleteSprite : _progressBarIncompleteSprite;
        }

        private void SetComplete(bool complete, bool animate)
        {
            _incompletedObject.SetActive(!complete);
            _completedText.gameObject.SetActive(complete);
            _background.color = complete ? _backgroundCompletedColor : _backgroundOriginalColor;

            if (complete && animate)
            {
                _completeTextAnimation.Play(null, true);
                _completeShineAnimation.Play(null, true);
            }
        }

        private void UpdateName()
        {
            _title.text = Singleton<TextsInGameData>.Instance.GetAchievementName((int)_achievement);
        }

        private void UpdateDescription()
        {
            string goalValueString = Singleton<LeaderboardAchievementsManager>.Instance.GetGoalValueString(_achievement);

            if (_achievement == LeaderboardAchievementsManager.Achieve.Berserker)
            {
                // For Berserker the goal string is parsed as an integer rarity index and replaced
                // by its name; int.Parse throws if the string is not numeric.
                goalValueString = Singleton<TextsInGameData>.Instance.GetHeroRarity(int.Parse(goalValueString));
            }

            if (_activeStars == _numStars)
            {
                // The localized format string receives the goal value as argument {0}.
                _description.text = string.Format(Singleton<TextsInGameData>.Instance.GetAchievementDescriptionAfter((int)_achievement), goalValueString);
            }
            else
            {
                _description.text = string.Format(Singleton<TextsInGameData>.Instance.GetAchievementDescription((int)_achievement), goalValueString);
            }
        }

        private void Awake()
        {
            _backgroundOriginalColor = _background.color;
        }

        private void Start()
        {
        }

        /// <summary>
        /// Loops forever, configuring ArmyGhosts and then three times filling the bar to half and
        /// full before attempting a claim, with two-second pauses.
        /// </summary>
        private IEnumerator DemoCoroutine()
        {
            float pause = 2.0f;

            while (true)
            {
                Configure(LeaderboardAchievementsManager.Achieve.ArmyGhosts);
                yield return new WaitForSeconds(pause);

                SetProgress(0.5f, "1", "2", true);
                yield return new WaitForSeconds(pause);
                SetProgress(1, "2", "2", true);
                yield return new WaitForSeconds(pause);

                TryClaimStar();
                yield return new WaitForSeconds(pause);
                SetProgress(0.5f, "1", "2", true);
                yield return new WaitForSeconds(pause);
                SetProgress(1, "2", "2", true);
                yield return new WaitForSeconds(pause);

                TryClaimStar();
                yield return new WaitForSeconds(pause);

                SetProgress(0.5f, "1", "2", true);
                yield return new WaitForSeconds(pause);
                SetProgress(1, "2", "2", true);
                yield return new WaitForSeconds(pause);
                TryClaimStar();
                yield return new WaitForSeconds(pause);
            }
        }
    }
}
