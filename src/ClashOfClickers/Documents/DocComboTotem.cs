namespace ClashOfClickers.Documents
{
    /// <summary>
    /// The totem's combo levels ("Combo - Totem" sheet), one row per level from level 0.
    /// </summary>
    public class DocComboTotem
    {
        public class ComboTotem
        {
            /// <summary>
            /// Seconds a step may take before the combo drops.
            /// </summary>
            public float StepTime;
            public int[] StepTaps;
            public float Resource1Multiplier;
        }

        public ComboTotem[] Combos;

        /// <summary>
        /// Orb multiplier of the given combo level.
        /// </summary>
        public float Resource1Multiplier(int comboLv)
        {
            return Combos[comboLv].Resource1Multiplier;
        }
    }
}
