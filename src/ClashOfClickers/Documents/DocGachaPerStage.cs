namespace ClashOfClickers.Documents
{
    /// <summary>
    /// The chest won for a victory ("GachaPerStage" sheet, one row per victory).
    /// </summary>
    public class DocGachaPerStage
    {
        public int GachaId { get; set; }
    }
}
