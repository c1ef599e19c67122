namespace ClashOfClickers.Documents
{
    /// <summary>
    /// One reward a chest can give ("GachaRewards" sheet, or made by the chest's fixed rewards):
    /// Type is a GachaManager.GachaRewardType, SubType says which hero, item or collectible.
    /// </summary>
    public class DocGachaReward
    {
        public int GachaId { get; set; }
        public int RewardId { get; set; }
        public int Type { get; set; }
        public int SubType { get; set; }
        public int Rarity { get; set; }
        public CocDouble Count { get; set; }

        /// <summary>
        /// Chance against the other rewards of the same chest.
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// Level of a hero reward; heroes start at level 1.
        /// </summary>
        public int Level { get; set; }

        public DocGachaReward()
        {
            Count = new CocDouble();
            Level = 1;
        }

        /// <summary>
        /// A copy whose Count is its own, so the reward given can change without touching the
        /// sheet row.
        /// </summary>
        public DocGachaReward GetCopy()
        {
            DocGachaReward copy = (DocGachaReward)MemberwiseClone();
            copy.Count = new CocDouble(Count);
            return copy;
        }
    }
}
