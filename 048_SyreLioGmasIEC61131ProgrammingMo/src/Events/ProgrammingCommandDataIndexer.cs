namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// Positions in the data of a programming model event, { type, model, active project,
    /// context }, as ProgrammingModel.FireProgrammingModelEventCrossThread builds it.
    /// </summary>
    public enum ProgrammingCommandDataIndexer
    {
        EventType = 0,
        ProgrammingModel = 1,
        ActiveProject = 2,
        Context = 3
    }
}
