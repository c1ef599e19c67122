namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A crow of the builder screen ("Builder Crow Reward" sheet): when it shows up, how fast it
    /// flies and the offerings it may carry.
    /// </summary>
    public class DocBuilderCrowReward
    {
        public int Id { get; set; }
        public float MinTimeInSeconds { get; set; }
        public float MaxTimeInSeconds { get; set; }
        public float MoveSpeed { get; set; }

        /// <summary>
        /// Ids of the "OfferingsCrow" rows to choose from.
        /// </summary>
        public int[] OfferingsId { get; set; }
    }
}
