/*
 * Drives the end-of-battle screen. Init clears the background alpha, hides the victory and defeat
 * elements, and fills the gacha name and chest sprites from BattleRewardManager's cached gacha
 * index. ShowPanels then picks the victory or defeat panel set, and StartVictoryAnimation or
 * StartDefeatAnimation runs that outcome's tweens and sound. On victory, SetCurrencyReward shows
 * BattleRewardManager.RewardC2, or, while an extra-battle-reward booster is active, counts up from
 * the pre-booster amount to the full one. UpdateHeroesInfo fills three hero cards from the
 * player's deck over successive frames. BattleRewardManager must have calculated its rewards
 * before Init and the victory animation read them.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using TaldeNor.Audio;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ClashOfClickers.UI
{
    public class BattleResultScreenView : ScreenView
    {
        [SerializeField]
        ControlInput _continueButton;
        [SerializeField]
        Graphic _background;

        [Header("CocPanels")]
        [SerializeField]
        CocPanel _victoryCocPanel = null;
        [SerializeField]
        CocPanel _defeatCocPanel = null;
        [SerializeField]
        CocPanel _heroesCocPanel = null;
        [SerializeField]
        CocPanel _rewardsCocPanel = null;
        [SerializeField]
        CocPanel _continueCocPanel = null;

        [Header("Heroes Info")]
        [SerializeField]
        PrefabInstantiator[] _heroCardPrefabsInstantiators = null;
        /// <summary>
        /// Not serialized: created the first time hero cards are built and then reused by later
        /// calls.
        /// </summary>
        HeroCardControl[] _heroCardControls = null;
        [SerializeField]
        GameObject[] _heroCardBackgrounds = null;
        [SerializeField]
        RectTransform _heroesInfoParentRectTransform = null;
        /// <summary>
        /// Anchored Y that the heroes block is moved to when the defeat layout is shown.
        /// </summary>
        [SerializeField]
        float _heroesInfoDefeatY = 0f;

        [Header("Reward")]
        [SerializeField]
        GameObject _rewardParent = null;
        [SerializeField]
        AnimatedText _baseRwText;
        [SerializeField]
        Text _gachaRwText = null;
        [SerializeField]
        Image _gachaRwIconBase = null;
        [SerializeField]
        Image _gachaRwIconTop = null;
        [SerializeField]
        GameObject _rewardBooster = null;
        [SerializeField]
        Text _rewardValue = null;
        [SerializeField]
        float _offeringAnimationDelay;
        [SerializeField]
        float _rewardCountUpAnimationDuration;

        [Header("Victory")]
        [SerializeField]
        GameObject _victoryElementsGameObject = null;
        [SerializeField]
        Graphic _victoryLight = null;
        [SerializeField]
        Graphic _victoryHammerLeft = null;
        [SerializeField]
        Graphic _victoryHammerRight = null;

        [Header("Defeat")]
        [SerializeField]
        GameObject _defeatElementsGameObject = null;
        [SerializeField]
        Graphic _defeatLight = null;
        [SerializeField]
        Graphic _defeatShieldBg = null;
        [SerializeField]
        Graphic _defeatSkull = null;
        /// <summary>
        /// Start and end values of the reward count-up. They are set only when the booster branch
        /// of SetCurrencyReward runs.
        /// </summary>
        CocDouble _rewardBefore;
        CocDouble _rewardAfter;

        public ControlInput ContinueButton { get { return _continueButton; } set { _continueButton = value; } }
        public GameObject RewardParent { get { return _rewardParent; } }

        public void Init()
        {
            // The background starts fully transparent because StartBaseAnimation fades it in from
            // alpha 0.
            SetGraphicAlphaToZero(_background);

            _victoryElementsGameObject.SetActive(false);
            _defeatElementsGameObject.SetActive(false);

            _rewardBooster.SetActive(false);
            // The gacha name is looked up without a range check. The bounds check below guards
            // only the ChestPieces sprite lookups.
            _gachaRwText.text = Singleton<TextsInGameData>.Instance.GetShopGachaName(Singleton<EconomyManager>.Instance.GetGacha(Singleton<BattleRewardManager>.Instance.GachaIndex).LocName);
            // An index outside ChestPieces leaves the chest icons with whatever sprites they
            // already had.
            if (Singleton<BattleRewardManager>.Instance.GachaIndex >= 0 && Singleton<BattleRewardManager>.Instance.GachaIndex < Singleton<GachaManager>.Instance.ChestPieces.Length)
            {
                _gachaRwIconBase.sprite = Singleton<GachaManager>.Instance.ChestPieces[Singleton<BattleRewardManager>.Instance.GachaIndex].BottomChestPiece;
                _gachaRwIconTop.sprite = Singleton<GachaManager>.Instance.ChestPieces[Singleton<BattleRewardManager>.Instance.GachaIndex].TopChestPiece;

            }
            _baseRwText.Init();
        }

        /// <summary>
        /// Victory shows the victory and rewards panels, and defeat shows only the defeat panel.
        /// The heroes and continue panels are shown in both cases.
        /// </summary>
        public void ShowPanels(bool victory, bool show, bool animate, Action onFinishedCallback = null)
        {
            _victoryCocPanel.gameObject.SetActive(victory);
            _defeatCocPanel.gameObject.SetActive(!victory);
            _rewardsCocPanel.gameObject.SetActive(victory);
            if (victory)
            {
                _victoryCocPanel.Show(show, animate, null, true);
                _rewardsCocPanel.Show(show, animate, null, true);
            }
            else
            {
                // On defeat the rewards panel is deactivated, and the heroes block is moved to the
                // configured defeat height.
                _heroesInfoParentRectTransform.anchoredPosition = new Vector2(0, _heroesInfoDefeatY);
                _defeatCocPanel.Show(show, animate, null, true);
            }

            _heroesCocPanel.Show(show, animate, null, true);
            // onFinishedCallback is passed only to the continue panel; every other panel gets
            // null.
            _continueCocPanel.Show(show, animate, onFinishedCallback, true);
        }

        public void StartVictoryAnimation()
        {
            StartBaseAnimation();

            _victoryElementsGameObject.SetActive(true);

            // These alphas are zeroed first so the graphics stay invisible until their alpha
            // curves raise them to 1.
            SetGraphicAlphaToZero(_victoryLight);
            SetGraphicAlphaToZero(_victoryHammerLeft);
            SetGraphicAlphaToZero(_victoryHammerRight);

            // Every tween is preceded by a TryStop call of the same kind on the same graphic, so
            // calling this again replaces the running curves rather than adding new ones beside
            // them.
            Singleton<TweenManager>.Instance.TryStopRotationCurve(_victoryLight);
            // The light turns a full 360 degrees over 10 seconds and loops, while its alpha curve
            // runs once.
            Singleton<TweenManager>.Instance.NewRotationCurve(_victoryLight, new Vector3(0, 0, 360), new Vector3(0, 0, 0), 10f, TweenManager.Easing.Linear, 0f, TweenManager.LoopMode.Loop);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_victoryLight);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_victoryLight, 0, 1f, 0.3f, TweenManager.Easing.Linear, 0.5f, TweenManager.LoopMode.None);

            Singleton<TweenManager>.Instance.TryStopRotationCurve(_victoryHammerLeft);
            // The two hammers rotate to mirrored angles, -45 and +45 degrees, with identical
            // timing.
            Singleton<TweenManager>.Instance.NewRotationCurve(_victoryHammerLeft, new Vector3(0, 0, 0), new Vector3(0, 0, -45), 0.5f, TweenManager.Easing.EaseInOutBack, 0.3f, TweenManager.LoopMode.None);
            Singleton<TweenManager>.Instance.TryStopRotationCurve(_victoryHammerRight);
            Singleton<TweenManager>.Instance.NewRotationCurve(_victoryHammerRight, new Vector3(0, 0, 0), new Vector3(0, 0, 45), 0.5f, TweenManager.Easing.EaseInOutBack, 0.3f, TweenManager.LoopMode.None);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_victoryHammerLeft);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_victoryHammerLeft, 0f, 1f, 0.3f, TweenManager.Easing.EaseInExpo, 0.3f, TweenManager.LoopMode.None);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_victoryHammerRight);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_victoryHammerRight, 0f, 1f, 0.3f, TweenManager.Easing.EaseInExpo, 0.3f, TweenManager.LoopMode.None);

            // The reward text is set after the tweens are queued. In the booster case, this starts
            // the count-up coroutine.
            SetCurrencyReward();
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIBattleEndVictory, false, 1.0f, 0.0f);
        }

        public void StartDefeatAnimation()
        {
            StartBaseAnimation();

            _defeatElementsGameObject.SetActive(true);

            SetGraphicAlphaToZero(_defeatLight);
            SetGraphicAlphaToZero(_defeatShieldBg);
            SetGraphicAlphaToZero(_defeatSkull);

            Singleton<TweenManager>.Instance.TryStopRotationCurve(_defeatLight);
            Singleton<TweenManager>.Instance.NewRotationCurve(_defeatLight, new Vector3(0, 0, 360), new Vector3(0, 0, 0), 10f, TweenManager.Easing.Linear, 0f, TweenManager.LoopMode.Loop);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_defeatLight);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_defeatLight, 0, 1f, 0.3f, TweenManager.Easing.Linear, 0.5f, TweenManager.LoopMode.None);

            Singleton<TweenManager>.Instance.TryStopScaleCurve(_defeatShieldBg);
            // The shield scales up from zero to full size while fading in.
            Singleton<TweenManager>.Instance.NewScaleCurve(_defeatShieldBg, new Vector3(0, 0, 0), new Vector3(1, 1, 1), 0.6f, TweenManager.Easing.EaseInOutBack, 0.0f, TweenManager.LoopMode.None);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_defeatShieldBg);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_defeatShieldBg, 0f, 1f, 0.3f, TweenManager.Easing.EaseInExpo, 0f, TweenManager.LoopMode.None);

            Singleton<TweenManager>.Instance.TryStopPositionCurve(_defeatSkull);
            // The skull starts 400 units below its rest position and moves up to it with an
            // elastic ease.
            Singleton<TweenManager>.Instance.NewPositionCurve(_defeatSkull, new Vector3(0, -400, 0), new Vector3(0, 0, 0), 0.6f, TweenManager.Easing.EaseOutElastic, 0.3f, TweenManager.LoopMode.None);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_defeatSkull);
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_defeatSkull, 0f, 1f, 0.2f, TweenManager.Easing.EaseInExpo, 0.3f, TweenManager.LoopMode.None);

            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIBattleEndDefeat, false, 1.0f, 0.0f);
        }

        public void UpdateHeroesInfo()
        {
            StartCoroutine(UpdateHeroesInfoCoroutine());
        }
        
        private IEnumerator UpdateHeroesInfoCoroutine()
        {
            if (_heroCardControls == null)
            {
                _heroCardControls = new HeroCardControl[3];
            }

            for (int i = 0; i < 3; i++)
            {
                // Yielding before each card spreads the three instantiations over three frames
                // instead of one.
                yield return null;

                // The loop assumes the instantiators, the backgrounds and IdsDeckPlayerHeroes each
                // have at least three entries.
                _heroCardControls[i] = _heroCardPrefabsInstantiators[i].InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
                int heroId = Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[i];
                // A negative id marks an empty deck slot. That slot's card object is hidden and
                // its background placeholder is shown instead.
                if (heroId>= 0)
                {
                    var allyHero = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
                    _heroCardBackgrounds[i].SetActive(false);
                    _heroCardControls[i].ShowLifeBar = true;
                    _heroCardControls[i].ChangeHeroConfiguration(heroId, allyHero, true);
                }
                else
                {
                    _heroCardBackgrounds[i].SetActive(true);
                    _heroCardControls[i].gameObject.SetActive(false);
                }

            }
        }

        void StartBaseAnimation()
        {
            Singleton<TweenManager>.Instance.TryStopColorCurve(_background);
            // The background fades only to alpha 0.8, so the screen behind it stays partly
            // visible.
            Singleton<TweenManager>.Instance.NewColorCurveAlpha(_background, 0f, 0.8f, 0.2f, TweenManager.Easing.Linear, 0f, TweenManager.LoopMode.None);
        }

        void SetGraphicAlphaToZero(Graphic graphic)
        {
            Color localColor = graphic.color;
            localColor.a = 0f;
            graphic.color = localColor;
        }

        /// <summary>
        /// Checks run in this order: passive, then a dead hero, then combat, then power-up. Passive
        /// and dead heroes get the neutral colour even for combat or power-up skills. Any other
        /// skill type leaves the icon unconfigured.
        /// </summary>
        void SetSkillIcon(SkillIconControl skillIconControl, int skillNum, int skillType, bool heroDead = false)
        {
            if (skillType == (int)HeroesManager.SkillType.Passive)
            {
                skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.NEUTRAL, true);
            }
            else if (heroDead)
            {
                skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.NEUTRAL, true);
            }
            else if (skillType == (int)HeroesManager.SkillType.Combat)
            {
                skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.AFECTTING_ALLY, true);
            }
            else if (skillType == (int)HeroesManager.SkillType.PowerUp)
            {
                // Power-up is the only case that passes false as the last Configure argument.
                skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.POWER_UP, false);
            }
        }

        void SetCurrencyReward()
        {
            // A positive ExtraBattleReward bonus selects the animated path. Otherwise the final
            // amount is shown at once.
            if (Singleton<BoosterManager>.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraBattleReward) > 0)
            {
                _rewardAfter = Singleton<BattleRewardManager>.Instance.RewardC2;
                // The booster multiplier is divided back out to get the starting value. For
                // example, a reward of 150 with a bonus of 0.5 starts the display at 150 / 1.5 =
                // 100, and the count-up then ends at 150.
                _rewardBefore = Singleton<BattleRewardManager>.Instance.RewardC2/(1f + Singleton<BoosterManager>.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraBattleReward));
                _baseRwText.Text = _rewardBefore.ToPrettyString(2);
                StartCoroutine(PlayOfferingAnimation());
            }
            else {
                _baseRwText.Text = Singleton<BattleRewardManager>.Instance.RewardC2.ToPrettyString(2);
            }
        }

        IEnumerator PlayOfferingAnimation(){
            
            // The booster label appears only after the configured delay.
            yield return new WaitForSeconds(_offeringAnimationDelay);
            _rewardBooster.SetActive(true);
            // The bonus fraction is shown as a percentage, so 0.5 displays as "50%".
            _rewardValue.text = (Singleton<BoosterManager>.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraBattleReward)*100) + "%";

            float time = 0;
            _baseRwText.StartCountingUp();
            while (time < _rewardCountUpAnimationDuration)
            {
                yield return null;
                time += Time.deltaTime;
                // Elapsed time is turned into a progress fraction. With a 2-second duration, 0.5
                // seconds in gives 0.25, a quarter of the way from _rewardBefore to _rewardAfter.
                float lerpValue = time/_rewardCountUpAnimationDuration;
                SetRewardInfo(lerpValue);
            }
            _baseRwText.StopCountingUp();
        }

        void SetRewardInfo(float lerpValue){
            // The text is rebuilt each frame from the interpolated amount, formatted with the same
            // ToPrettyString(2) call as the non-animated path.
            _baseRwText.Text = CocDouble.Lerp(_rewardBefore, _rewardAfter, lerpValue).ToPrettyString(2);
        }
    }
}
