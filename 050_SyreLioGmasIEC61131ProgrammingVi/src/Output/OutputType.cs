namespace SyreLio.GmasIEC61131Programming.View.Output
{
    /// <summary>
    /// The pages of the output pane; the layout stores the selected one as its number.
    /// </summary>
    public enum OutputType
    {
        Build,
        Runtime,
        CallStack,
        Breakpoints,
        CrossReferences
    }

    /// <summary>
    /// What the output messages are prefixed with besides their tag.
    /// </summary>
    public enum OutputMessagePrefixType
    {
        None,
        WithTime,
        WithDateAndTime
    }
}
