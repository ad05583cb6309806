namespace SyreLio.GmasIEC61131Programming.View.Find
{
    /// <summary>
    /// The kind of source a find and replace window works on; its name is handed to the find
    /// model.
    /// </summary>
    public enum LanguageType
    {
        GMAS,
        GraphicGMAS
    }
}
