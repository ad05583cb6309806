namespace SyreLio.GmasIEC61131Programming.ViewModel.Properties {
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.GmasIEC61131Programming.ViewModel.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string AddNewFolderIECCommand_Execute_Create_New_Folder {
            get {
                return ResourceManager.GetString("AddNewFolderIECCommand_Execute_Create_New_Folder", resourceCulture);
            }
        }

        public static string AddNewGraphicIECCommand_GetNewName_Create_New_Graphic {
            get {
                return ResourceManager.GetString("AddNewGraphicIECCommand_GetNewName_Create_New_Graphic", resourceCulture);
            }
        }

        public static string AddNewProgramIECCommand_Execute_Create_New_Program {
            get {
                return ResourceManager.GetString("AddNewProgramIECCommand_Execute_Create_New_Program", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_AddProject_Can_not_to_load_project {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_AddProject_Can_not_to_load_project", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_AddProject_Loaded_without_libraries {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_AddProject_Loaded_without_libraries", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_GetProjectPath_Add_Project {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_GetProjectPath_Add_Project", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_GetProjectPath_Project_Files_Filter {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_GetProjectPath_Project_Files_Filter", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_ValidateProjectLocation_Inaccessible_project_file {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_ValidateProjectLocation_Inaccessible_project_file" +
                        "", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirIECCommand_ValidateProjectLocation_Invalid_project_file {
            get {
                return ResourceManager.GetString("AddProjectFromDirIECCommand_ValidateProjectLocation_Invalid_project_file", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirOldIECCommand_CopyProject_Can_not_to_copy_Project {
            get {
                return ResourceManager.GetString("AddProjectFromDirOldIECCommand_CopyProject_Can_not_to_copy_Project", resourceCulture);
            }
        }
        
        public static string AddProjectFromDirOldIECCommand_GetProgectProperties_Add_Existing_Project {
            get {
                return ResourceManager.GetString("AddProjectFromDirOldIECCommand_GetProgectProperties_Add_Existing_Project", resourceCulture);
            }
        }

        public static string AddProjectFromDirOldIECCommand_ValidateProjectLocation_Inaccessible_source_project_file {
            get {
                return ResourceManager.GetString("AddProjectFromDirOldIECCommand_ValidateProjectLocation_Inaccessible_source_proje" +
                        "ct_file", resourceCulture);
            }
        }
        
        public static string AddProjectFromXmlIECCommand_AddProject_Can_not_to_load_project {
            get {
                return ResourceManager.GetString("AddProjectFromXmlIECCommand_AddProject_Can_not_to_load_project", resourceCulture);
            }
        }
        
        public static string AddProjectFromXmlIECCommand_AddProject_Loaded_without_libraries {
            get {
                return ResourceManager.GetString("AddProjectFromXmlIECCommand_AddProject_Loaded_without_libraries", resourceCulture);
            }
        }
        
        public static string AddProjectFromXmlIECCommand_GetProgectProperties_Add_Existing_Project {
            get {
                return ResourceManager.GetString("AddProjectFromXmlIECCommand_GetProgectProperties_Add_Existing_Project", resourceCulture);
            }
        }
        
        public static string AddVariableToProfileIECCommand_Execute_Profile_can_t_add_variable {
            get {
                return ResourceManager.GetString("AddVariableToProfileIECCommand_Execute_Profile_can_t_add_variable", resourceCulture);
            }
        }
        
        public static string AllowTargetRuntimeStartAtStartupIECCommand_Execute_Allow_start_Runtime_at_Maestro_Startup {
            get {
                return ResourceManager.GetString("AllowTargetRuntimeStartAtStartupIECCommand_Execute_Allow_start_Runtime_at_Maestr" +
                        "o_Startup", resourceCulture);
            }
        }
        
        public static string AllowTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_allow_start_Runtime_at_Maestro_Startup {
            get {
                return ResourceManager.GetString("AllowTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_allow_start_Runtime_at_" +
                        "Maestro_Startup", resourceCulture);
            }
        }
        
        public static string BaseFindModel_BaseFindModel_Title_Find {
            get {
                return ResourceManager.GetString("BaseFindModel_BaseFindModel_Title_Find", resourceCulture);
            }
        }
        
        public static string BaseFindModel_FindTitleTag_Find_All {
            get {
                return ResourceManager.GetString("BaseFindModel_FindTitleTag_Find_All", resourceCulture);
            }
        }
        
        public static string BaseFindModel_ReplaceTitleTag_Replace_All {
            get {
                return ResourceManager.GetString("BaseFindModel_ReplaceTitleTag_Replace_All", resourceCulture);
            }
        }
        
        public static string Can_not_to_delete {
            get {
                return ResourceManager.GetString("Can_not_to_delete", resourceCulture);
            }
        }
        
        public static string Cannot_remove_all_Variables_from_Profile {
            get {
                return ResourceManager.GetString("Cannot_remove_all_Variables_from_Profile", resourceCulture);
            }
        }
        
        public static string Cannot_remove_Variable_from_Profile {
            get {
                return ResourceManager.GetString("Cannot_remove_Variable_from_Profile", resourceCulture);
            }
        }
        
        public static string CheckProgramIECCommand_Execute_Compiling_Failed {
            get {
                return ResourceManager.GetString("CheckProgramIECCommand_Execute_Compiling_Failed", resourceCulture);
            }
        }

        public static string CheckProgramIECCommand_Execute_Compiling_Succeeded {
            get {
                return ResourceManager.GetString("CheckProgramIECCommand_Execute_Compiling_Succeeded", resourceCulture);
            }
        }
        
        public static string CheckProgramIECCommand_Execute_Done_compiling_program {
            get {
                return ResourceManager.GetString("CheckProgramIECCommand_Execute_Done_compiling_program", resourceCulture);
            }
        }
        
        public static string ClearProjectIECCommand_Execute_Cleaning_performed {
            get {
                return ResourceManager.GetString("ClearProjectIECCommand_Execute_Cleaning_performed", resourceCulture);
            }
        }
        
        public static string CompileProjectIECCommand_CompileProject__Compiling_succeeded {
            get {
                return ResourceManager.GetString("CompileProjectIECCommand_CompileProject__Compiling_succeeded", resourceCulture);
            }
        }
        
        public static string CompileProjectIECCommand_CompileProject__Up_to_date {
            get {
                return ResourceManager.GetString("CompileProjectIECCommand_CompileProject__Up_to_date", resourceCulture);
            }
        }
        
        public static string CompileProjectIECCommand_CompileProject_Compiling_failed {
            get {
                return ResourceManager.GetString("CompileProjectIECCommand_CompileProject_Compiling_failed", resourceCulture);
            }
        }
        
        public static string CopyGraphicIECCommand_Execute_Can_not_to_create_Graphic {
            get {
                return ResourceManager.GetString("CopyGraphicIECCommand_Execute_Can_not_to_create_Graphic", resourceCulture);
            }
        }
        
        public static string CopyProgramIECCommand_Execute_Can_not_to_export_Program {
            get {
                return ResourceManager.GetString("CopyProgramIECCommand_Execute_Can_not_to_export_Program", resourceCulture);
            }
        }
        
        public static string CopyProgramIECCommand_Execute_Can_not_to_import_Program {
            get {
                return ResourceManager.GetString("CopyProgramIECCommand_Execute_Can_not_to_import_Program", resourceCulture);
            }
        }
        
        public static string CopyProgramIECCommand_GetNewName_Copy_Program {
            get {
                return ResourceManager.GetString("CopyProgramIECCommand_GetNewName_Copy_Program", resourceCulture);
            }
        }

        public static string CreateNewProjectIECCommand_CopyProjectDependencies_Cannot_create_following {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_CopyProjectDependencies_Cannot_create_following", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_CopyProjectDependencies_fb_from_lib {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_CopyProjectDependencies_fb_from_lib", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_CopyProjectDependencies_Library_for_project {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_CopyProjectDependencies_Library_for_project", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_CreateFromXML_Can_t_create_IEC61131_Project {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_CreateFromXML_Can_t_create_IEC61131_Project", resourceCulture);
            }
        }

        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_IEC61131_Project_Dependencies {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_IEC61131_Project_Dependencies" +
                        "", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_Note_if_you_do_not_add_libs {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_Note_if_you_do_not_add_libs", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_the_library {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_the_library", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_The_selected_project_template_depends {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_The_selected_project_template" +
                        "_depends", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_these_libraries {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_these_libraries", resourceCulture);
            }
        }

        public static string CreateNewProjectIECCommand_ShowDependenciesDialog_Would_you_like_to_add_libs {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowDependenciesDialog_Would_you_like_to_add_libs", resourceCulture);
            }
        }
        
        public static string CreateNewProjectIECCommand_ShowNewProjectDialog_Create_New_Project {
            get {
                return ResourceManager.GetString("CreateNewProjectIECCommand_ShowNewProjectDialog_Create_New_Project", resourceCulture);
            }
        }
        
        public static string CreateUDFBFromCodeIECCommand_Execute_New_UDFB_can_not_be_created {
            get {
                return ResourceManager.GetString("CreateUDFBFromCodeIECCommand_Execute_New_UDFB_can_not_be_created", resourceCulture);
            }
        }
        
        public static string CreateUDFBFromCodeIECCommand_Execute_New_UDFB_can_not_be_finded {
            get {
                return ResourceManager.GetString("CreateUDFBFromCodeIECCommand_Execute_New_UDFB_can_not_be_finded", resourceCulture);
            }
        }
        
        public static string CycleTimingRuntimeIECCommand_GetCycleTimingRuntime_Enter_Cycle_Timing {
            get {
                return ResourceManager.GetString("CycleTimingRuntimeIECCommand_GetCycleTimingRuntime_Enter_Cycle_Timing", resourceCulture);
            }
        }
        
        public static string CycleTimingRuntimeIECCommand_ValidateValue_Invalid_value {
            get {
                return ResourceManager.GetString("CycleTimingRuntimeIECCommand_ValidateValue_Invalid_value", resourceCulture);
            }
        }
        
        public static string CycleTimingRuntimeIECCommand_ValidateValue_Value_can_not_be_more_than {
            get {
                return ResourceManager.GetString("CycleTimingRuntimeIECCommand_ValidateValue_Value_can_not_be_more_than", resourceCulture);
            }
        }
        
        public static string DataTypesTreeNodeModel_DataTypesTreeNodeModel_Data_Types {
            get {
                return ResourceManager.GetString("DataTypesTreeNodeModel_DataTypesTreeNodeModel_Data_Types", resourceCulture);
            }
        }
        
        public static string DataTypesTreeNodeModel_ToolTip_Data_Types_for_project {
            get {
                return ResourceManager.GetString("DataTypesTreeNodeModel_ToolTip_Data_Types_for_project", resourceCulture);
            }
        }
        
        public static string DenyTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_deny_start_Runtime_at_Maestro_Startup {
            get {
                return ResourceManager.GetString("DenyTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_deny_start_Runtime_at_Ma" +
                        "estro_Startup", resourceCulture);
            }
        }
        
        public static string DenyTargetRuntimeStartAtStartupIECCommand_Execute_Deny_start_Runtime_at_Maestro_Startup {
            get {
                return ResourceManager.GetString("DenyTargetRuntimeStartAtStartupIECCommand_Execute_Deny_start_Runtime_at_Maestro_S" +
                        "tartup", resourceCulture);
            }
        }
        
        public static string Destination_folder_is_inaccessible {
            get {
                return ResourceManager.GetString("Destination_folder_is_inaccessible", resourceCulture);
            }
        }
        
        public static string DetachFromProjectIECCommand_Execute_Application_detached {
            get {
                return ResourceManager.GetString("DetachFromProjectIECCommand_Execute_Application_detached", resourceCulture);
            }
        }

        public static string Do_you_want_remove_this_folder {
            get {
                return ResourceManager.GetString("Do_you_want_remove_this_folder", resourceCulture);
            }
        }
        
        public static string Do_you_want_to_remove_all_Variables_from_Profile {
            get {
                return ResourceManager.GetString("Do_you_want_to_remove_all_Variables_from_Profile", resourceCulture);
            }
        }
        
        public static string Do_you_want_to_remove_Variable_from_Profile {
            get {
                return ResourceManager.GetString("Do_you_want_to_remove_Variable_from_Profile", resourceCulture);
            }
        }
        
        public static string DuplicateGraphicIECCommand_GetNewName_Copy_Graphic {
            get {
                return ResourceManager.GetString("DuplicateGraphicIECCommand_GetNewName_Copy_Graphic", resourceCulture);
            }
        }
        
        public static string DuplicateProgramIECCommand_GetNewName_Enter_New_Program_Name {
            get {
                return ResourceManager.GetString("DuplicateProgramIECCommand_GetNewName_Enter_New_Program_Name", resourceCulture);
            }
        }
        
        public static string DuplicateProgramIECCommand_ValidateName_Progarm_name_can_not_be_used {
            get {
                return ResourceManager.GetString("DuplicateProgramIECCommand_ValidateName_Progarm_name_can_not_be_used", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_Duplicate_Project {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_Duplicate_Project", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_Execute_Cannot_copy {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_Execute_Cannot_copy", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_Execute_Cannot_open_Project {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_Execute_Cannot_open_Project", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_Execute_Folder_can_not_be_removed {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_Execute_Folder_can_not_be_removed", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_New_Project_Name {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_New_Project_Name", resourceCulture);
            }
        }

        public static string DuplicateProjectIECCommand_ValidateName_Project_name_have_invalid_symbol {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_ValidateName_Project_name_have_invalid_symbol", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_ValidateName_Project_name_is_empty {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_ValidateName_Project_name_is_empty", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_ValidateName_Project_name_is_too_long {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_ValidateName_Project_name_is_too_long", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_ValidateName_Project_name_must_to_start_from_letter {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_ValidateName_Project_name_must_to_start_from_letter", resourceCulture);
            }
        }
        
        public static string DuplicateProjectIECCommand_ValidateName_Project_with_same_name_already_exist {
            get {
                return ResourceManager.GetString("DuplicateProjectIECCommand_ValidateName_Project_with_same_name_already_exist", resourceCulture);
            }
        }
        
        public static string EditProgramParametersIECCommand_Execute_Program_Parameters {
            get {
                return ResourceManager.GetString("EditProgramParametersIECCommand_Execute_Program_Parameters", resourceCulture);
            }
        }
        
        public static string EditProgramParametersIECCommand_Execute_Program_parameters_have_been_changed {
            get {
                return ResourceManager.GetString("EditProgramParametersIECCommand_Execute_Program_parameters_have_been_changed", resourceCulture);
            }
        }
        
        public static string EditProgramPropertiesIECCommand_Execute_Program_Properties {
            get {
                return ResourceManager.GetString("EditProgramPropertiesIECCommand_Execute_Program_Properties", resourceCulture);
            }
        }
        
        public static string EditProgramPropertiesIECCommand_Execute_Program_properties_have_been_changed {
            get {
                return ResourceManager.GetString("EditProgramPropertiesIECCommand_Execute_Program_properties_have_been_changed", resourceCulture);
            }
        }

        public static string EditProjectCycleIECCommand_Execute_Project_Cycle {
            get {
                return ResourceManager.GetString("EditProjectCycleIECCommand_Execute_Project_Cycle", resourceCulture);
            }
        }
        
        public static string EditProjectLinksIECCommand_Execute_IEC61131_Project_Linking {
            get {
                return ResourceManager.GetString("EditProjectLinksIECCommand_Execute_IEC61131_Project_Linking", resourceCulture);
            }
        }
        
        public static string EditProjectLinksIECCommand_Execute_Link_to {
            get {
                return ResourceManager.GetString("EditProjectLinksIECCommand_Execute_Link_to", resourceCulture);
            }
        }
        
        public static string EditProjectLinksIECCommand_Execute_No_free_Maestro_targets {
            get {
                return ResourceManager.GetString("EditProjectLinksIECCommand_Execute_No_free_Maestro_targets", resourceCulture);
            }
        }
        
        public static string EditProjectLinksWithCheckBoxesIECCommand_CheckLinks_Maestro_linked_with_project {
            get {
                return ResourceManager.GetString("EditProjectLinksWithCheckBoxesIECCommand_CheckLinks_Maestro_linked_with_project", resourceCulture);
            }
        }
        
        public static string EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Do_you_want_to_change {
            get {
                return ResourceManager.GetString("EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Do_you_want_to_change", resourceCulture);
            }
        }
        
        public static string EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Maestro_linked_with_project {
            get {
                return ResourceManager.GetString("EditProjectLinksWithMultiSelectIECCommand_CheckLinks_Maestro_linked_with_project" +
                        "", resourceCulture);
            }
        }
        
        public static string EditProjectLinksWithMultiSelectIECCommand_EditLinks_Links {
            get {
                return ResourceManager.GetString("EditProjectLinksWithMultiSelectIECCommand_EditLinks_Links", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_Execute_Project_Properties_have_been_changed {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_Execute_Project_Properties_have_been_changed", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_Execute_Properties {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_Execute_Properties", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_Execute_Properties_Read_Only {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_Execute_Properties_Read_Only", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_RenameProject_Can_t_open_Project {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_RenameProject_Can_t_open_Project", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_RenameProject_from {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_RenameProject_from", resourceCulture);
            }
        }
        
        public static string EditProjectPropertiesIECCommand_RenameProject_Project_have_been_renamed {
            get {
                return ResourceManager.GetString("EditProjectPropertiesIECCommand_RenameProject_Project_have_been_renamed", resourceCulture);
            }
        }
        
        public static string ExportProgramIECCommand_Execute_Cannot_export_program {
            get {
                return ResourceManager.GetString("ExportProgramIECCommand_Execute_Cannot_export_program", resourceCulture);
            }
        }
        
        public static string ExportProgramIECCommand_GetExportProgramPath_Export_Program {
            get {
                return ResourceManager.GetString("ExportProgramIECCommand_GetExportProgramPath_Export_Program", resourceCulture);
            }
        }
        
        public static string ExportProgramIECCommand_GetExportProgramPath_SRC_files_filter {
            get {
                return ResourceManager.GetString("ExportProgramIECCommand_GetExportProgramPath_SRC_files_filter", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FBD {
            get {
                object obj = ResourceManager.GetObject("FBD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string FBItemViewModel_FBItemViewModel_Not_Selected {
            get {
                return ResourceManager.GetString("FBItemViewModel_FBItemViewModel_Not_Selected", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Find_Next {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Find_Next", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Find_what {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Find_what", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Match_case {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Match_case", resourceCulture);
            }
        }

        public static string FindControl_InitializeComponent_Match_whole_word_only {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Match_whole_word_only", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Replace {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Replace", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Replace_All {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Replace_All", resourceCulture);
            }
        }
        
        public static string FindControl_InitializeComponent_Replace_with {
            get {
                return ResourceManager.GetString("FindControl_InitializeComponent_Replace_with", resourceCulture);
            }
        }
        
        public static string FindControl_OnFindNextClick_Nothing_was_found {
            get {
                return ResourceManager.GetString("FindControl_OnFindNextClick_Nothing_was_found", resourceCulture);
            }
        }
        
        public static string FindControl_OnFindNextClick_Text_to_find_not_specified {
            get {
                return ResourceManager.GetString("FindControl_OnFindNextClick_Text_to_find_not_specified", resourceCulture);
            }
        }
        
        public static string FindControl_OnReplaceClick_Nothing_was_replaced {
            get {
                return ResourceManager.GetString("FindControl_OnReplaceClick_Nothing_was_replaced", resourceCulture);
            }
        }
        
        public static string FindControl_OnReplaceClick_Text_to_replace_not_specified {
            get {
                return ResourceManager.GetString("FindControl_OnReplaceClick_Text_to_replace_not_specified", resourceCulture);
            }
        }

        public static string FindControl_ShowModal_Find_and_Replace {
            get {
                return ResourceManager.GetString("FindControl_ShowModal_Find_and_Replace", resourceCulture);
            }
        }
        
        public static string Folder_name_have_invalid_last_symbol {
            get {
                return ResourceManager.GetString("Folder_name_have_invalid_last_symbol", resourceCulture);
            }
        }
        
        public static string Folder_name_have_invalid_symbol {
            get {
                return ResourceManager.GetString("Folder_name_have_invalid_symbol", resourceCulture);
            }
        }
        
        public static string Folder_name_is_empty {
            get {
                return ResourceManager.GetString("Folder_name_is_empty", resourceCulture);
            }
        }
        
        public static string Folder_name_is_too_long {
            get {
                return ResourceManager.GetString("Folder_name_is_too_long", resourceCulture);
            }
        }
        
        public static string Folder_name_must_to_contains_only_Latin_symbols {
            get {
                return ResourceManager.GetString("Folder_name_must_to_contains_only_Latin_symbols", resourceCulture);
            }
        }
        
        public static string Folder_name_must_to_start_from_letter {
            get {
                return ResourceManager.GetString("Folder_name_must_to_start_from_letter", resourceCulture);
            }
        }
        
        public static string Folder_with_name_already_exist {
            get {
                return ResourceManager.GetString("Folder_with_name_already_exist", resourceCulture);
            }
        }
        
        public static string FolderTreeNodeModel_OnTextChanged_Rename_Folder {
            get {
                return ResourceManager.GetString("FolderTreeNodeModel_OnTextChanged_Rename_Folder", resourceCulture);
            }
        }
        
        public static string FolderTreeNodeModel_ToolTip_Folder {
            get {
                return ResourceManager.GetString("FolderTreeNodeModel_ToolTip_Folder", resourceCulture);
            }
        }
        
        public static string FolderTreeNodeModel_ToolTip_Folder_for_project {
            get {
                return ResourceManager.GetString("FolderTreeNodeModel_ToolTip_Folder_for_project", resourceCulture);
            }
        }
        
        public static string GlobalDefinesTreeNodeModel_ToolTip_Global_Defines {
            get {
                return ResourceManager.GetString("GlobalDefinesTreeNodeModel_ToolTip_Global_Defines", resourceCulture);
            }
        }
        
        public static string GlobalDefinesTreeNodeModel_ToolTip_Global_Defines_for_project {
            get {
                return ResourceManager.GetString("GlobalDefinesTreeNodeModel_ToolTip_Global_Defines_for_project", resourceCulture);
            }
        }
        
        public static string GlobalVariablesTreeNodeModel_GlobalVariablesTreeNodeModel_Variables {
            get {
                return ResourceManager.GetString("GlobalVariablesTreeNodeModel_GlobalVariablesTreeNodeModel_Variables", resourceCulture);
            }
        }
        
        public static string GlobalVariablesTreeNodeModel_ToolTip_Variables_for_project {
            get {
                return ResourceManager.GetString("GlobalVariablesTreeNodeModel_ToolTip_Variables_for_project", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_CoDeSysEnvironmentLaunchingFailure {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_CoDeSysEnvironmentLaunchingFailure", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_CoDeSysInstall_Text {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_CoDeSysInstall_Text", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_CoDeSysInstall_Title {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_CoDeSysInstall_Title", resourceCulture);
            }
        }

        public static string GmasProgrammingViewModel_New_IEC_Environment_Button1 {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Button1", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_New_IEC_Environment_Button2 {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Button2", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_New_IEC_Environment_Button3 {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Button3", resourceCulture);
            }
        }

        public static string GmasProgrammingViewModel_New_IEC_Environment_Reconfigure_Text {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Reconfigure_Text", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_New_IEC_Environment_Text {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Text", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_New_IEC_Environment_Title {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_New_IEC_Environment_Title", resourceCulture);
            }
        }
        
        public static string GmasProgrammingViewModel_SetRequiredIECRuntimeTypeFailure {
            get {
                return ResourceManager.GetString("GmasProgrammingViewModel_SetRequiredIECRuntimeTypeFailure", resourceCulture);
            }
        }

        public static string Graphic_name_can_not_be_used {
            get {
                return ResourceManager.GetString("Graphic_name_can_not_be_used", resourceCulture);
            }
        }
        
        public static string Graphic_name_have_invalid_symbol {
            get {
                return ResourceManager.GetString("Graphic_name_have_invalid_symbol", resourceCulture);
            }
        }
        
        public static string Graphic_name_is_empty {
            get {
                return ResourceManager.GetString("Graphic_name_is_empty", resourceCulture);
            }
        }
        
        public static string Graphic_name_is_too_long {
            get {
                return ResourceManager.GetString("Graphic_name_is_too_long", resourceCulture);
            }
        }
        
        public static string Graphic_name_must_to_start_from_letter {
            get {
                return ResourceManager.GetString("Graphic_name_must_to_start_from_letter", resourceCulture);
            }
        }
        
        public static string Graphic_with_name_already_exist {
            get {
                return ResourceManager.GetString("Graphic_with_name_already_exist", resourceCulture);
            }
        }
        
        public static string GraphicTreeNodeModel_OnTextChanged_Rename_Graphic {
            get {
                return ResourceManager.GetString("GraphicTreeNodeModel_OnTextChanged_Rename_Graphic", resourceCulture);
            }
        }
        
        public static string GraphicTreeNodeModel_ToolTip_Graphic {
            get {
                return ResourceManager.GetString("GraphicTreeNodeModel_ToolTip_Graphic", resourceCulture);
            }
        }

        public static string GraphicTreeNodeModel_ToolTip_Graphic_for_project {
            get {
                return ResourceManager.GetString("GraphicTreeNodeModel_ToolTip_Graphic_for_project", resourceCulture);
            }
        }
        
        public static string GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic {
            get {
                return ResourceManager.GetString("GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic", resourceCulture);
            }
        }
        
        public static string GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic_name {
            get {
                return ResourceManager.GetString("GraphicTreeNodeModel_VerifyGraphicName_Invalid_graphic_name", resourceCulture);
            }
        }
        
        public static string IECSolutionInfo_Compile_Build_started_for_intel_project {
            get {
                return ResourceManager.GetString("IECSolutionInfo_Compile_Build_started_for_intel_project", resourceCulture);
            }
        }
        
        public static string IECSolutionInfo_Compile_Build_started_for_motorola_project {
            get {
                return ResourceManager.GetString("IECSolutionInfo_Compile_Build_started_for_motorola_project", resourceCulture);
            }
        }
        
        public static string IECSolutionInfo_Compile_Invalid_compilation_parameters {
            get {
                return ResourceManager.GetString("IECSolutionInfo_Compile_Invalid_compilation_parameters", resourceCulture);
            }
        }
        
        public static string IECSolutionInfo_Compile_Project_cannot_be_opened {
            get {
                return ResourceManager.GetString("IECSolutionInfo_Compile_Project_cannot_be_opened", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap IL {
            get {
                object obj = ResourceManager.GetObject("IL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ImportProgramIECCommand_Execute_Add_Existing_Program {
            get {
                return ResourceManager.GetString("ImportProgramIECCommand_Execute_Add_Existing_Program", resourceCulture);
            }
        }
        
        public static string ImportProgramProperties_SourceFile_Empty_source_file_path {
            get {
                return ResourceManager.GetString("ImportProgramProperties_SourceFile_Empty_source_file_path", resourceCulture);
            }
        }
        
        public static string ImportProgramProperties_SourceFile_Invalid_source_file_path {
            get {
                return ResourceManager.GetString("ImportProgramProperties_SourceFile_Invalid_source_file_path", resourceCulture);
            }
        }

        public static string ImportProgramWithExternalNameIECCommand_GetImportProgramName_Enter_Program_Name {
            get {
                return ResourceManager.GetString("ImportProgramWithExternalNameIECCommand_GetImportProgramName_Enter_Program_Name" +
                        "", resourceCulture);
            }
        }
        
        public static string ImportProgramWithInnerNameIECCommand_GetImportProgramPath_Import_Program {
            get {
                return ResourceManager.GetString("ImportProgramWithInnerNameIECCommand_GetImportProgramPath_Import_Program", resourceCulture);
            }
        }
        
        public static string Invalid_program_name {
            get {
                return ResourceManager.GetString("Invalid_program_name", resourceCulture);
            }
        }
        
        public static string Invalid_Project {
            get {
                return ResourceManager.GetString("Invalid_Project", resourceCulture);
            }
        }
        
        public static string Invalid_project_name {
            get {
                return ResourceManager.GetString("Invalid_project_name", resourceCulture);
            }
        }
        
        public static string Invalid_Project_Tree {
            get {
                return ResourceManager.GetString("Invalid_Project_Tree", resourceCulture);
            }
        }

        public static string Invalid_source_project_file {
            get {
                return ResourceManager.GetString("Invalid_source_project_file", resourceCulture);
            }
        }
        
        public static string Invalid_variable_ID {
            get {
                return ResourceManager.GetString("Invalid_variable_ID", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LD {
            get {
                object obj = ResourceManager.GetObject("LD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap MoveDown {
            get {
                object obj = ResourceManager.GetObject("MoveDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap MoveUp {
            get {
                object obj = ResourceManager.GetObject("MoveUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NewProgramControl_ShowModal_Read_Only {
            get {
                return ResourceManager.GetString("NewProgramControl_ShowModal_Read_Only", resourceCulture);
            }
        }
        
        public static string NewProjectControl_Object_Comment {
            get {
                return ResourceManager.GetString("NewProjectControl_Object_Comment", resourceCulture);
            }
        }
        
        public static string NewProjectControl_ParseFolder_IEC_Project_Templates {
            get {
                return ResourceManager.GetString("NewProjectControl_ParseFolder_IEC_Project_Templates", resourceCulture);
            }
        }

        public static string NewProjectControl_TagDataTypes_Data_Types {
            get {
                return ResourceManager.GetString("NewProjectControl_TagDataTypes_Data_Types", resourceCulture);
            }
        }
        
        public static string NewProjectControl_TagDictionary_Variables {
            get {
                return ResourceManager.GetString("NewProjectControl_TagDictionary_Variables", resourceCulture);
            }
        }
        
        public static string NewProjectControl_TagGlobalDefines_Global_Defines {
            get {
                return ResourceManager.GetString("NewProjectControl_TagGlobalDefines_Global_Defines", resourceCulture);
            }
        }
        
        public static string NewProjectControl_TagGraphics_Graphics {
            get {
                return ResourceManager.GetString("NewProjectControl_TagGraphics_Graphics", resourceCulture);
            }
        }

        public static string NewProjectControl_TagPrograms_Exceptions_Events {
            get {
                return ResourceManager.GetString("NewProjectControl_TagPrograms_Exceptions_Events", resourceCulture);
            }
        }
        
        public static string NewProjectControl_TagPrograms_Programs {
            get {
                return ResourceManager.GetString("NewProjectControl_TagPrograms_Programs", resourceCulture);
            }
        }
        
        public static string NewProjectControl_TagTemplates_Templates {
            get {
                return ResourceManager.GetString("NewProjectControl_TagTemplates_Templates", resourceCulture);
            }
        }
        
        public static string OpenContainingFolderIECCommand_Execute_is_unavailable {
            get {
                return ResourceManager.GetString("OpenContainingFolderIECCommand_Execute_is_unavailable", resourceCulture);
            }
        }
        
        public static string PauseDebuggingProjectIECCommand_Execute_Application_can_not_be_paused {
            get {
                return ResourceManager.GetString("PauseDebuggingProjectIECCommand_Execute_Application_can_not_be_paused", resourceCulture);
            }
        }
        
        public static string PauseDebuggingProjectIECCommand_Execute_Application_paused {
            get {
                return ResourceManager.GetString("PauseDebuggingProjectIECCommand_Execute_Application_paused", resourceCulture);
            }
        }
        
        public static string ProfilesEditorViewModel_OnAddVariable_Profile_cannot_add_variable {
            get {
                return ResourceManager.GetString("ProfilesEditorViewModel_OnAddVariable_Profile_cannot_add_variable", resourceCulture);
            }
        }
        
        public static string ProfilesTreeNodeModel_ProfilesTreeNodeModel_Profiles {
            get {
                return ResourceManager.GetString("ProfilesTreeNodeModel_ProfilesTreeNodeModel_Profiles", resourceCulture);
            }
        }
        
        public static string ProfilesTreeNodeModel_ToolTip_Profiles_for_project {
            get {
                return ResourceManager.GetString("ProfilesTreeNodeModel_ToolTip_Profiles_for_project", resourceCulture);
            }
        }
        
        public static string Program_name_already_exist {
            get {
                return ResourceManager.GetString("Program_name_already_exist", resourceCulture);
            }
        }
        
        public static string Program_name_have_invalid_symbol {
            get {
                return ResourceManager.GetString("Program_name_have_invalid_symbol", resourceCulture);
            }
        }
        
        public static string Program_name_must_to_start_from_letter {
            get {
                return ResourceManager.GetString("Program_name_must_to_start_from_letter", resourceCulture);
            }
        }
        
        public static string ProgramFindModel_ProgramFindModel_Current_Document {
            get {
                return ResourceManager.GetString("ProgramFindModel_ProgramFindModel_Current_Document", resourceCulture);
            }
        }
        
        public static string ProgramFindModel_ProgramFindModel_Current_Project {
            get {
                return ResourceManager.GetString("ProgramFindModel_ProgramFindModel_Current_Project", resourceCulture);
            }
        }
        
        public static string ProgramFindReplaceModel_ProgramFindReplaceModel_Find_and_Replace {
            get {
                return ResourceManager.GetString("ProgramFindReplaceModel_ProgramFindReplaceModel_Find_and_Replace", resourceCulture);
            }
        }

        public static string ProgrammingTreeNodeModel_ToolTip_IEC61131_Solution {
            get {
                return ResourceManager.GetString("ProgrammingTreeNodeModel_ToolTip_IEC61131_Solution", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Description {
            get {
                return ResourceManager.GetString("ProgramParameters_Description", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Dimension {
            get {
                return ResourceManager.GetString("ProgramParameters_Dimension", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Direction {
            get {
                return ResourceManager.GetString("ProgramParameters_Direction", resourceCulture);
            }
        }
        
        public static string ProgramParameters_HeaderDim {
            get {
                return ResourceManager.GetString("ProgramParameters_HeaderDim", resourceCulture);
            }
        }
        
        public static string ProgramParameters_HeaderName {
            get {
                return ResourceManager.GetString("ProgramParameters_HeaderName", resourceCulture);
            }
        }
        
        public static string ProgramParameters_HeaderType {
            get {
                return ResourceManager.GetString("ProgramParameters_HeaderType", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Name {
            get {
                return ResourceManager.GetString("ProgramParameters_Name", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Size {
            get {
                return ResourceManager.GetString("ProgramParameters_Size", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipAddParameter {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipAddParameter", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipDescription {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipDescription", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipDimension {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipDimension", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipDirection {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipDirection", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipMoveDown {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipMoveDown", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipMoveUp {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipMoveUp", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipName {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipName", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipRemoveParameter {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipRemoveParameter", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipStringLength {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipStringLength", resourceCulture);
            }
        }
        
        public static string ProgramParameters_ToolTipType {
            get {
                return ResourceManager.GetString("ProgramParameters_ToolTipType", resourceCulture);
            }
        }
        
        public static string ProgramParameters_Type {
            get {
                return ResourceManager.GetString("ProgramParameters_Type", resourceCulture);
            }
        }

        public static string ProgramProperties_CalledByOtherPrograms {
            get {
                return ResourceManager.GetString("ProgramProperties_CalledByOtherPrograms", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ChildSfcProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ChildSfcProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_Comment {
            get {
                return ResourceManager.GetString("ProgramProperties_Comment", resourceCulture);
            }
        }
        
        public static string ProgramProperties_EachCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_EachCycle", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ExecuteInTheCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_ExecuteInTheCycle", resourceCulture);
            }
        }
        
        public static string ProgramProperties_GroupHeaderProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_GroupHeaderProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_GroupHeaderProgramExecutionMode {
            get {
                return ResourceManager.GetString("ProgramProperties_GroupHeaderProgramExecutionMode", resourceCulture);
            }
        }
        
        public static string ProgramProperties_GroupHeaderProgramInTheCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_GroupHeaderProgramInTheCycle", resourceCulture);
            }
        }

        public static string ProgramProperties_GroupHeaderProgramLanguage {
            get {
                return ResourceManager.GetString("ProgramProperties_GroupHeaderProgramLanguage", resourceCulture);
            }
        }
        
        public static string ProgramProperties_GroupHeaderProgramType {
            get {
                return ResourceManager.GetString("ProgramProperties_GroupHeaderProgramType", resourceCulture);
            }
        }
        
        public static string ProgramProperties_HeaderAdvanced {
            get {
                return ResourceManager.GetString("ProgramProperties_HeaderAdvanced", resourceCulture);
            }
        }
        
        public static string ProgramProperties_HeaderParameters {
            get {
                return ResourceManager.GetString("ProgramProperties_HeaderParameters", resourceCulture);
            }
        }

        public static string ProgramProperties_HeaderProperties {
            get {
                return ResourceManager.GetString("ProgramProperties_HeaderProperties", resourceCulture);
            }
        }
        
        public static string ProgramProperties_MainProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_MainProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_Name {
            get {
                return ResourceManager.GetString("ProgramProperties_Name", resourceCulture);
            }
        }
        
        public static string ProgramProperties_NotExecuteInTheCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_NotExecuteInTheCycle", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ParentSfcProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ParentSfcProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_Period {
            get {
                return ResourceManager.GetString("ProgramProperties_Period", resourceCulture);
            }
        }
        
        public static string ProgramProperties_Periodically {
            get {
                return ResourceManager.GetString("ProgramProperties_Periodically", resourceCulture);
            }
        }
        
        public static string ProgramProperties_Phase {
            get {
                return ResourceManager.GetString("ProgramProperties_Phase", resourceCulture);
            }
        }
        
        public static string ProgramProperties_SubProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_SubProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipCalledByOtherPrograms {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipCalledByOtherPrograms", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipChildSfcProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipChildSfcProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipComboPeriod {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipComboPeriod", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipComboPhase {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipComboPhase", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipEachCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipEachCycle", resourceCulture);
            }
        }

        public static string ProgramProperties_ToolTipExecuteInTheCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipExecuteInTheCycle", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipMainProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipMainProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipNotExecuteInTheCycle {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipNotExecuteInTheCycle", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipParentSfcProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipParentSfcProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipPeriod {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipPeriod", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipPeriodically {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipPeriodically", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipPhase {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipPhase", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipProgramLanguage {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipProgramLanguage", resourceCulture);
            }
        }
        
        public static string ProgramProperties_ToolTipSubProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipSubProgram", resourceCulture);
            }
        }

        public static string ProgramProperties_ToolTipUdfbProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_ToolTipUdfbProgram", resourceCulture);
            }
        }
        
        public static string ProgramProperties_UdfbProgram {
            get {
                return ResourceManager.GetString("ProgramProperties_UdfbProgram", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_OnTextChanged_Rename_Program {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_OnTextChanged_Rename_Program", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_ToolTip_Program {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_ToolTip_Program", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_ToolTip_Project_Format {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_ToolTip_Project_Format", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_ToolTip_SubProgram {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_ToolTip_SubProgram", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_ToolTip_UDFB {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_ToolTip_UDFB", resourceCulture);
            }
        }
        
        public static string ProgramTreeNodeModel_VerifyProgramName_Invalid_program {
            get {
                return ResourceManager.GetString("ProgramTreeNodeModel_VerifyProgramName_Invalid_program", resourceCulture);
            }
        }
        
        public static string Project_Successfully_loaded {
            get {
                return ResourceManager.GetString("Project_Successfully_loaded", resourceCulture);
            }
        }
        
        public static string Project_with_name_already_exist {
            get {
                return ResourceManager.GetString("Project_with_name_already_exist", resourceCulture);
            }
        }
        
        public static string ProjectCycle_BEGIN_Section {
            get {
                return ResourceManager.GetString("ProjectCycle_BEGIN_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycle_END_Section {
            get {
                return ResourceManager.GetString("ProjectCycle_END_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycle_HeaderName {
            get {
                return ResourceManager.GetString("ProjectCycle_HeaderName", resourceCulture);
            }
        }
        
        public static string ProjectCycle_HeaderPeriod {
            get {
                return ResourceManager.GetString("ProjectCycle_HeaderPeriod", resourceCulture);
            }
        }
        
        public static string ProjectCycle_HeaderPhase {
            get {
                return ResourceManager.GetString("ProjectCycle_HeaderPhase", resourceCulture);
            }
        }
        
        public static string ProjectCycle_MoveDownToolTip {
            get {
                return ResourceManager.GetString("ProjectCycle_MoveDownToolTip", resourceCulture);
            }
        }
        
        public static string ProjectCycle_MoveUpToolTip {
            get {
                return ResourceManager.GetString("ProjectCycle_MoveUpToolTip", resourceCulture);
            }
        }
        
        public static string ProjectCycle_ResetToolTip {
            get {
                return ResourceManager.GetString("ProjectCycle_ResetToolTip", resourceCulture);
            }
        }
        
        public static string ProjectCycle_SFC_Section {
            get {
                return ResourceManager.GetString("ProjectCycle_SFC_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_AddProgramToBeginSection_Program_BEGIN_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_AddProgramToBeginSection_Program_BEGIN_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_AddProgramToEndSection_Program_END_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_AddProgramToEndSection_Program_END_Section", resourceCulture);
            }
        }

        public static string ProjectCycleControl_AddProgramToSfcSection_Program_Child_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_AddProgramToSfcSection_Program_Child_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_AddProgramToSfcSection_Program_SFX_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_AddProgramToSfcSection_Program_SFX_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Collapse_All {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Collapse_All", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Expand_All {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Expand_All", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Move_Program_Down {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Move_Program_Down", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Move_Program_Up {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Move_Program_Up", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Period {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Period", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Phase {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Phase", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Program_Period {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Program_Period", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Program_Phase {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Program_Phase", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeComponent_Reset_All {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeComponent_Reset_All", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeTree_Program_Scheduling_Period {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeTree_Program_Scheduling_Period", resourceCulture);
            }
        }

        public static string ProjectCycleControl_InitializeTree_Program_Scheduling_Phase {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeTree_Program_Scheduling_Phase", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_InitializeTree_Programs_of_the_application {
            get {
                return ResourceManager.GetString("ProjectCycleControl_InitializeTree_Programs_of_the_application", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_MoveProgramDown_The_Program_Order_can_not_be_changed {
            get {
                return ResourceManager.GetString("ProjectCycleControl_MoveProgramDown_The_Program_Order_can_not_be_changed", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_OnPeriodChanged_The_Program_Scheduling_can_not_be_changed {
            get {
                return ResourceManager.GetString("ProjectCycleControl_OnPeriodChanged_The_Program_Scheduling_can_not_be_changed", resourceCulture);
            }
        }

        public static string ProjectCycleControl_TagBeginSection_BEGIN_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagBeginSection_BEGIN_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_TagEndSection_END_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagEndSection_END_Section", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_TagPeriods_Period {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagPeriods_Period", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_TagPhases_Phase {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagPhases_Phase", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_TagPrograms_Name {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagPrograms_Name", resourceCulture);
            }
        }
        
        public static string ProjectCycleControl_TagSfcSection_SFC_Section {
            get {
                return ResourceManager.GetString("ProjectCycleControl_TagSfcSection_SFC_Section", resourceCulture);
            }
        }
        
        public static string ProjectSelector_ShowModal_Select_Project {
            get {
                return ResourceManager.GetString("ProjectSelector_ShowModal_Select_Project", resourceCulture);
            }
        }

        public static string ProjectTreeModel_SerializeProject_Inaccessible_project_folder {
            get {
                return ResourceManager.GetString("ProjectTreeModel_SerializeProject_Inaccessible_project_folder", resourceCulture);
            }
        }
        
        public static string ProjectTreeModel_SerializeProject_Inaccessible_project_tree_file {
            get {
                return ResourceManager.GetString("ProjectTreeModel_SerializeProject_Inaccessible_project_tree_file", resourceCulture);
            }
        }

        public static string ProjectTreeNodeModel_ToolTip_Project {
            get {
                return ResourceManager.GetString("ProjectTreeNodeModel_ToolTip_Project", resourceCulture);
            }
        }
        
        public static string Remove_all_Variables_from_Profile {
            get {
                return ResourceManager.GetString("Remove_all_Variables_from_Profile", resourceCulture);
            }
        }
        
        public static string Remove_Variable_from_Profile {
            get {
                return ResourceManager.GetString("Remove_Variable_from_Profile", resourceCulture);
            }
        }
        
        public static string RemoveFolderIECCommand_Execute_Folder_and_all_its_content_will_be_removed {
            get {
                return ResourceManager.GetString("RemoveFolderIECCommand_Execute_Folder_and_all_its_content_will_be_removed", resourceCulture);
            }
        }
        
        public static string RemoveFolderIECCommand_Execute_Remove_Folder {
            get {
                return ResourceManager.GetString("RemoveFolderIECCommand_Execute_Remove_Folder", resourceCulture);
            }
        }

        public static string RemoveGraphicIECCommand_Execute_Do_you_really_want_to_remove_Graphic {
            get {
                return ResourceManager.GetString("RemoveGraphicIECCommand_Execute_Do_you_really_want_to_remove_Graphic", resourceCulture);
            }
        }
        
        public static string RemoveGraphicIECCommand_Execute_Remove_Graphic {
            get {
                return ResourceManager.GetString("RemoveGraphicIECCommand_Execute_Remove_Graphic", resourceCulture);
            }
        }
        
        public static string RemoveProgramIECCommand_Execute_Do_you_really_want_to_remove_Program {
            get {
                return ResourceManager.GetString("RemoveProgramIECCommand_Execute_Do_you_really_want_to_remove_Program", resourceCulture);
            }
        }
        
        public static string RemoveProgramIECCommand_Execute_Remove_Program {
            get {
                return ResourceManager.GetString("RemoveProgramIECCommand_Execute_Remove_Program", resourceCulture);
            }
        }
        
        public static string RemoveProjectIECCommand_DeleteProject_Cannot_remove_project_from_Hard_Disk {
            get {
                return ResourceManager.GetString("RemoveProjectIECCommand_DeleteProject_Cannot_remove_project_from_Hard_Disk", resourceCulture);
            }
        }
        
        public static string RemoveProjectIECCommand_DeleteProject_Remove_Project {
            get {
                return ResourceManager.GetString("RemoveProjectIECCommand_DeleteProject_Remove_Project", resourceCulture);
            }
        }
        
        public static string RemoveProjectIECCommand_ShowMessage_Would_you_like_to_remove_the_project {
            get {
                return ResourceManager.GetString("RemoveProjectIECCommand_ShowMessage_Would_you_like_to_remove_the_project", resourceCulture);
            }
        }
        
        public static string RemoveProjectIECCommand_ShowMessage_Yes {
            get {
                return ResourceManager.GetString("RemoveProjectIECCommand_ShowMessage_Yes", resourceCulture);
            }
        }
        
        public static string RemoveVariableIECCommand_Execute_Do_you_really_want_to_remove_Variable {
            get {
                return ResourceManager.GetString("RemoveVariableIECCommand_Execute_Do_you_really_want_to_remove_Variable", resourceCulture);
            }
        }
        
        public static string RemoveVariableIECCommand_Execute_error_variable_from {
            get {
                return ResourceManager.GetString("RemoveVariableIECCommand_Execute_error_variable_from", resourceCulture);
            }
        }
        
        public static string RemoveVariableIECCommand_Execute_Remove_Variable {
            get {
                return ResourceManager.GetString("RemoveVariableIECCommand_Execute_Remove_Variable", resourceCulture);
            }
        }
        
        public static string RenameProject_Can_t_move_Project {
            get {
                return ResourceManager.GetString("RenameProject_Can_t_move_Project", resourceCulture);
            }
        }

        public static string RenameVariablePropertiesIECCommand_GetNewVariableName_Rename_Variable {
            get {
                return ResourceManager.GetString("RenameVariablePropertiesIECCommand_GetNewVariableName_Rename_Variable", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ResetCycle {
            get {
                object obj = ResourceManager.GetObject("ResetCycle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string ResetGmasCriticalErrorIECCommand_Execute {
            get {
                return ResourceManager.GetString("ResetGmasCriticalErrorIECCommand_Execute", resourceCulture);
            }
        }
        
        public static string ResetGmasCriticalErrorIECCommand_Execute_Reset_Errors {
            get {
                return ResourceManager.GetString("ResetGmasCriticalErrorIECCommand_Execute_Reset_Errors", resourceCulture);
            }
        }
        
        public static string SaveGraphicToLibIECCommand_CopyGraphic_Cannot_copy_Graphic {
            get {
                return ResourceManager.GetString("SaveGraphicToLibIECCommand_CopyGraphic_Cannot_copy_Graphic", resourceCulture);
            }
        }

        public static string SaveGraphicToLibIECCommand_CopyGraphic_Do_you_want_to_replace_it {
            get {
                return ResourceManager.GetString("SaveGraphicToLibIECCommand_CopyGraphic_Do_you_want_to_replace_it", resourceCulture);
            }
        }
        
        public static string SaveGraphicToLibIECCommand_CopyGraphic_File_allready_exists {
            get {
                return ResourceManager.GetString("SaveGraphicToLibIECCommand_CopyGraphic_File_allready_exists", resourceCulture);
            }
        }
        
        public static string SaveGraphicToLibIECCommand_PrepareGraphicLibPath_Graphic_Item_Name_is_invalid {
            get {
                return ResourceManager.GetString("SaveGraphicToLibIECCommand_PrepareGraphicLibPath_Graphic_Item_Name_is_invalid", resourceCulture);
            }
        }
        
        public static string SaveGraphicToLibIECCommand_ShowGraphicLibPathDialog_Save_to_Graphics_Lib {
            get {
                return ResourceManager.GetString("SaveGraphicToLibIECCommand_ShowGraphicLibPathDialog_Save_to_Graphics_Lib", resourceCulture);
            }
        }
        
        public static string SaveProjectAsDirIECCommand_Execute_Can_not_to_copy_project {
            get {
                return ResourceManager.GetString("SaveProjectAsDirIECCommand_Execute_Can_not_to_copy_project", resourceCulture);
            }
        }
        
        public static string SaveProjectAsDirIECCommand_GetDestinationFolder_Select_Folder {
            get {
                return ResourceManager.GetString("SaveProjectAsDirIECCommand_GetDestinationFolder_Select_Folder", resourceCulture);
            }
        }
        
        public static string SaveProjectAsXmlIECCommand_Execute_Can_not_to_export_project {
            get {
                return ResourceManager.GetString("SaveProjectAsXmlIECCommand_Execute_Can_not_to_export_project", resourceCulture);
            }
        }
        
        public static string SaveProjectAsXmlIECCommand_GetDestinationPath_Save_Project_As_XML_file {
            get {
                return ResourceManager.GetString("SaveProjectAsXmlIECCommand_GetDestinationPath_Save_Project_As_XML_file", resourceCulture);
            }
        }
        
        public static string SaveProjectAsXmlIECCommand_GetDestinationPath_XML_Files_Filter {
            get {
                return ResourceManager.GetString("SaveProjectAsXmlIECCommand_GetDestinationPath_XML_Files_Filter", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Section {
            get {
                object obj = ResourceManager.GetObject("Section", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SelectUdfbInstanceIECCommand_Execute_Instances {
            get {
                return ResourceManager.GetString("SelectUdfbInstanceIECCommand_Execute_Instances", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap SFC {
            get {
                object obj = ResourceManager.GetObject("SFC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string ShowMessage_No {
            get {
                return ResourceManager.GetString("ShowMessage_No", resourceCulture);
            }
        }
        
        public static string ShowModal_Cancel {
            get {
                return ResourceManager.GetString("ShowModal_Cancel", resourceCulture);
            }
        }
        
        public static string ShowModal_Close {
            get {
                return ResourceManager.GetString("ShowModal_Close", resourceCulture);
            }
        }
        
        public static string ShowModal_OK {
            get {
                return ResourceManager.GetString("ShowModal_OK", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ST {
            get {
                object obj = ResourceManager.GetObject("ST", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TargetRuntimeStartIECCommand_Execute_Runtime_can_not_be_started {
            get {
                return ResourceManager.GetString("TargetRuntimeStartIECCommand_Execute_Runtime_can_not_be_started", resourceCulture);
            }
        }
        
        public static string TargetRuntimeStartIECCommand_Execute_Runtime_started_successfully {
            get {
                return ResourceManager.GetString("TargetRuntimeStartIECCommand_Execute_Runtime_started_successfully", resourceCulture);
            }
        }
        
        public static string TargetRuntimeStopIECCommand_Execute_Runtime_can_not_be_stoped {
            get {
                return ResourceManager.GetString("TargetRuntimeStopIECCommand_Execute_Runtime_can_not_be_stoped", resourceCulture);
            }
        }
        
        public static string TargetRuntimeStopIECCommand_Execute_Runtime_stopped_successfully {
            get {
                return ResourceManager.GetString("TargetRuntimeStopIECCommand_Execute_Runtime_stopped_successfully", resourceCulture);
            }
        }
        
        public static string TargetsTreeModel_KeyDownCommandExecute_Do_you_really_want_to_unlink {
            get {
                return ResourceManager.GetString("TargetsTreeModel_KeyDownCommandExecute_Do_you_really_want_to_unlink", resourceCulture);
            }
        }

        public static string TargetsTreeModel_KeyDownCommandExecute_IEC61131_Project_Linking {
            get {
                return ResourceManager.GetString("TargetsTreeModel_KeyDownCommandExecute_IEC61131_Project_Linking", resourceCulture);
            }
        }
        
        public static string TargetTreeNodeModel_ToolTip_Connected {
            get {
                return ResourceManager.GetString("TargetTreeNodeModel_ToolTip_Connected", resourceCulture);
            }
        }
        
        public static string TargetTreeNodeModel_ToolTip_Critical_Error {
            get {
                return ResourceManager.GetString("TargetTreeNodeModel_ToolTip_Critical_Error", resourceCulture);
            }
        }
        
        public static string TargetTreeNodeModel_ToolTip_Disconnected {
            get {
                return ResourceManager.GetString("TargetTreeNodeModel_ToolTip_Disconnected", resourceCulture);
            }
        }
        
        public static string TargetTreeNodeModel_ToolTip_OP_Mode {
            get {
                return ResourceManager.GetString("TargetTreeNodeModel_ToolTip_OP_Mode", resourceCulture);
            }
        }
        
        public static string TargetTreeNodeModel_ToolTip_Pre_OP_Mode {
            get {
                return ResourceManager.GetString("TargetTreeNodeModel_ToolTip_Pre_OP_Mode", resourceCulture);
            }
        }
        
        public static string ValidateName_Note {
            get {
                return ResourceManager.GetString("ValidateName_Note", resourceCulture);
            }
        }

        public static string ValidateName_Program_already_exist {
            get {
                return ResourceManager.GetString("ValidateName_Program_already_exist", resourceCulture);
            }
        }
        
        public static string ValidateName_Program_name_is_empty {
            get {
                return ResourceManager.GetString("ValidateName_Program_name_is_empty", resourceCulture);
            }
        }
        
        public static string ValidateName_Program_name_is_too_long {
            get {
                return ResourceManager.GetString("ValidateName_Program_name_is_too_long", resourceCulture);
            }
        }
        
        public static string Variable_already_in_profile {
            get {
                return ResourceManager.GetString("Variable_already_in_profile", resourceCulture);
            }
        }
        
        public static string VariablePropertiesControl_CreateNewVariable_Create_New_Variable {
            get {
                return ResourceManager.GetString("VariablePropertiesControl_CreateNewVariable_Create_New_Variable", resourceCulture);
            }
        }

        public static string VariablePropertiesControl_Edit_Variable_InitValue_Error {
            get {
                return ResourceManager.GetString("VariablePropertiesControl_Edit_Variable_InitValue_Error", resourceCulture);
            }
        }
        
        public static string VariablePropertiesControl_EditVariable_Variable_Properties {
            get {
                return ResourceManager.GetString("VariablePropertiesControl_EditVariable_Variable_Properties", resourceCulture);
            }
        }
        
        public static string WorkspaceTreeNodeModel_AfterContentUpdate_Workspace {
            get {
                return ResourceManager.GetString("WorkspaceTreeNodeModel_AfterContentUpdate_Workspace", resourceCulture);
            }
        }
        
        public static string WorkspaceTreeNodeModel_AfterContentUpdate_Workspace_Name {
            get {
                return ResourceManager.GetString("WorkspaceTreeNodeModel_AfterContentUpdate_Workspace_Name", resourceCulture);
            }
        }
    }
}
