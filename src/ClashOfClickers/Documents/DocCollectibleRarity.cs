namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A rarity of the ascend items ("CollectiblesRarities" sheet) and the background it is shown
    /// on (an ItemsAssetsView.BackgroundColor value).
    /// </summary>
    public class DocCollectibleRarity
    {
        public int Id { get; set; }
        public int BackgroundId { get; set; }
    }
}
