/*
 * Shows the ship upgrade panel: plain setters write the current and next stats, costs and level
 * numbers as pretty strings, and UpdateEvolveButtonState switches between the upgrade button and a
 * locked notice. StartStatsAnimation stores a from set, a to set and a next set of stats and costs
 * in private fields. A coroutine then counts strength, health and cost from the from values to the
 * to values, one after another and each over a set duration, while a count sound plays. When
 * counting ends, the next column gets the third set and its animator plays; CancelAnimation stops
 * the coroutines and the sound.
 */
using System.Collections;
using ClashOfClickers.Documents;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    public class BuilderShipUpgradesScreenView : ScreenView
    {
        #region Inspector Fields

        [SerializeField] CocPanel _shipPanel = null;
        [SerializeField] ControlInput _closeButtonControlInput = null;
        [SerializeField] ControlInput _buttonUpgrade = null;
        [SerializeField] Button _buttonUpgradeButton = null;

        [SerializeField] Text _costUpgrade = null;
        [SerializeField] Image _costCurrencyIcon = null;
        [SerializeField] GameObject _levelLockedPanel = null;
        [SerializeField] Text _levelLockedText = null;

        [Header("Stats")]
        [SerializeField] Text _currentShipLevel = null;
        [SerializeField] Text _currentStrengthText = null;
        [SerializeField] Text _currentHealthText = null;
        [SerializeField] Text _currentCostText = null;
        [SerializeField] Text _nextShipLevel = null;
        [SerializeField] Text _nextStrengthText = null;
        [SerializeField] Text _nextHealthText = null;
        [SerializeField] Text _nextCostText = null;

        [Header("Colores para el boton")]
        [SerializeField] Color _colorTextCostEvolve;
        [SerializeField] Color _colorTextCostEvolveNoResources;
        [SerializeField] Color _colorIconNoResources;

        [Header("Animaciones de valores")]
        [SerializeField] CocAnimator _shipLevelAnimator = null;
        [SerializeField] CocAnimator _nextLevelAnimator = null;

        [SerializeField] AnimatedText _strength = null;
        [SerializeField] AnimatedText _health = null;
        [SerializeField] AnimatedText _costPerUnit = null;

        [SerializeField] float _statsCountAnimationDuration;

        [SerializeField] Graphic _focusOnCurrentStats = null;
        [SerializeField] Graphic _focusOnBothStats = null;

        #endregion

        #region Private Fields

        /// <summary>
        /// These fields hold the values passed to StartStatsAnimation so the coroutine can read
        /// them over later frames; each new call replaces them.
        /// </summary>
        DocUnitStats _previousStats;
        DocUnitStats _currentStats;
        DocUnitStats _nextStats;

        CocDouble _previousCost;
        CocDouble _currentCost;
        CocDouble _nextCost;

        #endregion

        #region Properties

        public CocPanel ShipPanel => _shipPanel;
        public ControlInput CloseButtonControlInput => _closeButtonControlInput;
        public ControlInput ButtonUpgrade => _buttonUpgrade;
        public Text CurrentStrengthText => _currentStrengthText;
        public Text CurrentHealthText => _currentHealthText;
        public Text CurrentCostText => _currentCostText;

        public Text NextStrengthText => _nextStrengthText;
        public Text NextHealthText => _nextHealthText;
        public Text NextCostText => _nextCostText;

        public Text ShipCurrentLevel => _currentShipLevel;
        public Text ShipNextLevel => _nextShipLevel;
        public Button ButtonUpgradeButton => _buttonUpgradeButton;

        public Graphic FocusOnCurrentStats => _focusOnCurrentStats;
        public Graphic FocusOnBothStats => _focusOnBothStats;

        #endregion

        /// <summary>
        /// Must run before the first stats animation so the three AnimatedText labels are set up.
        /// </summary>
        public void Init()
        {
            _strength.Init();
            _health.Init();
            _costPerUnit.Init();
        }

        public void UpdateCurrentLevel(CocDouble damage, CocDouble hp, CocDouble cost)
        {
            _currentStrengthText.text = damage.ToPrettyString();
            _currentHealthText.text = hp.ToPrettyString();
            _currentCostText.text = cost.ToPrettyString();
        }

        public void UpdateNextLevel(CocDouble damage, CocDouble hp, CocDouble cost)
        {
            _nextStrengthText.text = damage.ToPrettyString();
            _nextHealthText.text = hp.ToPrettyString();
            _nextCostText.text = cost.ToPrettyString();
        }

        public void UpdateShipLevel(int level, bool animate = false)
        {
            _currentShipLevel.text = level.ToString();
            // The next label is always one above the given level; a level of 7 shows 7 and 8.
            _nextShipLevel.text = (level + 1).ToString();
            if (animate)
            {
                StartAnimation(_shipLevelAnimator);
            }
        }

        public void StartStatsAnimation(DocUnitStats previousStats, DocUnitStats currentStats, DocUnitStats nextStats, CocDouble previousCost, CocDouble currentCost, CocDouble nextCost)
        {
            _previousStats = previousStats;
            _currentStats = currentStats;
            _nextStats = nextStats;

            _previousCost = previousCost;
            _currentCost = currentCost;
            _nextCost = nextCost;

            // Setting each label at lerp 0 shows the from values at once, before the coroutine's
            // first frame.
            SetStatInfo(_strength, _previousStats.BigDamage, _currentStats.BigDamage, 0f);
            SetStatInfo(_health, _previousStats.BigHp, _currentStats.BigHp, 0f);
            SetStatInfo(_costPerUnit, _previousCost, _currentCost, 0f);

            // The coroutine runs on this component, so StopAllCoroutines in CancelAnimation ends
            // it.
            StartCoroutine(StatsCountUpAnimation());
        }

        public void UpdateEvolveButtonState(bool canPay, bool stageUnlocked, CocDouble cost, int lockStage)
        {
            // The locked panel and the upgrade button are driven by the same flag in opposite
            // ways, so exactly one of them is active.
            _levelLockedPanel.SetActive(!stageUnlocked);
            _buttonUpgradeButton.gameObject.SetActive(stageUnlocked);

            if (stageUnlocked)
            {

                // When canPay is false the button stays visible but cannot be pressed, and the
                // cost text and icon take the no-resources colours; when it is true the icon is
                // reset to white.
                _buttonUpgradeButton.interactable = canPay;
                _costUpgrade.color = !canPay ? _colorTextCostEvolveNoResources : _colorTextCostEvolve;
                _costCurrencyIcon.color = !canPay ? _colorIconNoResources : Color.white;
                _costUpgrade.text = cost.ToPrettyString();
            }
            else
            {
                // When the stage is locked, the cost text and colours keep their previous state,
                // and the SHIP_LEVEL_LOCKED format receives lockStage as its first argument.
                _levelLockedText.text = string.Format(TextsInGameData.Instance.SHIP_LEVEL_LOCKED, lockStage);
            }


        }

        public void CancelAnimation()
        {
            StopAllCoroutines();
            AudioManager.Instance.StopAudio(Sounds.AudioUICountLoop);
        }

        private void SetStatInfo(AnimatedText statLabel, CocDouble previousStat, CocDouble currentStat, float lerpValue)
        {
            // A lerpValue of 0 gives the from value and 1 gives the to value; the result is
            // formatted with ToPrettyString.
            CocDouble stat = CocDouble.Lerp(previousStat, currentStat, lerpValue);
            statLabel.Text = stat.ToPrettyString();
        }

        private IEnumerator StatsCountUpAnimation()
        {
            // The count sound starts here and stops either once all three stats finish or in
            // CancelAnimation.
            AudioManager.Instance.PlayAudio(Sounds.AudioUICountLoop, true);

            // Each yield waits for the nested coroutine to finish, so the three stats count one
            // after another, for about three times _statsCountAnimationDuration in all.
            yield return UpdateStat(_strength, _previousStats.BigDamage, _currentStats.BigDamage);
            yield return UpdateStat(_health, _previousStats.BigHp, _currentStats.BigHp);
            yield return UpdateStat(_costPerUnit, _previousCost, _currentCost);

            AudioManager.Instance.StopAudio(Sounds.AudioUICountLoop);

            // The next column is filled only after counting ends, so during the count it still
            // shows its earlier values.
            UpdateNextLevel(_nextStats.BigDamage, _nextStats.BigHp, _nextCost);
            StartAnimation(_nextLevelAnimator);
        }

        private IEnumerator UpdateStat(AnimatedText stat, CocDouble previousStat, CocDouble currentStat)
        {
            // Time advances after the yield, so the first update comes one frame later; a duration
            // of 0.5 with 0.1 s frames gives lerp values of about 0.2, 0.4 and so on up to 1. If
            // the duration is zero or less the loop never runs and the label keeps its from value.
            var time = 0f;
            // StartCountingUp and StopCountingUp bracket the counting loop for this one label.
            stat.StartCountingUp();
            while (time < _statsCountAnimationDuration)
            {
                yield return null;
                time = time + Time.deltaTime;
                var lerpValue = time / _statsCountAnimationDuration;
                SetStatInfo(stat, previousStat, currentStat, lerpValue);
            }
            stat.StopCountingUp();
        }

        private void StartAnimation(CocAnimator animator)
        {
            animator.Play();
        }
    }
}
