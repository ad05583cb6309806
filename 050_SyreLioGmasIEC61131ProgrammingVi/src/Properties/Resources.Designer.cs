namespace SyreLio.GmasIEC61131Programming.View.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.GmasIEC61131Programming.View.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ControlHostWindow_ShowModal_OK
        {
            get { return ResourceManager.GetString("ControlHostWindow_ShowModal_OK", resourceCulture); }
        }

        internal static string DictionaryControl_DictionaryRenameStruct_Same_Program_already_exists
        {
            get { return ResourceManager.GetString("DictionaryControl_DictionaryRenameStruct_Same_Program_already_exists", resourceCulture); }
        }

        internal static string DictionaryControl_DictionaryRenameStruct_The_Project_Database_cannot_be_changed
        {
            get { return ResourceManager.GetString("DictionaryControl_DictionaryRenameStruct_The_Project_Database_cannot_be_changed", resourceCulture); }
        }

        internal static string DictionaryControl_GetNewStructName_New_Structure_Name
        {
            get { return ResourceManager.GetString("DictionaryControl_GetNewStructName_New_Structure_Name", resourceCulture); }
        }

        internal static string DictionaryControl_ValidateName_Structure_name_have_invalid_symbol
        {
            get { return ResourceManager.GetString("DictionaryControl_ValidateName_Structure_name_have_invalid_symbol", resourceCulture); }
        }

        internal static string DictionaryControl_ValidateName_Structure_name_is_empty
        {
            get { return ResourceManager.GetString("DictionaryControl_ValidateName_Structure_name_is_empty", resourceCulture); }
        }

        internal static string DictionaryControl_ValidateName_Structure_name_is_too_long
        {
            get { return ResourceManager.GetString("DictionaryControl_ValidateName_Structure_name_is_too_long", resourceCulture); }
        }

        internal static string DictionaryControl_ValidateName_Structure_name_must_to_start_from_letter
        {
            get { return ResourceManager.GetString("DictionaryControl_ValidateName_Structure_name_must_to_start_from_letter", resourceCulture); }
        }

        internal static string FbdEditorPanel_GetTitle_No_Instance
        {
            get { return ResourceManager.GetString("FbdEditorPanel_GetTitle_No_Instance", resourceCulture); }
        }

        internal static string FbdTabPage_GetPageToolTipText_Program_Location
        {
            get { return ResourceManager.GetString("FbdTabPage_GetPageToolTipText_Program_Location", resourceCulture); }
        }

        internal static string GlobalDefinesEditorPanel_DefaultText_Defines
        {
            get { return ResourceManager.GetString("GlobalDefinesEditorPanel_DefaultText_Defines", resourceCulture); }
        }

        internal static string GlobalDefinesEditorPanel_DefaultText_Global_Defines
        {
            get { return ResourceManager.GetString("GlobalDefinesEditorPanel_DefaultText_Global_Defines", resourceCulture); }
        }

        internal static string IlEditorPanel_GetTitle_No_Instance
        {
            get { return ResourceManager.GetString("IlEditorPanel_GetTitle_No_Instance", resourceCulture); }
        }

        internal static string LdEditorPanel_GetTitle_No_Instance
        {
            get { return ResourceManager.GetString("LdEditorPanel_GetTitle_No_Instance", resourceCulture); }
        }

        internal static string MenuItemSeparator
        {
            get { return ResourceManager.GetString("MenuItemSeparator", resourceCulture); }
        }

        internal static string OutputControl_ConvertOutputTypeToString_Breakpoints
        {
            get { return ResourceManager.GetString("OutputControl_ConvertOutputTypeToString_Breakpoints", resourceCulture); }
        }

        internal static string OutputControl_ConvertOutputTypeToString_Build
        {
            get { return ResourceManager.GetString("OutputControl_ConvertOutputTypeToString_Build", resourceCulture); }
        }

        internal static string OutputControl_ConvertOutputTypeToString_Call_Stack
        {
            get { return ResourceManager.GetString("OutputControl_ConvertOutputTypeToString_Call_Stack", resourceCulture); }
        }

        internal static string OutputControl_ConvertOutputTypeToString_Cross_References
        {
            get { return ResourceManager.GetString("OutputControl_ConvertOutputTypeToString_Cross_References", resourceCulture); }
        }

        internal static string OutputControl_ConvertOutputTypeToString_Runtime
        {
            get { return ResourceManager.GetString("OutputControl_ConvertOutputTypeToString_Runtime", resourceCulture); }
        }

        internal static string OutputControl_LicenseMessage_Warning
        {
            get { return ResourceManager.GetString("OutputControl_LicenseMessage_Warning", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Application_started_with_debugging
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Application_started_with_debugging", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Application_started_without_debugging
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Application_started_without_debugging", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Compiling_failed
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Compiling_failed", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Compiling_succeeded
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Compiling_succeeded", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Connected
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Connected", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Disconnected
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Disconnected", resourceCulture); }
        }

        internal static string OutputControl_OnProgrammingModelEvent_Up_to_date
        {
            get { return ResourceManager.GetString("OutputControl_OnProgrammingModelEvent_Up_to_date", resourceCulture); }
        }

        internal static string OutputControl_PrepareMessage_Format
        {
            get { return ResourceManager.GetString("OutputControl_PrepareMessage_Format", resourceCulture); }
        }

        internal static string OutputControl_PrepareRuntime_Application_started
        {
            get { return ResourceManager.GetString("OutputControl_PrepareRuntime_Application_started", resourceCulture); }
        }

        internal static string OutputControl_PrintK5Log_Empty
        {
            get { return ResourceManager.GetString("OutputControl_PrintK5Log_Empty", resourceCulture); }
        }

        internal static string OutputControl_PrintK5Log_Is_not_found
        {
            get { return ResourceManager.GetString("OutputControl_PrintK5Log_Is_not_found", resourceCulture); }
        }

        internal static string OutputControl_PrintK5Log_Log_File_Title
        {
            get { return ResourceManager.GetString("OutputControl_PrintK5Log_Log_File_Title", resourceCulture); }
        }

        internal static string OutputControl_PrintK5Log_Try_to_reset
        {
            get { return ResourceManager.GetString("OutputControl_PrintK5Log_Try_to_reset", resourceCulture); }
        }

        internal static string OutputControl_PrintLog_Format
        {
            get { return ResourceManager.GetString("OutputControl_PrintLog_Format", resourceCulture); }
        }

        internal static string OutputControl_ProjectMessagePrefix_Format
        {
            get { return ResourceManager.GetString("OutputControl_ProjectMessagePrefix_Format", resourceCulture); }
        }

        internal static string OutputControl_ProjectsLoadingErrors_Note_the_following
        {
            get { return ResourceManager.GetString("OutputControl_ProjectsLoadingErrors_Note_the_following", resourceCulture); }
        }

        internal static string OutputControl_ProjectsLoadingMessage_Project_successfully_loaded
        {
            get { return ResourceManager.GetString("OutputControl_ProjectsLoadingMessage_Project_successfully_loaded", resourceCulture); }
        }

        internal static string OutputControl_ProjectsLoadingMessage_s_were_for_Projects_were
        {
            get { return ResourceManager.GetString("OutputControl_ProjectsLoadingMessage_s_were_for_Projects_were", resourceCulture); }
        }

        internal static string OutputControl_ProjectsLoadingMessage_was_for_Project_was
        {
            get { return ResourceManager.GetString("OutputControl_ProjectsLoadingMessage_was_for_Project_was", resourceCulture); }
        }

        internal static string OutputControl_StartBuildMessage_Build_in_progress
        {
            get { return ResourceManager.GetString("OutputControl_StartBuildMessage_Build_in_progress", resourceCulture); }
        }

        internal static string ProfilesEditorView_Profiles_Editor
        {
            get { return ResourceManager.GetString("ProfilesEditorView_Profiles_Editor", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap ProgramContextMenuEditFindImage
        {
            get
            {
                object obj = ResourceManager.GetObject("ProgramContextMenuEditFindImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ProgramContextMenuOpenSPCodeImage
        {
            get
            {
                object obj = ResourceManager.GetObject("ProgramContextMenuOpenSPCodeImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ProgramContextMenuOpenUDFBCodeImage
        {
            get
            {
                object obj = ResourceManager.GetObject("ProgramContextMenuOpenUDFBCodeImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ProgramEditorsControl_OnFindInGraphicPressed_in_Graphic
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnFindInGraphicPressed_in_Graphic", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnFindInProgramPressed_in_Program
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnFindInProgramPressed_in_Program", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnFindInProgramPressed_in_Project
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnFindInProgramPressed_in_Project", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnFindInProjectPressed_Global_Defines
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnFindInProjectPressed_Global_Defines", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnReplaceAllInGraphicPressed_with_in_Graphic
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnReplaceAllInGraphicPressed_with_in_Graphic", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Program
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Program", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Project
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Project", resourceCulture); }
        }

        internal static string ProgramEditorsControl_OnReplaceAllInProjectContainerPressed_with_Global_Defines
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_OnReplaceAllInProjectContainerPressed_with_Global_Defines", resourceCulture); }
        }

        internal static string ProgramEditorsControl_PrintFindingResults_Nothing_was_found
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_PrintFindingResults_Nothing_was_found", resourceCulture); }
        }

        internal static string ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Project
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Project", resourceCulture); }
        }

        internal static string ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Projects
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Projects", resourceCulture); }
        }

        internal static string ProgramEditorsControl_ProjectsLoadingErrorsAction_The_following_projects_are_read_only
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_ProjectsLoadingErrorsAction_The_following_projects_are_read_only", resourceCulture); }
        }

        internal static string ProgramEditorsControl_ProjectsLoadingErrorsAction_The_project_is_read_only
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_ProjectsLoadingErrorsAction_The_project_is_read_only", resourceCulture); }
        }

        internal static string ProgramEditorsControl_ProjectsLoadingErrorsAction_will_not_be_able
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_ProjectsLoadingErrorsAction_will_not_be_able", resourceCulture); }
        }

        internal static string ProgramEditorsControl_SaveAllPages
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_SaveAllPages", resourceCulture); }
        }

        internal static string ProgramEditorsControl_SaveAllPages_Save_Programs
        {
            get { return ResourceManager.GetString("ProgramEditorsControl_SaveAllPages_Save_Programs", resourceCulture); }
        }

        internal static string SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion
        {
            get { return ResourceManager.GetString("SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion", resourceCulture); }
        }

        internal static string SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion_Set_language
        {
            get { return ResourceManager.GetString("SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion_Set_language", resourceCulture); }
        }

        internal static string SfcEditorDisplayModeShowAction
        {
            get { return ResourceManager.GetString("SfcEditorDisplayModeShowAction", resourceCulture); }
        }

        internal static string SfcEditorDisplayModeShowAll
        {
            get { return ResourceManager.GetString("SfcEditorDisplayModeShowAll", resourceCulture); }
        }

        internal static string SfcEditorDisplayModeShowNote
        {
            get { return ResourceManager.GetString("SfcEditorDisplayModeShowNote", resourceCulture); }
        }

        internal static string SfcEditorPanel_GetTitle_No_Instance
        {
            get { return ResourceManager.GetString("SfcEditorPanel_GetTitle_No_Instance", resourceCulture); }
        }

        internal static string SfcEditor_ShowNoSelectionMessage_Double_click_on_the_Step_or_Transition
        {
            get { return ResourceManager.GetString("SfcEditor_ShowNoSelectionMessage_Double_click_on_the_Step_or_Transition", resourceCulture); }
        }

        internal static string SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Step
        {
            get { return ResourceManager.GetString("SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Step", resourceCulture); }
        }

        internal static string SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Transition
        {
            get { return ResourceManager.GetString("SfcEditor_ShowSelectionMessage_The_Substep_editor_for_Transition", resourceCulture); }
        }

        internal static string ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_SubProgram_Parameters
        {
            get { return ResourceManager.GetString("ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_SubProgram_Parameters", resourceCulture); }
        }

        internal static string ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_UDFB_Parameters
        {
            get { return ResourceManager.GetString("ShowContextMenuDictionaryIECCommand_EditProgramParamsVisibility_Edit_UDFB_Parameters", resourceCulture); }
        }

        internal static string ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_SubProgram_Code
        {
            get { return ResourceManager.GetString("ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_SubProgram_Code", resourceCulture); }
        }

        internal static string ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_UDFB_Code
        {
            get { return ResourceManager.GetString("ShowContextMenuFbdIECCommand_OpenUDFBCodeVisibility_Open_UDFB_Code", resourceCulture); }
        }

        internal static string ShowModal_Cancel
        {
            get { return ResourceManager.GetString("ShowModal_Cancel", resourceCulture); }
        }

        internal static string StEditorPanel_GetTitle_No_Instance
        {
            get { return ResourceManager.GetString("StEditorPanel_GetTitle_No_Instance", resourceCulture); }
        }

        internal static string TabControlWithLayout_ConfirmSaveProgram_Do_you_want_to_save_program
        {
            get { return ResourceManager.GetString("TabControlWithLayout_ConfirmSaveProgram_Do_you_want_to_save_program", resourceCulture); }
        }

        internal static string TabControlWithLayout_ConfirmSaveProgram_Save_Program
        {
            get { return ResourceManager.GetString("TabControlWithLayout_ConfirmSaveProgram_Save_Program", resourceCulture); }
        }

        internal static string TabControlWithLayout_ShowModalPage_Close_Window
        {
            get { return ResourceManager.GetString("TabControlWithLayout_ShowModalPage_Close_Window", resourceCulture); }
        }

        internal static string TabControlWithLayout_ShowModalPage_Reattach_Window
        {
            get { return ResourceManager.GetString("TabControlWithLayout_ShowModalPage_Reattach_Window", resourceCulture); }
        }

        internal static string TabPageForEnums_Enums
        {
            get { return ResourceManager.GetString("TabPageForEnums_Enums", resourceCulture); }
        }

        internal static string TabPageForFunctionBlocks_Blocks
        {
            get { return ResourceManager.GetString("TabPageForFunctionBlocks_Blocks", resourceCulture); }
        }

        internal static string TabPageForGraphics_Graphics
        {
            get { return ResourceManager.GetString("TabPageForGraphics_Graphics", resourceCulture); }
        }

        internal static string TabPageForSpylict_Watch
        {
            get { return ResourceManager.GetString("TabPageForSpylict_Watch", resourceCulture); }
        }

        internal static string VarEditorPanel_GetTitle_Program_Variables
        {
            get { return ResourceManager.GetString("VarEditorPanel_GetTitle_Program_Variables", resourceCulture); }
        }

        internal static string Variable_already_in_profile
        {
            get { return ResourceManager.GetString("Variable_already_in_profile", resourceCulture); }
        }

        internal static string Variable_cannot_be_added_to_Profile
        {
            get { return ResourceManager.GetString("Variable_cannot_be_added_to_Profile", resourceCulture); }
        }
    }
}
