namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A behaviour modifier ("Behaviour Modifiers" sheet); ValueFunctionals holds its value for
    /// each hero rank.
    /// </summary>
    public class DocBehaviourModifier
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public float[] ValueFunctionals { get; set; }
    }
}
