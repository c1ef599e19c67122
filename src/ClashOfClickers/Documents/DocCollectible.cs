namespace ClashOfClickers.Documents
{
    /// <summary>
    /// An ascend item ("Collectibles" sheet); its row index is its UserInventory.Items value.
    /// </summary>
    public class DocCollectible
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Row of the "CollectiblesRarities" sheet.
        /// </summary>
        public int Rarity { get; set; }
    }
}
