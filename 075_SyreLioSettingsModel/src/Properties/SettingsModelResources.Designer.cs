namespace SyreLio.Settings.Model.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SettingsModelResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SettingsModelResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.Settings.Model.Properties.SettingsModelResources", typeof(SettingsModelResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AdvancedErrorProcessing_Description {
            get {
                return ResourceManager.GetString("AdvancedErrorProcessing_Description", resourceCulture);
            }
        }
        
        public static string AdvancedErrorProcessing_Name {
            get {
                return ResourceManager.GetString("AdvancedErrorProcessing_Name", resourceCulture);
            }
        }
        
        public static string ApplicationParametersFolder {
            get {
                return ResourceManager.GetString("ApplicationParametersFolder", resourceCulture);
            }
        }
        
        public static string ApplicationToolsFolder {
            get {
                return ResourceManager.GetString("ApplicationToolsFolder", resourceCulture);
            }
        }
        
        public static string ApplicationToolsSettings_Description {
            get {
                return ResourceManager.GetString("ApplicationToolsSettings_Description", resourceCulture);
            }
        }
        
        public static string ApplicationToolsSettings_Name {
            get {
                return ResourceManager.GetString("ApplicationToolsSettings_Name", resourceCulture);
            }
        }
        
        public static string ApplyModuloForNichols_Description {
            get {
                return ResourceManager.GetString("ApplyModuloForNichols_Description", resourceCulture);
            }
        }
        
        public static string ApplyModuloForNichols_Name {
            get {
                return ResourceManager.GetString("ApplyModuloForNichols_Name", resourceCulture);
            }
        }
        
        public static string Async__Event {
            get {
                return ResourceManager.GetString("Async__Event", resourceCulture);
            }
        }
        
        public static string AutomatedIdentificationFolder {
            get {
                return ResourceManager.GetString("AutomatedIdentificationFolder", resourceCulture);
            }
        }
        
        public static string CancelButtonToolTip {
            get {
                return ResourceManager.GetString("CancelButtonToolTip", resourceCulture);
            }
        }
        
        public static string CategoryName {
            get {
                return ResourceManager.GetString("CategoryName", resourceCulture);
            }
        }
        
        public static string ClearLogButtonAdv_Description {
            get {
                return ResourceManager.GetString("ClearLogButtonAdv_Description", resourceCulture);
            }
        }
        
        public static string ColorScheme_Description {
            get {
                return ResourceManager.GetString("ColorScheme_Description", resourceCulture);
            }
        }
        
        public static string ColorScheme_Name {
            get {
                return ResourceManager.GetString("ColorScheme_Name", resourceCulture);
            }
        }
        
        public static string CommunicationSettings_Description {
            get {
                return ResourceManager.GetString("CommunicationSettings_Description", resourceCulture);
            }
        }
        
        public static string CommunicationSettings_Name {
            get {
                return ResourceManager.GetString("CommunicationSettings_Name", resourceCulture);
            }
        }
        
        public static string DefaultWorkspace_Description {
            get {
                return ResourceManager.GetString("DefaultWorkspace_Description", resourceCulture);
            }
        }
        
        public static string DefaultWorkspace_Name {
            get {
                return ResourceManager.GetString("DefaultWorkspace_Name", resourceCulture);
            }
        }
        
        public static string DoubleNumberPresentation_Description {
            get {
                return ResourceManager.GetString("DoubleNumberPresentation_Description", resourceCulture);
            }
        }
        
        public static string DoubleNumberPresentation_Name {
            get {
                return ResourceManager.GetString("DoubleNumberPresentation_Name", resourceCulture);
            }
        }
        
        public static string DriveCommandMacrosFolder {
            get {
                return ResourceManager.GetString("DriveCommandMacrosFolder", resourceCulture);
            }
        }
        
        public static string DriveParametersFolder {
            get {
                return ResourceManager.GetString("DriveParametersFolder", resourceCulture);
            }
        }
        
        public static string DriveProgramLanguageDefinition_Description {
            get {
                return ResourceManager.GetString("DriveProgramLanguageDefinition_Description", resourceCulture);
            }
        }
        
        public static string DriveProgramLanguageDefinition_Name {
            get {
                return ResourceManager.GetString("DriveProgramLanguageDefinition_Name", resourceCulture);
            }
        }
        
        public static string DriveUserProjectsFolder {
            get {
                return ResourceManager.GetString("DriveUserProjectsFolder", resourceCulture);
            }
        }
        
        public static string DSPCompiler_Description {
            get {
                return ResourceManager.GetString("DSPCompiler_Description", resourceCulture);
            }
        }
        
        public static string DSPCompiler_Name {
            get {
                return ResourceManager.GetString("DSPCompiler_Name", resourceCulture);
            }
        }
        
        public static string ECAMTableEditorFolder {
            get {
                return ResourceManager.GetString("ECAMTableEditorFolder", resourceCulture);
            }
        }
        
        public static string Emergency_Event {
            get {
                return ResourceManager.GetString("Emergency_Event", resourceCulture);
            }
        }
        
        public static string Error_Policy_Event {
            get {
                return ResourceManager.GetString("Error_Policy_Event", resourceCulture);
            }
        }
        
        public static string ErrorMapping_Description {
            get {
                return ResourceManager.GetString("ErrorMapping_Description", resourceCulture);
            }
        }
        
        public static string ErrorMapping_Name {
            get {
                return ResourceManager.GetString("ErrorMapping_Name", resourceCulture);
            }
        }
        
        public static string ErrorMappingFolder {
            get {
                return ResourceManager.GetString("ErrorMappingFolder", resourceCulture);
            }
        }
        
        public static string EtherCATConfig_Description {
            get {
                return ResourceManager.GetString("EtherCATConfig_Description", resourceCulture);
            }
        }
        
        public static string EtherCATConfig_Name {
            get {
                return ResourceManager.GetString("EtherCATConfig_Name", resourceCulture);
            }
        }
        
        public static string EtherCATConfigSettingsFolder {
            get {
                return ResourceManager.GetString("EtherCATConfigSettingsFolder", resourceCulture);
            }
        }
        
        public static string EtherCATSlaveUserLibrary {
            get {
                return ResourceManager.GetString("EtherCATSlaveUserLibrary", resourceCulture);
            }
        }
        
        public static string EventTypeName {
            get {
                return ResourceManager.GetString("EventTypeName", resourceCulture);
            }
        }
        
        public static string FileLocations_Name {
            get {
                return ResourceManager.GetString("FileLocations_Name", resourceCulture);
            }
        }
        
        public static string FilterNonRelevantDevices_Description {
            get {
                return ResourceManager.GetString("FilterNonRelevantDevices_Description", resourceCulture);
            }
        }
        
        public static string General_Description {
            get {
                return ResourceManager.GetString("General_Description", resourceCulture);
            }
        }
        
        public static string General_Name {
            get {
                return ResourceManager.GetString("General_Name", resourceCulture);
            }
        }
        
        public static string Global_Async__Reply {
            get {
                return ResourceManager.GetString("Global_Async__Reply", resourceCulture);
            }
        }
        
        public static string GmasAxesMotionFolder {
            get {
                return ResourceManager.GetString("GmasAxesMotionFolder", resourceCulture);
            }
        }
        
        public static string GmasErrorMappingFolder {
            get {
                return ResourceManager.GetString("GmasErrorMappingFolder", resourceCulture);
            }
        }
        
        public static string GmasFilesFolder {
            get {
                return ResourceManager.GetString("GmasFilesFolder", resourceCulture);
            }
        }
        
        public static string GmasIECProgrammingSettings_Description {
            get {
                return ResourceManager.GetString("GmasIECProgrammingSettings_Description", resourceCulture);
            }
        }
        
        public static string GmasIECProgrammingSettings_Name {
            get {
                return ResourceManager.GetString("GmasIECProgrammingSettings_Name", resourceCulture);
            }
        }
        
        public static string GmasParametersFolder {
            get {
                return ResourceManager.GetString("GmasParametersFolder", resourceCulture);
            }
        }
        
        public static string GmasScriptsFolder {
            get {
                return ResourceManager.GetString("GmasScriptsFolder", resourceCulture);
            }
        }
        
        public static string Heartbeat_Event {
            get {
                return ResourceManager.GetString("Heartbeat_Event", resourceCulture);
            }
        }
        
        public static string Home_Ended {
            get {
                return ResourceManager.GetString("Home_Ended", resourceCulture);
            }
        }
        
        public static string IEC61131ProjectsFolder {
            get {
                return ResourceManager.GetString("IEC61131ProjectsFolder", resourceCulture);
            }
        }
        
        public static string LogFile_Name {
            get {
                return ResourceManager.GetString("LogFile_Name", resourceCulture);
            }
        }
        
        public static string Logger_Description {
            get {
                return ResourceManager.GetString("Logger_Description", resourceCulture);
            }
        }
        
        public static string Logger_Name {
            get {
                return ResourceManager.GetString("Logger_Name", resourceCulture);
            }
        }
        
        public static string LogLevel_Description {
            get {
                return ResourceManager.GetString("LogLevel_Description", resourceCulture);
            }
        }
        
        public static string LogLevel_Name {
            get {
                return ResourceManager.GetString("LogLevel_Name", resourceCulture);
            }
        }
        
        public static string Maestro_Connected {
            get {
                return ResourceManager.GetString("Maestro_Connected", resourceCulture);
            }
        }
        
        public static string Maestro_Disconnected {
            get {
                return ResourceManager.GetString("Maestro_Disconnected", resourceCulture);
            }
        }
        
        public static string Maestro_Moved_to_OP {
            get {
                return ResourceManager.GetString("Maestro_Moved_to_OP", resourceCulture);
            }
        }
        
        public static string Maestro_Moved_to_Pre_OP {
            get {
                return ResourceManager.GetString("Maestro_Moved_to_Pre_OP", resourceCulture);
            }
        }
        
        public static string MaestroEventLogger_Description {
            get {
                return ResourceManager.GetString("MaestroEventLogger_Description", resourceCulture);
            }
        }
        
        public static string MaestroEventLogger_Name {
            get {
                return ResourceManager.GetString("MaestroEventLogger_Name", resourceCulture);
            }
        }
        
        public static string MaestroEventLoggerSettingsFolder {
            get {
                return ResourceManager.GetString("MaestroEventLoggerSettingsFolder", resourceCulture);
            }
        }
        
        public static string MaestroStatusViewerFolder {
            get {
                return ResourceManager.GetString("MaestroStatusViewerFolder", resourceCulture);
            }
        }
        
        public static string MissingVar {
            get {
                return ResourceManager.GetString("MissingVar", resourceCulture);
            }
        }
        
        public static string ModbusConfigurationFolder {
            get {
                return ResourceManager.GetString("ModbusConfigurationFolder", resourceCulture);
            }
        }
        
        public static string Motion_Ended {
            get {
                return ResourceManager.GetString("Motion_Ended", resourceCulture);
            }
        }
        
        public static string MoveAndSettle_Description {
            get {
                return ResourceManager.GetString("MoveAndSettle_Description", resourceCulture);
            }
        }
        
        public static string MoveAndSettle_Name {
            get {
                return ResourceManager.GetString("MoveAndSettle_Name", resourceCulture);
            }
        }
        
        public static string MoveAndSettleFolder {
            get {
                return ResourceManager.GetString("MoveAndSettleFolder", resourceCulture);
            }
        }
        
        public static string MultiAxesMotionFolder {
            get {
                return ResourceManager.GetString("MultiAxesMotionFolder", resourceCulture);
            }
        }
        
        public static string Node_Connected {
            get {
                return ResourceManager.GetString("Node_Connected", resourceCulture);
            }
        }
        
        public static string Node_Error {
            get {
                return ResourceManager.GetString("Node_Error", resourceCulture);
            }
        }
        
        public static string Node_Init_Finished {
            get {
                return ResourceManager.GetString("Node_Init_Finished", resourceCulture);
            }
        }
        
        public static string Notification_Event {
            get {
                return ResourceManager.GetString("Notification_Event", resourceCulture);
            }
        }
        
        public static string ObjectLocation_Description {
            get {
                return ResourceManager.GetString("ObjectLocation_Description", resourceCulture);
            }
        }
        
        public static string OkButtonToolTip {
            get {
                return ResourceManager.GetString("OkButtonToolTip", resourceCulture);
            }
        }
        
        public static string OpenDriveProgramLanguageDefinitionLabelButton_Description {
            get {
                return ResourceManager.GetString("OpenDriveProgramLanguageDefinitionLabelButton_Description", resourceCulture);
            }
        }
        
        public static string OpenLogButtonAdv_Description {
            get {
                return ResourceManager.GetString("OpenLogButtonAdv_Description", resourceCulture);
            }
        }
        
        public static string PathEditor_Description {
            get {
                return ResourceManager.GetString("PathEditor_Description", resourceCulture);
            }
        }
        
        public static string PathEditor_Name {
            get {
                return ResourceManager.GetString("PathEditor_Name", resourceCulture);
            }
        }
        
        public static string PathEditorFolder {
            get {
                return ResourceManager.GetString("PathEditorFolder", resourceCulture);
            }
        }
        
        public static string PDO_Received {
            get {
                return ResourceManager.GetString("PDO_Received", resourceCulture);
            }
        }
        
        public static string ReadOnlyGenericParameters_Description {
            get {
                return ResourceManager.GetString("ReadOnlyGenericParameters_Description", resourceCulture);
            }
        }
        
        public static string ReadOnlyObjectLocalizationParameters_Description {
            get {
                return ResourceManager.GetString("ReadOnlyObjectLocalizationParameters_Description", resourceCulture);
            }
        }
        
        public static string ReadOnlyTunerParameters_Description {
            get {
                return ResourceManager.GetString("ReadOnlyTunerParameters_Description", resourceCulture);
            }
        }
        
        public static string ReadOnlyVisualizationParameters_Description {
            get {
                return ResourceManager.GetString("ReadOnlyVisualizationParameters_Description", resourceCulture);
            }
        }
        
        public static string RecorderFolder {
            get {
                return ResourceManager.GetString("RecorderFolder", resourceCulture);
            }
        }
        
        public static string RecorderGeneralSettings_Description {
            get {
                return ResourceManager.GetString("RecorderGeneralSettings_Description", resourceCulture);
            }
        }
        
        public static string RecorderGeneralSettings_Name {
            get {
                return ResourceManager.GetString("RecorderGeneralSettings_Name", resourceCulture);
            }
        }
        
        public static string RecorderSettingsFolder {
            get {
                return ResourceManager.GetString("RecorderSettingsFolder", resourceCulture);
            }
        }
        
        public static string SaveTunerInternalData_Description {
            get {
                return ResourceManager.GetString("SaveTunerInternalData_Description", resourceCulture);
            }
        }
        
        public static string SaveTunerInternalData_Name {
            get {
                return ResourceManager.GetString("SaveTunerInternalData_Name", resourceCulture);
            }
        }
        
        public static string ShowAxisSmartTerminalSettingsCheckBoxAdv_Description {
            get {
                return ResourceManager.GetString("ShowAxisSmartTerminalSettingsCheckBoxAdv_Description", resourceCulture);
            }
        }
        
        public static string ShowCommandSmartTerminalSettingsCheckBoxAdv_Description {
            get {
                return ResourceManager.GetString("ShowCommandSmartTerminalSettingsCheckBoxAdv_Description", resourceCulture);
            }
        }
        
        public static string ShowUserProjectsCheckBox_Description {
            get {
                return ResourceManager.GetString("ShowUserProjectsCheckBox_Description", resourceCulture);
            }
        }
        
        public static string SmartTerminal_Description {
            get {
                return ResourceManager.GetString("SmartTerminal_Description", resourceCulture);
            }
        }
        
        public static string SmartTerminal_Name {
            get {
                return ResourceManager.GetString("SmartTerminal_Name", resourceCulture);
            }
        }
        
        public static string StatusMonitorFolder {
            get {
                return ResourceManager.GetString("StatusMonitorFolder", resourceCulture);
            }
        }
        
        public static string Stop_on_Limit {
            get {
                return ResourceManager.GetString("Stop_on_Limit", resourceCulture);
            }
        }
        
        public static string Table_Underflow {
            get {
                return ResourceManager.GetString("Table_Underflow", resourceCulture);
            }
        }
        
        public static string TerminalFolder {
            get {
                return ResourceManager.GetString("TerminalFolder", resourceCulture);
            }
        }
        
        public static string Touch_Probe_Ended {
            get {
                return ResourceManager.GetString("Touch_Probe_Ended", resourceCulture);
            }
        }
        
        public static string TunerParameters_Description {
            get {
                return ResourceManager.GetString("TunerParameters_Description", resourceCulture);
            }
        }
        
        public static string TunerParameters_Name {
            get {
                return ResourceManager.GetString("TunerParameters_Name", resourceCulture);
            }
        }
        
        public static string TunerSettings_Description {
            get {
                return ResourceManager.GetString("TunerSettings_Description", resourceCulture);
            }
        }
        
        public static string TunerSettings_Name {
            get {
                return ResourceManager.GetString("TunerSettings_Name", resourceCulture);
            }
        }
        
        public static string TuningWizardFolder {
            get {
                return ResourceManager.GetString("TuningWizardFolder", resourceCulture);
            }
        }
        
        public static string UpAndDownArrayFilter_Description {
            get {
                return ResourceManager.GetString("UpAndDownArrayFilter_Description", resourceCulture);
            }
        }
        
        public static string UpAndDownArrayFilter_Name {
            get {
                return ResourceManager.GetString("UpAndDownArrayFilter_Name", resourceCulture);
            }
        }
        
        public static string UpdateAndNewsPage_Description {
            get {
                return ResourceManager.GetString("UpdateAndNewsPage_Description", resourceCulture);
            }
        }
        
        public static string UpdateAndNewsPage_Name {
            get {
                return ResourceManager.GetString("UpdateAndNewsPage_Name", resourceCulture);
            }
        }
        
        public static string UploadArrayFilterSettingsFolder {
            get {
                return ResourceManager.GetString("UploadArrayFilterSettingsFolder", resourceCulture);
            }
        }
        
        public static string UserFiles_Description {
            get {
                return ResourceManager.GetString("UserFiles_Description", resourceCulture);
            }
        }
        
        public static string UserFiles_Name {
            get {
                return ResourceManager.GetString("UserFiles_Name", resourceCulture);
            }
        }
        
        public static string Visualization_Description {
            get {
                return ResourceManager.GetString("Visualization_Description", resourceCulture);
            }
        }
        
        public static string Visualization_Name {
            get {
                return ResourceManager.GetString("Visualization_Name", resourceCulture);
            }
        }
        
        public static string WorkspaceFilesDownload_Description {
            get {
                return ResourceManager.GetString("WorkspaceFilesDownload_Description", resourceCulture);
            }
        }
        
        public static string WorkspaceFilesDownload_Name {
            get {
                return ResourceManager.GetString("WorkspaceFilesDownload_Name", resourceCulture);
            }
        }
        
        public static string WorkspaceFilesDownloadFolder {
            get {
                return ResourceManager.GetString("WorkspaceFilesDownloadFolder", resourceCulture);
            }
        }
        
        public static string WorkspaceFilesExportFolder {
            get {
                return ResourceManager.GetString("WorkspaceFilesExportFolder", resourceCulture);
            }
        }
        
        public static string WorkspacesFolder {
            get {
                return ResourceManager.GetString("WorkspacesFolder", resourceCulture);
            }
        }
        
        public static string WorkspaceTree_Description {
            get {
                return ResourceManager.GetString("WorkspaceTree_Description", resourceCulture);
            }
        }
        
        public static string WorkspaceTree_Name {
            get {
                return ResourceManager.GetString("WorkspaceTree_Name", resourceCulture);
            }
        }
    }
}
