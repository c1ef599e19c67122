namespace ClashOfClickers.Documents
{
    /// <summary>
    /// Orb production of a building at one level ("Building" sheet).
    /// </summary>
    public class DocBuildingLevel
    {
        public int Level { get; set; }
        public CocDouble ProdResource1 { get; set; }
    }
}
