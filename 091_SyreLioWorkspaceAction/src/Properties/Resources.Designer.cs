namespace SyreLio.Workspace.Action.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Workspace.Action.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Are
        {
            get { return ResourceManager.GetString("Are", resourceCulture); }
        }

        internal static string BootMode_Firmware
        {
            get { return ResourceManager.GetString("BootMode_Firmware", resourceCulture); }
        }

        internal static string CannotLoadConfigurationFiles_ErrorTitle
        {
            get { return ResourceManager.GetString("CannotLoadConfigurationFiles_ErrorTitle", resourceCulture); }
        }

        internal static string ChangeMaestroToOperationalMode_Message
        {
            get { return ResourceManager.GetString("ChangeMaestroToOperationalMode_Message", resourceCulture); }
        }

        internal static string ChangeMaestroToOperationalMode_title
        {
            get { return ResourceManager.GetString("ChangeMaestroToOperationalMode_title", resourceCulture); }
        }

        internal static string ChangingToOperational
        {
            get { return ResourceManager.GetString("ChangingToOperational", resourceCulture); }
        }

        internal static string CheckMaestroState_Heading
        {
            get { return ResourceManager.GetString("CheckMaestroState_Heading", resourceCulture); }
        }

        internal static string CloseSingleAxisUploadDownloadPreventing_PrefixHeaderText
        {
            get { return ResourceManager.GetString("CloseSingleAxisUploadDownloadPreventing_PrefixHeaderText", resourceCulture); }
        }

        internal static string Connecting
        {
            get { return ResourceManager.GetString("Connecting", resourceCulture); }
        }

        internal static string CreateTitle
        {
            get { return ResourceManager.GetString("CreateTitle", resourceCulture); }
        }

        internal static string CriticalError
        {
            get { return ResourceManager.GetString("CriticalError", resourceCulture); }
        }

        internal static string Did_not_succeed_in_changing_the_ConfigMode
        {
            get { return ResourceManager.GetString("Did_not_succeed_in_changing_the_ConfigMode", resourceCulture); }
        }

        internal static string DoYouWantToRestoreWorkspace
        {
            get { return ResourceManager.GetString("DoYouWantToRestoreWorkspace", resourceCulture); }
        }

        internal static string DoYouWantToSaveWorkspace
        {
            get { return ResourceManager.GetString("DoYouWantToSaveWorkspace", resourceCulture); }
        }

        internal static string DoYoyWantTOSaveWorkspace
        {
            get { return ResourceManager.GetString("DoYoyWantTOSaveWorkspace", resourceCulture); }
        }

        internal static string DownloadMaestroResource_TargetNotConnected
        {
            get { return ResourceManager.GetString("DownloadMaestroResource_TargetNotConnected", resourceCulture); }
        }

        internal static string DownloadMaestroResource_userProgramIsRunningMsg
        {
            get { return ResourceManager.GetString("DownloadMaestroResource_userProgramIsRunningMsg", resourceCulture); }
        }

        internal static string Download_GMAS_Resource
        {
            get { return ResourceManager.GetString("Download_GMAS_Resource", resourceCulture); }
        }

        internal static string Download_failed__source_file_not_found_
        {
            get { return ResourceManager.GetString("Download_failed__source_file_not_found_", resourceCulture); }
        }

        internal static string Download_resource_failed_for_
        {
            get { return ResourceManager.GetString("Download_resource_failed_for_", resourceCulture); }
        }

        internal static string Error_DriverCommandFailed
        {
            get { return ResourceManager.GetString("Error_DriverCommandFailed", resourceCulture); }
        }

        internal static string FailedToOpenFolder
        {
            get { return ResourceManager.GetString("FailedToOpenFolder", resourceCulture); }
        }

        internal static string FileExistsMessage
        {
            get { return ResourceManager.GetString("FileExistsMessage", resourceCulture); }
        }

        internal static string FileExistsMessageTitle
        {
            get { return ResourceManager.GetString("FileExistsMessageTitle", resourceCulture); }
        }

        internal static string FolderIsNotEmpty
        {
            get { return ResourceManager.GetString("FolderIsNotEmpty", resourceCulture); }
        }

        internal static string FolderIsNotEmptyDoYouWantToDeleteContent
        {
            get { return ResourceManager.GetString("FolderIsNotEmptyDoYouWantToDeleteContent", resourceCulture); }
        }

        internal static string FolderNotFound
        {
            get { return ResourceManager.GetString("FolderNotFound", resourceCulture); }
        }

        internal static string FromFormat
        {
            get { return ResourceManager.GetString("FromFormat", resourceCulture); }
        }

        internal static string GMAS_Is_Modifying
        {
            get { return ResourceManager.GetString("GMAS_Is_Modifying", resourceCulture); }
        }

        internal static string GMAS_Is_Modifying_NotChange
        {
            get { return ResourceManager.GetString("GMAS_Is_Modifying_NotChange", resourceCulture); }
        }

        internal static string GMAS_Target_CheckTimerStatus_Device_not_responding__Establish_connection_fault__Please_try_to_reconnect_manually_
        {
            get { return ResourceManager.GetString("GMAS_Target_CheckTimerStatus_Device_not_responding__Establish_connection_fault__Please_try_to_reconnect_manually_", resourceCulture); }
        }

        internal static string GMAS_Target_CheckTimerStatus_SyreLio
        {
            get { return ResourceManager.GetString("GMAS_Target_CheckTimerStatus_SyreLio", resourceCulture); }
        }

        internal static string GMAS_TypeErrorMessageTitle
        {
            get { return ResourceManager.GetString("GMAS_TypeErrorMessageTitle", resourceCulture); }
        }

        internal static string GMAS_TypeErrorMessageUnknown
        {
            get { return ResourceManager.GetString("GMAS_TypeErrorMessageUnknown", resourceCulture); }
        }

        internal static string Gallerex_Application_Studio
        {
            get { return ResourceManager.GetString("Gallerex_Application_Studio", resourceCulture); }
        }

        internal static string GetMaestroState
        {
            get { return ResourceManager.GetString("GetMaestroState", resourceCulture); }
        }

        internal static string IncompatibleMaestroVersion
        {
            get { return ResourceManager.GetString("IncompatibleMaestroVersion", resourceCulture); }
        }

        internal static string Is
        {
            get { return ResourceManager.GetString("Is", resourceCulture); }
        }

        internal static string LocationTitle
        {
            get { return ResourceManager.GetString("LocationTitle", resourceCulture); }
        }

        internal static string MaestroDownloadOnProgress_Config
        {
            get { return ResourceManager.GetString("MaestroDownloadOnProgress_Config", resourceCulture); }
        }

        internal static string MaestroDownloadOnProgress_Resource
        {
            get { return ResourceManager.GetString("MaestroDownloadOnProgress_Resource", resourceCulture); }
        }

        internal static string MaestroResourceUploadedErrMsgFileSize0
        {
            get { return ResourceManager.GetString("MaestroResourceUploadedErrMsgFileSize0", resourceCulture); }
        }

        internal static string New
        {
            get { return ResourceManager.GetString("New", resourceCulture); }
        }

        internal static string NewWorkspace
        {
            get { return ResourceManager.GetString("NewWorkspace", resourceCulture); }
        }

        internal static string NoDefaultWorkspaceDefined
        {
            get { return ResourceManager.GetString("NoDefaultWorkspaceDefined", resourceCulture); }
        }

        internal static string NoDefaultWorkspaceDefined_Message
        {
            get { return ResourceManager.GetString("NoDefaultWorkspaceDefined_Message", resourceCulture); }
        }

        internal static string OpemWorkSpaceLoadingText
        {
            get { return ResourceManager.GetString("OpemWorkSpaceLoadingText", resourceCulture); }
        }

        internal static string Open
        {
            get { return ResourceManager.GetString("Open", resourceCulture); }
        }

        internal static string OpenWorkspaceSystemTreeAction_GetOpenFileDialog_Open_Workspace
        {
            get { return ResourceManager.GetString("OpenWorkspaceSystemTreeAction_GetOpenFileDialog_Open_Workspace", resourceCulture); }
        }

        internal static string ParsingDefaultPersonalityWarningMessage
        {
            get { return ResourceManager.GetString("ParsingDefaultPersonalityWarningMessage", resourceCulture); }
        }

        internal static string ParsingDefaultPersonalityWarningTitle
        {
            get { return ResourceManager.GetString("ParsingDefaultPersonalityWarningTitle", resourceCulture); }
        }

        internal static string ParsingPersonalityWarningMessage
        {
            get { return ResourceManager.GetString("ParsingPersonalityWarningMessage", resourceCulture); }
        }

        internal static string ParsingPersonalityWarningTitle
        {
            get { return ResourceManager.GetString("ParsingPersonalityWarningTitle", resourceCulture); }
        }

        internal static string ResetGmasDialogText
        {
            get { return ResourceManager.GetString("ResetGmasDialogText", resourceCulture); }
        }

        internal static string ResetSystemErrorsFailed
        {
            get { return ResourceManager.GetString("ResetSystemErrorsFailed", resourceCulture); }
        }

        internal static string ResetSystemErrorsFailedWithDetails
        {
            get { return ResourceManager.GetString("ResetSystemErrorsFailedWithDetails", resourceCulture); }
        }

        internal static string RestoreWorkspace
        {
            get { return ResourceManager.GetString("RestoreWorkspace", resourceCulture); }
        }

        internal static string SaveTitle
        {
            get { return ResourceManager.GetString("SaveTitle", resourceCulture); }
        }

        internal static string SaveWorkspace
        {
            get { return ResourceManager.GetString("SaveWorkspace", resourceCulture); }
        }

        internal static string SaveWorkspaceAs
        {
            get { return ResourceManager.GetString("SaveWorkspaceAs", resourceCulture); }
        }

        internal static string System_Tree
        {
            get { return ResourceManager.GetString("System_Tree", resourceCulture); }
        }

        internal static string TargetIsOffline
        {
            get { return ResourceManager.GetString("TargetIsOffline", resourceCulture); }
        }

        internal static string ThereAreConnectedDevices
        {
            get { return ResourceManager.GetString("ThereAreConnectedDevices", resourceCulture); }
        }

        internal static string UploadPersonality
        {
            get { return ResourceManager.GetString("UploadPersonality", resourceCulture); }
        }

        internal static string UploadPersonalityWarningMessage
        {
            get { return ResourceManager.GetString("UploadPersonalityWarningMessage", resourceCulture); }
        }

        internal static string UploadPersonalityWarningTitle
        {
            get { return ResourceManager.GetString("UploadPersonalityWarningTitle", resourceCulture); }
        }

        internal static string UploadSingleAxisPersonalityModel_FailedToConnectError
        {
            get { return ResourceManager.GetString("UploadSingleAxisPersonalityModel_FailedToConnectError", resourceCulture); }
        }

        internal static string With
        {
            get { return ResourceManager.GetString("With", resourceCulture); }
        }

        internal static string WithFormat
        {
            get { return ResourceManager.GetString("WithFormat", resourceCulture); }
        }

        internal static string WorkspaceExpandFileHeader
        {
            get { return ResourceManager.GetString("WorkspaceExpandFileHeader", resourceCulture); }
        }

        internal static string WorkspaceExpandFileName
        {
            get { return ResourceManager.GetString("WorkspaceExpandFileName", resourceCulture); }
        }

        internal static string WorkspaceFileDialogFilter
        {
            get { return ResourceManager.GetString("WorkspaceFileDialogFilter", resourceCulture); }
        }

        internal static string WorkspaceNameTitle
        {
            get { return ResourceManager.GetString("WorkspaceNameTitle", resourceCulture); }
        }
    }
}
