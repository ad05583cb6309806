namespace DraleLix.Drive.EASComponents.Personality
{
    /// <summary>
    /// Which element each item of RootErrorsEEStart.Items was read from.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        Description,
        Define,
        ErrorRefCmd,
        Resolution,
        Value
    }
}
