namespace ClashOfClickers.Documents
{
    /// <summary>
    /// Enemy army of one stage ("Enemy - Army" sheet): its level, size, the share of each unit
    /// type and the gold it gives.
    /// </summary>
    public class DocEnemyArmy
    {
        public int Stage { get; set; }
        public int EnemyLevel { get; set; }
        public int EnemyAmount { get; set; }

        public float Ratio_A { get; set; }
        public float Ratio_B { get; set; }
        public float Ratio_C { get; set; }

        public CocDouble Reward { get; set; }

        /// <summary>
        /// Row of the "IAEnemyUseHeroOptions" sheet the enemy AI uses at this stage.
        /// </summary>
        public int IAEnemeyUseHeroOption { get; set; }
    }
}
