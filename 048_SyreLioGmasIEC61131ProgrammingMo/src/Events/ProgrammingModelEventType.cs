namespace SyreLio.GmasIEC61131Programming.Model.Events
{
    /// <summary>
    /// Members take implicit integer values in declaration order, starting at zero, so inserting,
    /// removing or reordering a member shifts every later value. Anything that stores, sends or
    /// compares these numerically would then read a different event. Since ProjectSave is zero, a
    /// default or uninitialised value of this type reads as ProjectSave rather than as "no event".
    /// </summary>
    public enum ProgrammingModelEventType
    {
        /// <summary>
        /// Save project's forms, editors, drivers settings, 
        /// </summary>
        ProjectSave,
        ProjectEditing,
        /// <summary>
        /// update all tab pages in a project. Activates enabled tab page
        /// </summary>
        ProjectBuilding,
        ProjectUpToDate,
        ProjectCompilationSucceeded,
        ProjectCompilationFailed,
        ProjectRunning,
        ProjectDebugging,
        ProjectStepping,
        ProjectTiming,
        ClearOutput,
        OutputMessage,
        BuildOutputMessage,
        RuntimeOutputMessage,
        /// <summary>
        /// Create new monitor output window
        /// </summary>
        RuntimeOutputInitialize,
        /// <summary>
        /// close monitor output window
        /// </summary>
        RuntimeOutputUninitialize,
        OutputCrossRefMessage,
        OutputCrossRefClear,
        OutputCrossRefSelect,
        OutputCrossRefNextLine,
        OutputCrossRefPrevLine,
        /// <summary>
        /// Open and focus program editor tab page
        /// </summary>
        AddProgramEditor,
        /// <summary>
        /// Open and focus program editor tab page. Second edit of the same program is allowed
        /// </summary>
        AddProgramEditorEx,
        /// <summary>
        /// Open and focus graphic editor tab page
        /// </summary>
        AddGraphicEditor,
        /// <summary>
        /// Open and focus graphic editor tab page. Second edit of the same diagram is allowed
        /// or second edit of the diagram in another editor
        /// </summary>
        AddGraphicEditorEx,
        AddDictionaryEditor,
        /// <summary>
        /// Open and focus drivers editor tab page
        /// </summary>
        AddProfilesEditor,
        /// <summary>
        /// Open drivers editor tab page and assign it to the drivers node
        /// </summary>
        AddProfilesEditorToTree,
        RemProfilesEditorFromTree,
        /// <summary>
        /// Open structure editor tab page
        /// </summary>
        AddDataTypesEditor,
        /// <summary>
        /// Open structure editor tab page in modal dialog
        /// </summary>
        AddDataTypesEditorModal,
        /// <summary>
        /// Open structure editor tab page and assign it to the structure node
        /// </summary>
        AddDataTypesEditorToTree,
        RemDataTypesEditorFromTree,
        AddGlobalDefinesEditor,
        AddGlobalDefinesEditorToTree,
        RemGlobalDefinesEditorFromTree,
        /// <summary>
        /// Each member is a separate value with no built-in link to any other, so this and the
        /// restore event below are not tied together by the enum. Any pairing depends entirely on
        /// how handlers use them.
        /// </summary>
        TemporaryCloseAllProjectEditors,
        RestoreTemporaryClosedProjectEditors,
        CloseAllProjectEditors,
        CloseProgramEditor,
        CloseGraphicEditor,
        EnableDebuggingProject,
        ShowAllProjectBreakpoints,
        ShowAllProgramBreakpoints,
        BuildTree,
        /// <summary>
        /// Serilalize project (and parent solution) to xml file
        /// </summary>
        SerializeTree,
        /// <summary>
        /// Serilalize project (without parent solution) to xml file
        /// </summary>
        SerializeProjectTree,
        RefreshProjectsTreeItem,
        RenameProjectsTreeItem,
        RefreshTargetsTreeItem,
        UpdateGraphicsTree,
        /// <summary>
        /// Connected and disconnected are distinct values rather than one event with a flag, so
        /// each handler has to handle both members.
        /// </summary>
        TargetConnected,
        TargetDisconnected,
        Context,
        UpdateAccessibility,
        AccessDenied,
        AccessAllowed,
        InsertProjectsItem,
        RemoveProjectsItem,
        RefreshProjectsItem,
        ReopenProjectsItem,
        CalculateUnsavedFiles,
        SaveUnsavedFiles,
        ResetModifiedFlagForUnsavedFiles,
        SelectVariable,
        SendToSpylist,
        /// <summary>
        /// Refreshes only graphics tree editor ControlView and GraphicProgram node layout
        /// </summary>
        RefreshProjectsItemLayout,
        RefreshAllPages,
        UpdateEditorContext,
        /// <summary>
        /// Updates all breakpoint contexts
        /// </summary>
        UpdateBreakpointContext,
        EditorCommand,
        SaveFile,
        RefreshProfile,
        RefreshProfiles,
        MessagePrefixFormat,
        FindText,
        SelectUdfbInstance,
        ShowFBInfo,
        FindPouInTheTree,
        /// <summary>
        /// Adding a new member after this one keeps all existing numeric values unchanged.
        /// </summary>
        FindFolderInTheTree,
        StructuresUpdateOnTree,
        FunctionBlockUpdateOnTree,
        /// <summary>
        /// The project was saved (raised after ProjectSave has been waited on).
        /// </summary>
        ProjectSaved,
        IsApplicationRunning,
        ChangingApplicationStatusSucceeded,
        SetConditionalPoints,
        /// <summary>
        /// A breakpoint of the project was set or removed.
        /// </summary>
        BreakpointChanged,
        /// <summary>
        /// A project was added to the projects list.
        /// </summary>
        ProjectCreated,
        /// <summary>
        /// The last project was removed from the projects list.
        /// </summary>
        LastProjectRemoved
    }
}
