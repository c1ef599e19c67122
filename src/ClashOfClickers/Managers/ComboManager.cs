using ClashOfClickers.Documents;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// The totem's tap combo, driven by the "Combo - Totem" steps: tapping a level's steps in turn,
    /// each within the level's step time, raises the combo level; a step that runs out of time
    /// lowers it by one. Taps are the frame's taps on the "TapZone" that InputManager counted.
    /// </summary>
    public class ComboManager
    {
        public delegate void ComboLevelEventHandler(int comboLevel);

        public event ComboLevelEventHandler OnComboLevelUp;
        public event ComboLevelEventHandler OnComboLevelDown;

        private int _comboLv;
        private int _step;
        private int _stepTaps;
        private float _stepTime;

        public int ComboLv
        {
            get { return _comboLv; }
        }

        private DocComboTotem ComboTotem
        {
            get { return EconomyManager.Instance.ComboTotem; }
        }

        public void Init()
        {
            _comboLv = 0;
            ResetSteps();
        }

        /// <summary>
        /// Counts this frame's totem taps toward the current step and runs the step timer.
        /// </summary>
        public void UpdateCombo()
        {
            DocComboTotem.ComboTotem combo = ComboTotem.Combos[_comboLv];
            int taps = InputManager.Instance.GetLastFrameTapsOfZone("TapZone", true);

            // The timer runs once the combo holds a level or its first step has started.
            if (_comboLv > 0 || _step > 0 || _stepTaps > 0 || taps > 0)
                _stepTime += Time.deltaTime;

            // The skill tree's combo-time modifier lengthens every step's time.
            if (_stepTime > combo.StepTime * (1f + BehaviourModifiersManager.Instance.ComboTimeModifierValue))
            {
                ResetSteps();
                if (_comboLv > 0)
                    SetLevel(_comboLv - 1, OnComboLevelDown);
                return;
            }

            _stepTaps += taps;
            if (_stepTaps < StepTapsNeeded(combo, _step))
                return;

            // Step done: the next one starts with a fresh timer.
            _step++;
            _stepTaps = 0;
            _stepTime = 0;
            if (_step >= StepsCount(combo))
            {
                _step = 0;
                if (!LastCombo())
                    SetLevel(_comboLv + 1, OnComboLevelUp);
            }
        }

        /// <summary>
        /// True at the highest combo level.
        /// </summary>
        public bool LastCombo()
        {
            return _comboLv >= ComboTotem.Combos.Length - 1;
        }

        /// <summary>
        /// Drops the combo to level 0 at once.
        /// </summary>
        public void CancelCombo()
        {
            ResetSteps();
            if (_comboLv > 0)
                SetLevel(0, OnComboLevelDown);
        }

        private void SetLevel(int comboLv, ComboLevelEventHandler notify)
        {
            _comboLv = comboLv;
            if (notify != null)
                notify(_comboLv);
        }

        private void ResetSteps()
        {
            _step = 0;
            _stepTaps = 0;
            _stepTime = 0;
        }

        private static int StepsCount(DocComboTotem.ComboTotem combo)
        {
            return combo.StepTaps == null || combo.StepTaps.Length == 0 ? 1 : combo.StepTaps.Length;
        }

        private static int StepTapsNeeded(DocComboTotem.ComboTotem combo, int step)
        {
            return combo.StepTaps == null || combo.StepTaps.Length == 0 ? 1 : combo.StepTaps[step];
        }
    }
}
