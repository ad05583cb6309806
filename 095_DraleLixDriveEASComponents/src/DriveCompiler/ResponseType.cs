namespace DraleLix.Drive.EASComponents.DriveCompiler
{
    /// <summary>
    /// Kind of a compiler message. Completed is the name the editor uses for Finish.
    /// </summary>
    public enum ResponseType
    {
        Start,
        Info,
        Progress,
        Message,
        Warning,
        Error,
        Success,
        InProcess,
        Finish,
        Completed = Finish,
        NothingToBuild
    }
}
