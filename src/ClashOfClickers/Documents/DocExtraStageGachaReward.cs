namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A reward added to the totem chest of one victory ("ExtraStageGachaRewards" sheet).
    /// </summary>
    public class DocExtraStageGachaReward
    {
        public int Victory { get; set; }
        public int Type { get; set; }
        public int SubType { get; set; }
        public int Rarity { get; set; }
        public CocDouble Count { get; set; }

        /// <summary>
        /// Optional in the sheet; a hero reward without it is level 1.
        /// </summary>
        public int Level { get; set; }

        public DocExtraStageGachaReward()
        {
            Level = 1;
        }
    }
}
