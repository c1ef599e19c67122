namespace ClashOfClickers.Documents
{
    /// <summary>
    /// The game's languages, in the order of the localisation's language list.
    /// </summary>
    public enum Languages
    {
        English,
        Spanish,
        Portuguese,
        French,
        German,
        Russian,
        Chinese,
        Japanese,
    }
}
