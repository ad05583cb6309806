namespace SyreLio.Ribbons.ViewModel.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Ribbons.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ActivateAllButtonText
        {
            get { return ResourceManager.GetString("ActivateAllButtonText", resourceCulture); }
        }

        public static string ActivateButtonText
        {
            get { return ResourceManager.GetString("ActivateButtonText", resourceCulture); }
        }

        public static string BreakpointsForProgramPanelToolTip
        {
            get { return ResourceManager.GetString("BreakpointsForProgramPanelToolTip", resourceCulture); }
        }

        public static string BreakpointsForProjectPanelToolTip
        {
            get { return ResourceManager.GetString("BreakpointsForProjectPanelToolTip", resourceCulture); }
        }

        public static string BreakpointsForSubstepProgramPanelToolTip
        {
            get { return ResourceManager.GetString("BreakpointsForSubstepProgramPanelToolTip", resourceCulture); }
        }

        public static string BreakpointsPanelToolTip
        {
            get { return ResourceManager.GetString("BreakpointsPanelToolTip", resourceCulture); }
        }

        public static string DataTypesPanelToolTip
        {
            get { return ResourceManager.GetString("DataTypesPanelToolTip", resourceCulture); }
        }

        public static string DeactivateAllButtonText
        {
            get { return ResourceManager.GetString("DeactivateAllButtonText", resourceCulture); }
        }

        public static string DeactivateButtonText
        {
            get { return ResourceManager.GetString("DeactivateButtonText", resourceCulture); }
        }

        public static string DefaultColumnHeader
        {
            get { return ResourceManager.GetString("DefaultColumnHeader", resourceCulture); }
        }

        public static string DescriptionColumnHeader
        {
            get { return ResourceManager.GetString("DescriptionColumnHeader", resourceCulture); }
        }

        public static string DriveLoadText
        {
            get { return ResourceManager.GetString("DriveLoadText", resourceCulture); }
        }

        public static string DriveProgrammingRibbon_startDebuggingButtonContinueText
        {
            get { return ResourceManager.GetString("DriveProgrammingRibbon_startDebuggingButtonContinueText", resourceCulture); }
        }

        public static string DriveProgrammingRibbon_startDebuggingButtonContinueTooltipText
        {
            get { return ResourceManager.GetString("DriveProgrammingRibbon_startDebuggingButtonContinueTooltipText", resourceCulture); }
        }

        public static string DriveProgrammingRibbon_startDebuggingButtonText
        {
            get { return ResourceManager.GetString("DriveProgrammingRibbon_startDebuggingButtonText", resourceCulture); }
        }

        public static string DriveProgrammingRibbon_startDebuggingButtonTooltipText
        {
            get { return ResourceManager.GetString("DriveProgrammingRibbon_startDebuggingButtonTooltipText", resourceCulture); }
        }

        public static string DriveSaveText
        {
            get { return ResourceManager.GetString("DriveSaveText", resourceCulture); }
        }

        public static string EcamTableEditorActivateAllButtonToolTip
        {
            get { return ResourceManager.GetString("EcamTableEditorActivateAllButtonToolTip", resourceCulture); }
        }

        public static string EcamTableEditorActivateButtonToolTip
        {
            get { return ResourceManager.GetString("EcamTableEditorActivateButtonToolTip", resourceCulture); }
        }

        public static string EcamTableEditorDeactivateAllButtonToolTip
        {
            get { return ResourceManager.GetString("EcamTableEditorDeactivateAllButtonToolTip", resourceCulture); }
        }

        public static string EcamTableEditorDeactivateButtonToolTip
        {
            get { return ResourceManager.GetString("EcamTableEditorDeactivateButtonToolTip", resourceCulture); }
        }

        public static string EditDataTypesPanelToolTip
        {
            get { return ResourceManager.GetString("EditDataTypesPanelToolTip", resourceCulture); }
        }

        public static string EditGlobalDefinesPanelToolTip
        {
            get { return ResourceManager.GetString("EditGlobalDefinesPanelToolTip", resourceCulture); }
        }

        public static string EditGraphicPanelToolTip
        {
            get { return ResourceManager.GetString("EditGraphicPanelToolTip", resourceCulture); }
        }

        public static string EditProfilesPanelToolTip
        {
            get { return ResourceManager.GetString("EditProfilesPanelToolTip", resourceCulture); }
        }

        public static string EditProgramPanelToolTip
        {
            get { return ResourceManager.GetString("EditProgramPanelToolTip", resourceCulture); }
        }

        public static string EditSubstepProgramPanelToolTip
        {
            get { return ResourceManager.GetString("EditSubstepProgramPanelToolTip", resourceCulture); }
        }

        public static string EditVariablesPanelToolTip
        {
            get { return ResourceManager.GetString("EditVariablesPanelToolTip", resourceCulture); }
        }

        public static string EmergencyButtonToolTip1
        {
            get { return ResourceManager.GetString("EmergencyButtonToolTip1", resourceCulture); }
        }

        public static string EmergencyButtonToolTip2
        {
            get { return ResourceManager.GetString("EmergencyButtonToolTip2", resourceCulture); }
        }

        public static string EmergencyButtonToolTip3
        {
            get { return ResourceManager.GetString("EmergencyButtonToolTip3", resourceCulture); }
        }

        public static string EtherCATConfigRibbon_InitializeMasterPanel_
        {
            get { return ResourceManager.GetString("EtherCATConfigRibbon_InitializeMasterPanel_", resourceCulture); }
        }

        public static string EtherCATConfigRibbon_UpdateButtonsEnable_Scan_bus
        {
            get { return ResourceManager.GetString("EtherCATConfigRibbon_UpdateButtonsEnable_Scan_bus", resourceCulture); }
        }

        public static string ExperimentContinueButtonText
        {
            get { return ResourceManager.GetString("ExperimentContinueButtonText", resourceCulture); }
        }

        public static string ExperimentContinueButtonToolTip
        {
            get { return ResourceManager.GetString("ExperimentContinueButtonToolTip", resourceCulture); }
        }

        public static string ExperimentContinueFromRunningLineButtonToolTip
        {
            get { return ResourceManager.GetString("ExperimentContinueFromRunningLineButtonToolTip", resourceCulture); }
        }

        public static string ExperimentStartButtonText
        {
            get { return ResourceManager.GetString("ExperimentStartButtonText", resourceCulture); }
        }

        public static string ExperimentStartButtonToolTip
        {
            get { return ResourceManager.GetString("ExperimentStartButtonToolTip", resourceCulture); }
        }

        public static string FindGlobalDefinesPanelText
        {
            get { return ResourceManager.GetString("FindGlobalDefinesPanelText", resourceCulture); }
        }

        public static string FindInGlobalDefinesPanelToolTip
        {
            get { return ResourceManager.GetString("FindInGlobalDefinesPanelToolTip", resourceCulture); }
        }

        public static string FindInGraphicPanelToolTip
        {
            get { return ResourceManager.GetString("FindInGraphicPanelToolTip", resourceCulture); }
        }

        public static string FindInProgramPanelToolTip
        {
            get { return ResourceManager.GetString("FindInProgramPanelToolTip", resourceCulture); }
        }

        public static string FindInSubstepProgramPanelToolTip
        {
            get { return ResourceManager.GetString("FindInSubstepProgramPanelToolTip", resourceCulture); }
        }

        public static string FindPanelText
        {
            get { return ResourceManager.GetString("FindPanelText", resourceCulture); }
        }

        public static string GlobalDefinesPanelToolTip
        {
            get { return ResourceManager.GetString("GlobalDefinesPanelToolTip", resourceCulture); }
        }

        public static string GMASParametresExplorerGMASLoadButtonToolTip
        {
            get { return ResourceManager.GetString("GMASParametresExplorerGMASLoadButtonToolTip", resourceCulture); }
        }

        public static string GMASParametresExplorerGMASSaveButtonToolTip
        {
            get { return ResourceManager.GetString("GMASParametresExplorerGMASSaveButtonToolTip", resourceCulture); }
        }

        public static string GoButtonText
        {
            get { return ResourceManager.GetString("GoButtonText", resourceCulture); }
        }

        public static string GraphicPanelText
        {
            get { return ResourceManager.GetString("GraphicPanelText", resourceCulture); }
        }

        public static string GraphicPanelToolTip
        {
            get { return ResourceManager.GetString("GraphicPanelToolTip", resourceCulture); }
        }

        public static string Identify
        {
            get { return ResourceManager.GetString("Identify", resourceCulture); }
        }

        public static string IdentifyTooltip
        {
            get { return ResourceManager.GetString("IdentifyTooltip", resourceCulture); }
        }

        public static string IllegalNumOfAxes
        {
            get { return ResourceManager.GetString("IllegalNumOfAxes", resourceCulture); }
        }

        public static string IllegalStartFromAxis
        {
            get { return ResourceManager.GetString("IllegalStartFromAxis", resourceCulture); }
        }

        public static string InvalidNumber
        {
            get { return ResourceManager.GetString("InvalidNumber", resourceCulture); }
        }

        public static string MaxColumnHeader
        {
            get { return ResourceManager.GetString("MaxColumnHeader", resourceCulture); }
        }

        public static string MaxNumOfAxesError
        {
            get { return ResourceManager.GetString("MaxNumOfAxesError", resourceCulture); }
        }

        public static string MinColumnHeader
        {
            get { return ResourceManager.GetString("MinColumnHeader", resourceCulture); }
        }

        public static string NoToolSelectedForAssignmentWarning
        {
            get { return ResourceManager.GetString("NoToolSelectedForAssignmentWarning", resourceCulture); }
        }

        public static string PermissionsColumnHeader
        {
            get { return ResourceManager.GetString("PermissionsColumnHeader", resourceCulture); }
        }

        public static string ProfilesPanelToolTip
        {
            get { return ResourceManager.GetString("ProfilesPanelToolTip", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBreakpointsName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBreakpointsName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBuildContinueRunningProjectComment
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBuildContinueRunningProjectComment", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBuildContinueRunningProjectName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBuildContinueRunningProjectName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBuildName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBuildName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBuildStartProjectComment
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBuildStartProjectComment", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelBuildStartProjectName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelBuildStartProjectName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelDebugContinueDebuggingComment
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelDebugContinueDebuggingComment", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelDebugContinueDebuggingName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelDebugContinueDebuggingName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelDebugName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelDebugName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelDebugStartDebuggingComment
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelDebugStartDebuggingComment", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelDebugStartDebuggingName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelDebugStartDebuggingName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelEditName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelEditName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelFindName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelFindName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelProjectName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelProjectName", resourceCulture); }
        }

        public static string ProgrammingToolStripPanelSolutionName
        {
            get { return ResourceManager.GetString("ProgrammingToolStripPanelSolutionName", resourceCulture); }
        }

        public static string ProgramPanelText
        {
            get { return ResourceManager.GetString("ProgramPanelText", resourceCulture); }
        }

        public static string ProgramPanelToolTip
        {
            get { return ResourceManager.GetString("ProgramPanelToolTip", resourceCulture); }
        }

        public static string RefreshRateInvalidNumber
        {
            get { return ResourceManager.GetString("RefreshRateInvalidNumber", resourceCulture); }
        }

        public static string ResetToDefaultDriveText
        {
            get { return ResourceManager.GetString("ResetToDefaultDriveText", resourceCulture); }
        }

        public static string ResetToDefaultDriveTooltip
        {
            get { return ResourceManager.GetString("ResetToDefaultDriveTooltip", resourceCulture); }
        }

        public static string ResetToDefaultText
        {
            get { return ResourceManager.GetString("ResetToDefaultText", resourceCulture); }
        }

        public static string ResetToDefaultTooltip
        {
            get { return ResourceManager.GetString("ResetToDefaultTooltip", resourceCulture); }
        }

        public static string Simulation_Recorder_Filter_File_Save
        {
            get { return ResourceManager.GetString("Simulation_Recorder_Filter_File_Save", resourceCulture); }
        }

        public static string StartDebuggingButtonText
        {
            get { return ResourceManager.GetString("StartDebuggingButtonText", resourceCulture); }
        }

        public static string SubstepProgramPanelToolTip
        {
            get { return ResourceManager.GetString("SubstepProgramPanelToolTip", resourceCulture); }
        }

        public static string TriggerModeErrorBody
        {
            get { return ResourceManager.GetString("TriggerModeErrorBody", resourceCulture); }
        }

        public static string TriggerModeErrorDetails
        {
            get { return ResourceManager.GetString("TriggerModeErrorDetails", resourceCulture); }
        }

        public static string TriggerModeHeader
        {
            get { return ResourceManager.GetString("TriggerModeHeader", resourceCulture); }
        }

        public static string ValueFromFileColumnHeader
        {
            get { return ResourceManager.GetString("ValueFromFileColumnHeader", resourceCulture); }
        }

        public static string VariablesPanelToolTip
        {
            get { return ResourceManager.GetString("VariablesPanelToolTip", resourceCulture); }
        }

        public static string VerificationContinueButtonText
        {
            get { return ResourceManager.GetString("VerificationContinueButtonText", resourceCulture); }
        }

        public static string VerificationContinueButtonToolTip
        {
            get { return ResourceManager.GetString("VerificationContinueButtonToolTip", resourceCulture); }
        }

        public static string VerificationStartButtonText
        {
            get { return ResourceManager.GetString("VerificationStartButtonText", resourceCulture); }
        }

        public static string VerificationStartButtonToolTip
        {
            get { return ResourceManager.GetString("VerificationStartButtonToolTip", resourceCulture); }
        }

        public static string Verify
        {
            get { return ResourceManager.GetString("Verify", resourceCulture); }
        }

        public static string VerifyTooltip
        {
            get { return ResourceManager.GetString("VerifyTooltip", resourceCulture); }
        }
    }
}
