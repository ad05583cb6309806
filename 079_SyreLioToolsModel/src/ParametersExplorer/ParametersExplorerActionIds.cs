namespace SyreLio.Tools.Model.ParametersExplorer
{
    // Ids of the parameter explorer's actions (the Id of their Action attribute). Each enum keeps
    // its own range so that no two actions share an id.

    /// <summary>
    /// Saving parameters to files.
    /// </summary>
    public enum ParametersExplorerActions
    {
        SaveDriveParametersAction = 7100,
        SaveAsDriveParametersAction,
        SaveAsGmasParametersFile,
        SaveAsSystemParametersToFileAction,
        SaveSystemParametersToFile
    }

    /// <summary>
    /// Saving the parameters shown back to their source.
    /// </summary>
    public enum SaveActionEnum
    {
        SaveDriveAction = 7200,
        SaveGmasAction,
        SaveGmasParameterFileAction
    }

    /// <summary>
    /// Searching the grid and moving between the differences from a compared file.
    /// </summary>
    public enum SearchNextPrevDiffActionEnum
    {
        SearchNextAction = 7300,
        NextDiffAction,
        PrevDiffAction
    }
}
