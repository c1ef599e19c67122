/*
 * Drives the battle HUD's visual state: the warning overlay, top bar, tap-to-fight prompt, heroes
 * bar, power-up label and enemy skill icons. Init must run first, because it records where the top
 * bar sits in the layout, parks it off-screen and hides or resets the optional pieces, so a later
 * AnimateTopBar(true) can slide it back to the recorded spot. Slides and fades go through the
 * shared TweenManager, and every method that starts a tween first stops any curve still running on
 * that element, so two curves never drive the same element. Label texts come from TextsInGameData,
 * and whether the heroes bar exists at all comes from the tutorial manager.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BattleHUDScreenView : ScreenView {

        [System.Serializable]
        public class HeroBattleIcon {
            public HeroCardControl HeroCard;
        }

        [SerializeField] private Text _playerUnits = null;
        [SerializeField] private Text _enemyUnits = null;
        [SerializeField] private Text _playerPower = null;
        [SerializeField] private Text _enemyPower = null;
        /// <summary>
        /// Filled once by Init from the player units text color, and read or replaced by callers
        /// through PlayerPowerColor.
        /// </summary>
        private Color _playerPowerColor;


        [SerializeField] private Image _clockImageProgress = null;

        [SerializeField] private CanvasGroup _warningScreenCanvasGroup = null;

        public Text PlayerUnits { get { return _playerUnits; } set { _playerUnits = value; } }
        public Text EnemyUnits { get { return _enemyUnits; } set { _enemyUnits = value; } }
        public Text PlayerPower { get { return _playerPower; } set { _playerPower = value; } }
        public Text EnemyPower { get { return _enemyPower; } set { _enemyPower = value; } }
        public Color PlayerPowerColor { get { return _playerPowerColor; } set { _playerPowerColor = value; } }
        public Image ClockImageProgress { get { return _clockImageProgress; } set { _clockImageProgress = value; } }

        [SerializeField] private Graphic _topBarGraphic = null;

        [SerializeField] private CanvasGroup _tapToFightCanvasGroup = null;

        [SerializeField] private Text _beginBattleLabel = null;
        [SerializeField] private Text _beginBattleTapLabel = null;
        [SerializeField] private Text _powerUpTapLabel = null;

        [SerializeField] private RectTransform _shipPos;
        [SerializeField] private RectTransform _outOfUnitSpawnPoint;
        /// <summary>
        /// Returns the anchoredPosition, a Vector2 widened to a Vector3 with z 0, not the world
        /// position.
        /// </summary>
        public Vector3 ShipPos { get { return _shipPos.anchoredPosition; } }
        public RectTransform OutOfUnitSpawnPoint { get { return _outOfUnitSpawnPoint; } }

        public Text PowerUpTapLabel { get { return _powerUpTapLabel; } }
        [Header("Heroes Bar")]
        [SerializeField] private GameObject _heroesBar = null;
        [SerializeField] private Graphic _battleHeroesBarGraphic = null;
        [SerializeField] private BattleHeroDeckButton _battleHeroDeckButton1 = null;
        [SerializeField] private BattleHeroDeckButton _battleHeroDeckButton2 = null;
        [SerializeField] private BattleHeroDeckButton _battleHeroDeckButton3 = null;
        public BattleHeroDeckButton BattleHeroDeckButton1 { get { return _battleHeroDeckButton1; } }
        public BattleHeroDeckButton BattleHeroDeckButton2 { get { return _battleHeroDeckButton2; } }
        public BattleHeroDeckButton BattleHeroDeckButton3 { get { return _battleHeroDeckButton3; } }

        [Header("Enemy Skills")]

        [SerializeField] private SkillIconControl[] _enemySkillsAffectingPlayerImages = null;
        [SerializeField] private SkillIconControl[] _enemySkillsAffectingEnemyImages = null;

        [Header("Resurrection CocAnimations")]
        [SerializeField] private CocAnimation _unitsBackgroundCocAnimation = null;
        public CocAnimation UnitsTextCocAnimation { get { return _unitsTextCocAnimation; } }
        [SerializeField] private CocAnimation _unitsTextCocAnimation = null;
        public CocAnimation UnitsIconCocAnimation { get { return _unitsIconCocAnimation; } }
        public CocAnimation UnitsBackgroundCocAnimation { get { return _unitsBackgroundCocAnimation; } }
        [SerializeField] private CocAnimation _unitsIconCocAnimation = null;

        [Header("Powerups")]
        [SerializeField] private PowerupRangeControl _powerupRangeControl = null;
        [SerializeField] private ControlInput _powerupCancelControlInput1 = null;
        [SerializeField] private ControlInput _powerupCancelControlInput2 = null;
        [SerializeField] private ControlInput _powerupCancelControlInput3 = null;

        [Header("Focus On Objects")]
        [SerializeField] private Graphic _focusOnPowerupZone = null;
        public Graphic FocusOnPowerupZone { get { return _focusOnPowerupZone; } }
        public PowerupRangeControl PowerupRangeControl { get { return _powerupRangeControl; } }
        public ControlInput PowerupCancelControlInput1 { get { return _powerupCancelControlInput1; } }
        public ControlInput PowerupCancelControlInput2 { get { return _powerupCancelControlInput2; } }
        public ControlInput PowerupCancelControlInput3 { get { return _powerupCancelControlInput3; } }

        /// <summary>
        /// Stays 0 until Init runs, so calling AnimateTopBar(true) before Init would slide the bar
        /// to y 0 instead of its layout position.
        /// </summary>
        private float _finalTopBarPosition = 0;

        public void Init()
        {
            _playerPowerColor = _playerUnits.color;
            _warningScreenCanvasGroup.alpha = 0;
            _tapToFightCanvasGroup.gameObject.SetActive(false);
            // The layout y must be read before the bar is moved to y 400, or the resting position
            // would be lost; x is forced to 0 from here on.
            _finalTopBarPosition = _topBarGraphic.rectTransform.anchoredPosition.y;
            _topBarGraphic.rectTransform.anchoredPosition = new Vector3(0, 400, 0);

            _beginBattleLabel.text = TextsInGameData.Instance.BATTLE_BEGIN;
            _beginBattleTapLabel.text = TextsInGameData.Instance.BATTLE_BEGIN_TAPSWIPE;
            _powerUpTapLabel.text = TextsInGameData.Instance.BATTLE_USE_POWERUP;

            _powerUpTapLabel.gameObject.SetActive(false);
            _powerupRangeControl.gameObject.SetActive(false);

            // The non-animated path only deactivates the bar graphic and leaves its position
            // untouched.
            ShowHeroesBar(false, false);

            //Reset skills
            for (int i = 0; i < _enemySkillsAffectingPlayerImages.Length; i++)
            {
                // Each slot is only hidden here, because ModifyEnemySkills calls Configure only
                // when activating.
                ModifyEnemySkills(true, i, false);
            }
            for (int i = 0; i < _enemySkillsAffectingEnemyImages.Length; i++)
            {
                ModifyEnemySkills(false, i, false);
            }
            // This container is gated by the tutorial unlock, separately from the sliding graphic
            // that ShowHeroesBar toggles.
            _heroesBar.SetActive(CocTutorialManager.Instance.UnlockedHeroesInBattle);
        }

        public void ShowWarningScreen(bool show)
        {
            // Each fade starts from the fully transparent or fully opaque end rather than the
            // current alpha, so reversing a 0.2 s fade halfway makes the overlay jump to the start
            // value first.
            if (show)
            {
                TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_warningScreenCanvasGroup);
                TweenManager.Instance.NewCanvasGroupAlphaCurve(_warningScreenCanvasGroup, 0, 1, 0.2f, TweenManager.Easing.Linear);
            }
            else
            {
                TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_warningScreenCanvasGroup);
                TweenManager.Instance.NewCanvasGroupAlphaCurve(_warningScreenCanvasGroup, 1, 0, 0.2f, TweenManager.Easing.Linear);
            }
        }

        public void AnimateAttackText(bool activate, System.Action onAnimationFinished = null)
        {
            // The prompt switches on or off at once, with no tween.
            _tapToFightCanvasGroup.gameObject.SetActive(activate);
        }

        public void AnimateTopBar(bool activate, System.Action onAnimationFinished = null)
        {
            // Showing slides the bar from y 400 down to the y saved by Init over 0.6 s with
            // ease-out and plays the combo bar sound, while hiding runs the same path back up with
            // ease-in and no sound.
            if (activate)
            {
                TweenManager.Instance.TryStopPositionCurve(_topBarGraphic);
                TweenManager.Instance.NewPositionCurve(_topBarGraphic, new Vector3(0, 400, 0), new Vector3(0, _finalTopBarPosition, 0), 0.6f, TweenManager.Easing.EaseOutCubic);
                AudioManager.Instance.PlayAudio(Sounds.AudioUIBattleComboBar);
            }
            else
            {
                TweenManager.Instance.TryStopPositionCurve(_topBarGraphic);
                TweenManager.Instance.NewPositionCurve(_topBarGraphic, new Vector3(0, _finalTopBarPosition, 0), new Vector3(0, 400, 0), 0.6f, TweenManager.Easing.EaseInCubic);
            }
        }

        public void ShowHeroesBar(bool show, bool animate)
        {
            if(animate)
            {
                var targetAnchor = _battleHeroesBarGraphic.rectTransform.anchoredPosition;
                var toAnchor = _battleHeroesBarGraphic.rectTransform.anchoredPosition;
                // This reads as y = !show ? 0 : -600, so with show true the curve runs from y -600
                // to 0 and brings the bar into view, and with show false it runs from 0 to -600; x
                // keeps its current anchored value.
                targetAnchor.y =! show ? 0 : -600;
                toAnchor.y =! show ? -600 : 0;
                // The graphic is activated in both directions so the tween is visible, and after
                // an animated hide it stays active at y -600.
                _battleHeroesBarGraphic.gameObject.SetActive(true);
                TweenManager.Instance.TryStopPositionCurve(_battleHeroesBarGraphic);
                TweenManager.Instance.NewPositionCurve(_battleHeroesBarGraphic, targetAnchor, toAnchor, 0.3f, TweenManager.Easing.EaseOutCubic);
            }
            else
            {
                // Without animation, visibility is set directly and the position is left as it
                // was.
                _battleHeroesBarGraphic.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// affectPlayer picks the row; deactivating only hides the icon and keeps whatever skill
        /// data Configure last gave it, and an index outside the chosen array throws.
        /// </summary>
        public void ModifyEnemySkills(bool affectPlayer, int index, bool activate, HeroesManager.SkillType skillType = HeroesManager.SkillType.Passive, int skillIndex = 0)
        {
            if (affectPlayer)
            {
                _enemySkillsAffectingPlayerImages[index].gameObject.SetActive(activate);

                if (activate)
                {
                    // Icons in the player row get the AFFECTING_ENEMY color state, while the enemy
                    // row below gets AFECTTING_ALLY.
                    _enemySkillsAffectingPlayerImages[index].Configure(skillType, skillIndex, SkillIconControl.ColorState.AFFECTING_ENEMY, true);
                }
            }
            else
            {
                _enemySkillsAffectingEnemyImages[index].gameObject.SetActive(activate);

                if (activate)
                {
                    _enemySkillsAffectingEnemyImages[index].Configure(skillType, skillIndex, SkillIconControl.ColorState.AFECTTING_ALLY, true);
                }
            }
        }
    }
}
