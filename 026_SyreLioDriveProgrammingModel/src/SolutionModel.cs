/*
 * Declares the delegate types that the drive programming model uses for events about devices,
 * projects, files, breakpoints, compilation, debugging, output, saving, solution loading, watch
 * pairs and downloads. It also holds the assembly-internal string constants in ModelStrings.
 * Delegates with matching parameter lists are still distinct types in C#, so a handler must be
 * created from the exact delegate type an event declares.
 */
using System.Collections.Generic;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Messages;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.DriveCompiler;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;


namespace SyreLio.DriveProgramming.Model
{
    #region delegates
    /// <summary>
    /// Raised with the target model that became the active device.
    /// </summary>
    public delegate void ActiveDeviceChanged(TargetModel model);

    public delegate void ActiveProjectChanged(DriveProjectModel model);

    public delegate void AddFileHandler(string fileName);

    /// <summary>
    /// Carries both the editor and the breakpoint, so a handler knows which editor the breakpoint
    /// belongs to.
    /// </summary>
    public delegate void BreakpointAddedHandler(IEditor editor, Breakpoint brp);

    public delegate void ChangeActive(DriveProjectModel model);

    /// <summary>
    /// Each compilation delegate except CompilationParsingFinished passes the CompilingMessage for
    /// its stage; CompilationParsingFinished takes no arguments.
    /// </summary>
    public delegate void CompilationError(CompilingMessage msg);
    public delegate void CompilationFailed(CompilingMessage msg);
    public delegate void CompilationParsingFinished();
    public delegate void CompilationPassed(CompilingMessage msg);
    public delegate void CompilationStartError(CompilingMessage msg);
    public delegate void CompilationStarted(CompilingMessage msg);

    /// <summary>
    /// Debugger event signatures: position as file plus line, raw message text, a status value, a
    /// viewed variable, and a watched pair.
    /// </summary>
    public delegate void DebugModel_CurrentFileOrLineChanged(string file, int line);
    public delegate void DebugModel_DebuggerMessageReceived(string message);
    public delegate void DebugModel_DebuggerStatusChanged(DebuggerStatuses status);
    public delegate void DebugModel_ViewVariableReceived(DebuggerVariableWatch dvv);
    public delegate void DebugModel_WatchVariableReceived(WatchPair dvw);

    /// <summary>
    /// Passes a CompileResponse object rather than a CompilingMessage, unlike the compilation stage
    /// delegates above.
    /// </summary>
    public delegate void OnCompilerResponse(CompileResponse response);

    /// <summary>
    /// One output handler per message form: a BaseMessage, a CompilingMessage or plain text.
    /// </summary>
    public delegate void OutputBaseMessageHandler(BaseMessage message);
    public delegate void OutputCompileMessageHandler(CompilingMessage message);
    public delegate void OutputStringMessageHandler(string message);

    /// <summary>
    /// The path and active flag name one program inside the project and whether it is now active;
    /// SolutionModel_ProgramStatusChanged has the same parameters but is a separate type.
    /// </summary>
    public delegate void ProgramStatusChanged(DriveProjectModel link, string path, bool active);
    public delegate void ProjectAdded(DriveProjectModel link);
    /// <summary>
    /// TypeOfChanges tells handlers which kind of project change occurred;
    /// SolutionModel_ProjectPropertiesChanged takes the same two arguments.
    /// </summary>
    public delegate void ProjectChanged(TypeOfChanges type, DriveProjectModel model);
    public delegate void ProjectRemoved(DriveProjectModel link);

    public delegate void SaveFileEventHandler(string file);

    public delegate void SolutionLoaded(SolutionModel solutionModel);

    public delegate void SolutionModel_ProgramStatusChanged(DriveProjectModel model, string path, bool active);

    public delegate void SolutionModel_ProjectAdded(DriveProjectModel model);

    public delegate void SolutionModel_ProjectPropertiesChanged(TypeOfChanges type, DriveProjectModel model);

    public delegate void SolutionModel_ProjectRemoved(DriveProjectModel model);

    public delegate void SolutionModel_SolutionLoaded(SolutionModel model);

    /// <summary>
    /// The bool selects between subscribing to and unsubscribing from every selection model in the
    /// list, so one handler covers both directions.
    /// </summary>
    public delegate void SubscribeToTreeSelectionModelsEventsHandler(IList<TreeSelectionModel> selectionModels, bool subscribe);

    public delegate void WatchPairAdded(WatchPair pair);

    /// <summary>
    /// All four download delegates take the same IUploadDownloadModel, so start, progress, finish
    /// and failure handlers read state from one object.
    /// </summary>
    public delegate void DownloadFinished(IUploadDownloadModel data);
    public delegate void DownloadStarted(IUploadDownloadModel data);
    public delegate void DownloadProgress(IUploadDownloadModel data);
    public delegate void DownloadFailed(IUploadDownloadModel data);

    #endregion

    /// <summary>
    /// Holds fixed text keys, visible only inside this assembly, so the same spelling is used
    /// wherever they are needed.
    /// </summary>
    internal static class ModelStrings
    {
        #region Consts
        internal const string strSolutionModel = "SolutionModel";
        internal const string strProjectName = "ProjectName";
        internal const string strProjectID = "ProjectID";
        internal const string strProjectPaths = "ProjectPaths";
        internal const string strPath = "Path";
        internal const string strSearchModel = "SearchModel";
        internal const string strCaseSensitive = "CaseSensitive";
        internal const string strSearchInOne = "SearchInOne";
        internal const string strSearchArea = "SearchArea";
        internal const string strHistory = "History";
        internal const string strItem = "Item";
        internal const string strDriveProjectModel = "DriveProjectModel";
        internal const string strEntryPoint = "EntryPoint";
        internal const string strMode = "Mode";
        internal const string strHexView = "HexView";
        internal const string strActiveProgramPath = "ActiveProgramPath";
        internal const string strBreakpointsChangeTime = "BreakpointsChangeTime";
        internal const string strPathesToProgram = "PathesToProgram";
        internal const string strBreakpoints = "Breakpoints";
        /// <summary>
        /// Differs from strItem only in letter case; under ordinal comparison the two are different
        /// strings.
        /// </summary>
        internal const string stritem = "item";
        internal const string strItem_type = "item_type";
        internal const string strBreakpoint = "Breakpoint";
        internal const string strLine = "Line";
        internal const string strStatus = "Status";
        #endregion
    }
}
