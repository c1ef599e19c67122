/*
 * Plays the ascend reveal, moving from the previous rank to the current one. Init wires up the
 * continue input, which starts disabled, and creates the hero card. Configure fills every visual
 * with previous-rank values. ActivateScreen sets the background colours and sorting orders, then
 * starts the animator and two coroutines that run side by side. One coroutine swaps rarity visuals
 * to the current rank after two delays. The other counts up each skill's percentage gain in turn
 * and then enables continue. Tapping continue stops the coroutines and the count sound, then calls
 * the controller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaldeNor.UI;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;

namespace ClashOfClickers.UI
{
	public class BuilderHeroAscendScreenView : ScreenView
	{
        [Serializable]
        private class RarityRibbon
        {
            [SerializeField]
            private Image _ribbon;
            [SerializeField]
            private Text _text;

            public void Configure(int rarity)
            {
                _text.text = TaldeNor.DesignPatterns.Singleton<TextsInGameData>.Instance.GetHeroRarity(rarity);
            }
        }

        [Header("Skills")]

        [SerializeField]
        private GameObject _skillPanel;
        [SerializeField]
        private HeroSkillInfoControl[] _skillControls;
        [SerializeField]
        private Text[] _skillImprovementLabels;
        
        [Header("Rarity Change Assets")]

        [SerializeField]
        private Text _rarityText;
        [SerializeField]
        private Image _previousRarityGlow;
        [SerializeField]
        private Image _currentRarityGlow;
        /// <summary>
        /// The per-rarity colour arrays are indexed by Rank and need an entry for every rank that
        /// can appear.
        /// </summary>
        [SerializeField]
        private Color[] _glowColorPerRarity;
        [SerializeField]
        private CocAnimation _backgroundAnimation;
        [SerializeField]
        private Color[] _backgroundColorPerRarity;
        [SerializeField]
        private ParticleSystem _rarityParticleSystem;
        [SerializeField]
        private Color[] _particleColorPerRarity;

        [Header("Animations")]
        [SerializeField]
        private CocAnimator _ascendAnimator;

        [SerializeField]
        private GameObject[] _heroCardMaskSprites;
        [SerializeField]
        private float _timeToStartRarityChangeAnimation;
        [SerializeField]
        private float _waitTimeToChangeHeroFrame;

        [SerializeField]
        private float _timeToStartSkillsUpgradeAnimation;
        [SerializeField]
        private float _skillUpgradeAnimationDuration;
        /// <summary>
        /// When true, skill controls show the previous rank and switch to the current rank as each
        /// count finishes. When false, they show the current rank from the start.
        /// </summary>
        [SerializeField]
        private bool _updateSkillDescriptionWhenCountingUp;

        [Header("Controls")]
        [SerializeField]
        private PrefabInstantiator _cardHeroControlInstantiator;
        [SerializeField]
        private ControlInput _continueControlInput;

        [Header("Particles and Canvas")]
        [SerializeField]
        private Renderer[] _particleRenderers;
        [SerializeField]
        private Canvas[] _particleFrontCanvas;

        private HeroCardControl _heroCard;

        private HeroData _currentHero;
        private HeroData _previousHero;
        private DocHero _heroData;

        private Action _playerTappedContinueCallback;

        /// <summary>
        /// For example, 12 formats as "+12%".
        /// </summary>
        private const string SkillImprovementFormat = "+{0}%";
        
        public void Init(Action playerTappedContinueCallaback)
        {
            // Continue stays disabled until the skill count-up finishes.
            _continueControlInput.Enabled = false;
            _continueControlInput.OnInputClickEvent += OnContinueButtonClickedHandler;

            _playerTappedContinueCallback = playerTappedContinueCallaback;

            // The card is created once per screen load, and Configure reuses it.
            _heroCard = _cardHeroControlInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
        }

        public void Configure(HeroData currentHero, HeroData previousHero, DocHero heroData)
        {
            _currentHero = currentHero;

            _previousHero = previousHero;
            _heroData = heroData;

            // The card starts as the previous hero and is swapped to the current hero in
            // ChangeRarityAnimation.
            _heroCard.Configure(previousHero.Id, previousHero, null, null, null, null, null, null, null, 1, false, null, false);

            _previousRarityGlow.color = _glowColorPerRarity[_previousHero.Rank];
            _currentRarityGlow.color = _glowColorPerRarity[_currentHero.Rank];

            _rarityText.text = TaldeNor.DesignPatterns.Singleton<TextsInGameData>.Instance.GetHeroRarity(_previousHero.Rank);

            int skillRank = _updateSkillDescriptionWhenCountingUp ? _previousHero.Rank : _currentHero.Rank;
            for (int iSkill = 0; iSkill < _skillControls.Length; iSkill++)
            {
                _skillControls[iSkill].Configure((HeroesManager.SkillType)_heroData.GetSkillType(iSkill), _heroData.GetSkillId(iSkill), skillRank);
                // Labels reset to "+0%" so each showing counts up from zero.
                _skillImprovementLabels[iSkill].text = string.Format(SkillImprovementFormat, 0);
            }

            // Resetting here makes each activation replay the animator from the start.
            _ascendAnimator.StopAndReset(null);

            ParticleSystem.MainModule mainSettings = _rarityParticleSystem.main;
            mainSettings.startColor = _particleColorPerRarity[_previousHero.Rank];
        }

        public void ActivateScreen()
        {
            UpdateBackgroundColor();
            SetSortingOrders();

            StartAnimation();
        }

        private void OnAscendAnimationFinishedHandler()
        {
            _continueControlInput.Enabled = true;
        }

        private void OnContinueButtonClickedHandler(IControlInput controlInput, PointerEventData eventData)
        {
            _continueControlInput.Enabled = false;
            // Stops any coroutine still running, such as the rarity change if its delays outlast
            // the skill count.
            StopAllCoroutines();

            Singleton<AudioManager>.Instance.StopAudio(Sounds.AudioUICountLoop);

            _playerTappedContinueCallback();
        }

        private void UpdateBackgroundColor()
        {
            _backgroundAnimation.ColorStart = _backgroundColorPerRarity[_previousHero.Rank];
            _backgroundAnimation.ColorEnd = _backgroundColorPerRarity[_currentHero.Rank];
            _backgroundAnimation.ResetToBeginning();
        }

        private void SetSortingOrders()
        {
            foreach (Renderer particleRenderer in _particleRenderers)
            {
                // Particles draw one step above this screen's order and the front canvases two
                // steps above, so the canvases sit over the particles.
                particleRenderer.sortingOrder = (int)CocScreenManager.ScreenOrder.BUILDER_HERO_ASCEND + 1;
            }

            foreach (Canvas frontCanvas in _particleFrontCanvas)
            {
                frontCanvas.sortingOrder = (int)CocScreenManager.ScreenOrder.BUILDER_HERO_ASCEND + 2;
            }
        }

        private void StartAnimation()
        {
            _ascendAnimator.Play(null, null, true);

            // Both coroutines run at once with their own timings.
            StartCoroutine(ChangeRarityAnimation());
            StartCoroutine(SkillsUpgradeAnimation());
        }

        private IEnumerator ChangeRarityAnimation()
        {
            // Timeline: wait, switch the particle colour, wait again, then change the background,
            // rarity text and card together.
            yield return new WaitForSeconds(_timeToStartRarityChangeAnimation);

            ParticleSystem.MainModule mainModule = _rarityParticleSystem.main;
            mainModule.startColor = _particleColorPerRarity[_currentHero.Rank];

            yield return new WaitForSeconds(_waitTimeToChangeHeroFrame);

            _backgroundAnimation.Play(null, true);

            _rarityText.text = TaldeNor.DesignPatterns.Singleton<TextsInGameData>.Instance.GetHeroRarity(_currentHero.Rank);
            _heroCard.Configure(_currentHero.Id, _currentHero, null, null, null, null, null, null, null, 1, false, null, false);
        }

        private IEnumerator SkillsUpgradeAnimation()
        {
            // The skill panel stays hidden until its delay ends.
            _skillPanel.SetActive(false);

            yield return new WaitForSeconds(_timeToStartSkillsUpgradeAnimation);

            BuilderHeroAscendScreenController.ScreenController.NotifyAscendResult();
            TaldeNor.DesignPatterns.Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelEnter, false, 1f, 0f);

            _skillPanel.SetActive(true);

            TaldeNor.DesignPatterns.Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUICountLoop, true, 1f, 0f);

            // Skills animate one after another, each taking _skillUpgradeAnimationDuration.
            // _skillControls is indexed with the label index, so the two arrays must match in
            // length.
            for (int iSkill = 0; iSkill < _skillImprovementLabels.Length; iSkill++)
            {
                float time = 0;
                // Time builds up frame by frame, so the last ratio can go past 1. Mathf.Lerp
                // clamps it, so the label ends on the full value. With duration 1 and steps of
                // 0.3, frames land at 0.3, 0.6, 0.9 and 1.2. A duration of zero skips the loop and
                // leaves "+0%".
                while (time < _skillUpgradeAnimationDuration)
                {
                    yield return null;
                    time += Time.deltaTime;

                    _skillImprovementLabels[iSkill].text = string.Format(SkillImprovementFormat, GetSkillValueAnimation(iSkill, time/_skillUpgradeAnimationDuration));
                }

                _skillControls[iSkill].Configure((HeroesManager.SkillType)_heroData.GetSkillType(iSkill), _heroData.GetSkillId(iSkill), _currentHero.Rank);
                _skillControls[iSkill].SetSkillReadyToAscend(true);
            }

            TaldeNor.DesignPatterns.Singleton<AudioManager>.Instance.StopAudio(Sounds.AudioUICountLoop);

            // Enables continue once every skill has finished counting.
            OnAscendAnimationFinishedHandler();
        }

        /// <summary>
        /// valueAtLevel is the gain between ranks. CeilToInt rounds partial progress up: a gain of
        /// 7.5 at lerp 0.5 gives 3.75, shown as 4.
        /// </summary>
        private int GetSkillValueAnimation(int skillIndex, float lerpValue)
        {
            float valueAtLevel = _heroData.GetSkillType(skillIndex) == (int)HeroesManager.SkillType.PowerUp ? GetPowerUpValueAnimation(_heroData.GetSkillId(skillIndex)) : GetNormalSkillValueAnimation(_heroData.GetSkillId(skillIndex));
            return Mathf.CeilToInt(Mathf.Lerp(0, valueAtLevel, lerpValue));
        }

        /// <summary>
        /// Fractions become percentages with two decimals. For example, 0.1234 × 10000 rounds to
        /// 1234, and dividing by 100 gives 12.34. Abs makes negative stored values display as
        /// gains.
        /// </summary>
        private float GetPowerUpValueAnimation(int powerupId)
        {
            float previousValue = 0;
            float currentValue = 0;

            DocHeroPowerup powerupInfo = Singleton<EconomyManager>.Instance.GetPowerUpInfo(powerupId);
            float[] previousPowerupValues = powerupInfo.GetValuesAtLevel(_previousHero.Rank);
            float[] currentPowerupValues = powerupInfo.GetValuesAtLevel(_currentHero.Rank);

            // Meteor and resurrection read value index 2, and pond poison and divine healing read
            // index 3. Any other powerup keeps both values at 0 and shows "+0%".
            switch ((PowerupManager.PowerupList)powerupId)
            {
                case PowerupManager.PowerupList.METEOR_POWERUP:
                case PowerupManager.PowerupList.RESURRECTION_POWERUP:
                    previousValue = Mathf.Abs((Mathf.RoundToInt(previousPowerupValues[2] * 10000) / 100.0f));
                    currentValue = Mathf.Abs((Mathf.RoundToInt(currentPowerupValues[2] * 10000) / 100.0f));
                    break;
                case PowerupManager.PowerupList.POND_POISON_POWERUP:
                case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
                    previousValue = Mathf.Abs((Mathf.RoundToInt(previousPowerupValues[3] * 10000) / 100.0f));
                    currentValue = Mathf.Abs((Mathf.RoundToInt(currentPowerupValues[3] * 10000) / 100.0f));
                    break;
            }
                    
            // For example, 15.00 minus 12.34 gives 2.66, shown at the end as "+3%".
            return currentValue - previousValue;
        }

        /// <summary>
        /// Uses the same percentage conversion as for powerups, with ValueFunctionals indexed
        /// directly by rank.
        /// </summary>
        private float GetNormalSkillValueAnimation(int skillId)
        {
            DocBehaviourModifier skillInfo = Singleton<EconomyManager>.Instance.GetBehaviourModifiers(skillId);
            float previousSkillValue = Mathf.Abs(Mathf.RoundToInt(skillInfo.ValueFunctionals[_previousHero.Rank] * 10000) / 100.0f);
            float currentSkillValue = Mathf.Abs(Mathf.RoundToInt(skillInfo.ValueFunctionals[_currentHero.Rank] * 10000) / 100.0f);
            return currentSkillValue - previousSkillValue;
        }
    }
}
