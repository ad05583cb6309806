namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Events the editors dispatch to the clients of a project database (the IEC engine passes
    /// them on). The engine's number for the global defines event is not known to this program;
    /// no listener here reacts to it.
    /// </summary>
    public enum EventCode : uint
    {
        GlobalDefinesChanged = 0
    }
}
