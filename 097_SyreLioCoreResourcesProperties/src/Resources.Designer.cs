namespace SyreLio.Core.Resources.Properties {
    /// <summary>
    ///   strongly-typed repository class, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources { 
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   returns the cached ResourceManager instance used by this repository
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.Core.Resources.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   returns the cached CultureInfo
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_Asterisk {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_Counts {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_Counts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_DegreesPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_DegreesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_InchesPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_InchesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_MicrometersPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_MicrometersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_MillimetersPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_MillimetersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_NoConversion {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_Other {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_RadiansPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_RadiansPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_RoundsPerMinute {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_RoundsPerMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AccelerationDisplayUnits_RoundsPerSec {
            get {
                return ResourceManager.GetString("AccelerationDisplayUnits_RoundsPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AddDriveECATNetwork {
            get {
                return ResourceManager.GetString("AddDriveECATNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AddEtherCATDrive {
            get {
                return ResourceManager.GetString("AddEtherCATDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AddInDisplay {
            get {
                return ResourceManager.GetString("AddInDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AdvancedTools {
            get {
                return ResourceManager.GetString("AdvancedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AdvancedTuning {
            get {
                return ResourceManager.GetString("AdvancedTuning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string AnalogCommandSource {
            get {
                return ResourceManager.GetString("AnalogCommandSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ApplicationException_InvalidPath {
            get {
                return ResourceManager.GetString("ApplicationException_InvalidPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ApplicationStudio {
            get {
                return ResourceManager.GetString("ApplicationStudio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Bitmap .
        /// </summary>
        public static System.Drawing.Bitmap backword_btn_idle {
            get {
                object obj = ResourceManager.GetObject("backword_btn_idle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CancelBtnTxt {
            get {
                return ResourceManager.GetString("CancelBtnTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CloseBtnTxt {
            get {
                return ResourceManager.GetString("CloseBtnTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CloseTXT_DialogResultOK {
            get {
                return ResourceManager.GetString("CloseTXT_DialogResultOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_Equal {
            get {
                return ResourceManager.GetString("CompareValidationError_Equal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_GreaterThan {
            get {
                return ResourceManager.GetString("CompareValidationError_GreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_GreaterThanEqual {
            get {
                return ResourceManager.GetString("CompareValidationError_GreaterThanEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_LessThan {
            get {
                return ResourceManager.GetString("CompareValidationError_LessThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_LessThanOrEqual {
            get {
                return ResourceManager.GetString("CompareValidationError_LessThanOrEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CompareValidationError_NotEqual {
            get {
                return ResourceManager.GetString("CompareValidationError_NotEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ConnectDevice {
            get {
                return ResourceManager.GetString("ConnectDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string CreateNewFolder {
            get {
                return ResourceManager.GetString("CreateNewFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DeviceTypeIO {
            get {
                return ResourceManager.GetString("DeviceTypeIO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DoNotAskMeAgainText {
            get {
                return ResourceManager.GetString("DoNotAskMeAgainText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DownloadConfiguration {
            get {
                return ResourceManager.GetString("DownloadConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DownloadServer {
            get {
                return ResourceManager.GetString("DownloadServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveMotorOff {
            get {
                return ResourceManager.GetString("DriveMotorOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveMotorOn {
            get {
                return ResourceManager.GetString("DriveMotorOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_AddNewProgram {
            get {
                return ResourceManager.GetString("DriveUP_AddNewProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_AddProgram {
            get {
                return ResourceManager.GetString("DriveUP_AddProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_AttachProject {
            get {
                return ResourceManager.GetString("DriveUP_AttachProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_BuildProject {
            get {
                return ResourceManager.GetString("DriveUP_BuildProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_ChangeEntryPoint {
            get {
                return ResourceManager.GetString("DriveUP_ChangeEntryPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_ClearProgramFomDrive {
            get {
                return ResourceManager.GetString("DriveUP_ClearProgramFomDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_CompileProject {
            get {
                return ResourceManager.GetString("DriveUP_CompileProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_ConnectDrive {
            get {
                return ResourceManager.GetString("DriveUP_ConnectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_DetachProject {
            get {
                return ResourceManager.GetString("DriveUP_DetachProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_DisConnectDrive {
            get {
                return ResourceManager.GetString("DriveUP_DisConnectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_LinkProject {
            get {
                return ResourceManager.GetString("DriveUP_LinkProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_NewProject {
            get {
                return ResourceManager.GetString("DriveUP_NewProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_OpenContaningFolder {
            get {
                return ResourceManager.GetString("DriveUP_OpenContaningFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_OpenProject {
            get {
                return ResourceManager.GetString("DriveUP_OpenProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_OpenProjectFolder {
            get {
                return ResourceManager.GetString("DriveUP_OpenProjectFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_RemoveProgram {
            get {
                return ResourceManager.GetString("DriveUP_RemoveProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_RemoveProject {
            get {
                return ResourceManager.GetString("DriveUP_RemoveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_SaveProgram {
            get {
                return ResourceManager.GetString("DriveUP_SaveProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_SaveProgramAs {
            get {
                return ResourceManager.GetString("DriveUP_SaveProgramAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_SaveProject {
            get {
                return ResourceManager.GetString("DriveUP_SaveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_SaveProjectAs {
            get {
                return ResourceManager.GetString("DriveUP_SaveProjectAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_SaveSolution {
            get {
                return ResourceManager.GetString("DriveUP_SaveSolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_Set_Debug_Mode {
            get {
                return ResourceManager.GetString("DriveUP_Set_Debug_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_Set_DIG_Debug_View {
            get {
                return ResourceManager.GetString("DriveUP_Set_DIG_Debug_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_Set_HEX_Debug_View {
            get {
                return ResourceManager.GetString("DriveUP_Set_HEX_Debug_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_Set_Release_Mode {
            get {
                return ResourceManager.GetString("DriveUP_Set_Release_Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string DriveUP_UploadProgramFomDrive {
            get {
                return ResourceManager.GetString("DriveUP_UploadProgramFomDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EAS_II {
            get {
                return ResourceManager.GetString("EAS_II", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EcamGearing {
            get {
                return ResourceManager.GetString("EcamGearing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SyreLio {
            get {
                return ResourceManager.GetString("SyreLio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EmptyStringValidationError {
            get {
                return ResourceManager.GetString("EmptyStringValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EnumEmptyValueArgumentException {
            get {
                return ResourceManager.GetString("EnumEmptyValueArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EnumHelperArgumentOutOfRange_defVal {
            get {
                return ResourceManager.GetString("EnumHelperArgumentOutOfRange_defVal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EnumValueArgumentException {
            get {
                return ResourceManager.GetString("EnumValueArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ErrorInitialText {
            get {
                return ResourceManager.GetString("ErrorInitialText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EtherCATDiagnostics_GMAS_SetOPMode {
            get {
                return ResourceManager.GetString("EtherCATDiagnostics_GMAS_SetOPMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EtherCATDiagnostics_GMAS_SetPreOPMode {
            get {
                return ResourceManager.GetString("EtherCATDiagnostics_GMAS_SetPreOPMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string EtherCATDiagnostics_ResetGmasCriticalError {
            get {
                return ResourceManager.GetString("EtherCATDiagnostics_ResetGmasCriticalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ExitEtherCATConfig {
            get {
                return ResourceManager.GetString("ExitEtherCATConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ExpertTools {
            get {
                return ResourceManager.GetString("ExpertTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ExpertTuning {
            get {
                return ResourceManager.GetString("ExpertTuning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string FindView_Cancel {
            get {
                return ResourceManager.GetString("FindView_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string FindView_CaseSensitive {
            get {
                return ResourceManager.GetString("FindView_CaseSensitive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string FindView_Find {
            get {
                return ResourceManager.GetString("FindView_Find", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string FindView_Title {
            get {
                return ResourceManager.GetString("FindView_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string FolderPathEditor_FolderBrowserTitle {
            get {
                return ResourceManager.GetString("FolderPathEditor_FolderBrowserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Bitmap .
        /// </summary>
        public static System.Drawing.Bitmap forword_btn_idle {
            get {
                object obj = ResourceManager.GetObject("forword_btn_idle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Full {
            get {
                return ResourceManager.GetString("Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Global {
            get {
                return ResourceManager.GetString("Global", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasAxesMotion {
            get {
                return ResourceManager.GetString("GmasAxesMotion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasAxesMotionEx {
            get {
                return ResourceManager.GetString("GmasAxesMotionEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasEtherCatConfig {
            get {
                return ResourceManager.GetString("GmasEtherCatConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_AddProject {
            get {
                return ResourceManager.GetString("GmasIECProg_AddProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_CollapseAll {
            get {
                return ResourceManager.GetString("GmasIECProg_CollapseAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_ExpandAll {
            get {
                return ResourceManager.GetString("GmasIECProg_ExpandAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_NewProject {
            get {
                return ResourceManager.GetString("GmasIECProg_NewProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_OpenProjectFromDirectory {
            get {
                return ResourceManager.GetString("GmasIECProg_OpenProjectFromDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_OpenProjectFromXML {
            get {
                return ResourceManager.GetString("GmasIECProg_OpenProjectFromXML", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_Outlining {
            get {
                return ResourceManager.GetString("GmasIECProg_Outlining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProg_SaveAllProjects {
            get {
                return ResourceManager.GetString("GmasIECProg_SaveAllProjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddNewFolder {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddNewFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddNewGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddNewGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddNewProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddNewProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddNewVariable {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddNewVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddProgramInputParameter {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddProgramInputParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddProgramOutputParameter {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddProgramOutputParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddProgramVariable {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddProgramVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddProjectFromDir {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddProjectFromDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AddProjectFromXml {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AddProjectFromXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_AttachToProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_AttachToProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_BuildProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_BuildProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_CheckProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_CheckProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_ClearProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_ClearProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_CompileProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_CompileProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_CopyGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_CopyGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_CopyProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_CopyProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_DetachFromProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_DetachFromProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_DuplicateProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_DuplicateProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditCycle {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditCycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditGDI {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditGDI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditLibraries {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditLibraries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditLinks {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditLinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditProgramParameters {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditProgramParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_EditProperties {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_EditProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_ExportProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_ExportProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_ImportProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_ImportProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_NewProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_NewProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenContainingFolder {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenContainingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenDataTypes {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenDataTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenDictionary {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenDictionary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenGlobalDefines {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenGlobalDefines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenProfiles {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenProfiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_OpenProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_OpenProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_Print {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_PrintPreview {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_PrintPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_ProgramProperties {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_ProgramProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RemoveFolder {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RemoveFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RemoveGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RemoveGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RemoveProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RemoveProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RemoveProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RemoveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RenameFolder {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RenameFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RenameGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RenameGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_RenameProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_RenameProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveGlobalDefines {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveGlobalDefines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveGraphic {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveGraphic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveGraphicToLib {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveGraphicToLib", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveProgram {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveProgram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveProjectAsDir {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveProjectAsDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SaveProjectAsXml {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SaveProjectAsXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_SelectUdfbInstance {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_SelectUdfbInstance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_StartDebuggingProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_StartDebuggingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_StartProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_StartProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuProject_StopDebuggingProject {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuProject_StopDebuggingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_AllowStartAtStartup {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_AllowStartAtStartup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_ConnectDrive {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_ConnectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_DenyStartAtStartup {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_DenyStartAtStartup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_DisconnectDrive {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_DisconnectDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_LinkProjectToTarget {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_LinkProjectToTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_OperationMode {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_OperationMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_PreOperationMode {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_PreOperationMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_ResetErrors {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_ResetErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_RuntimeStart {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_RuntimeStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_RuntimeStop {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_RuntimeStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasIECProgrammingContextMenuTarget_UnlinkProjectFromTarget {
            get {
                return ResourceManager.GetString("GmasIECProgrammingContextMenuTarget_UnlinkProjectFromTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasManager {
            get {
                return ResourceManager.GetString("GmasManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GmasScriptManager {
            get {
                return ResourceManager.GetString("GmasScriptManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GraphTxt {
            get {
                return ResourceManager.GetString("GraphTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string GridTxt {
            get {
                return ResourceManager.GetString("GridTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string HorizontalTxt {
            get {
                return ResourceManager.GetString("HorizontalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string InsertDevice {
            get {
                return ResourceManager.GetString("InsertDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string IOLogic {
            get {
                return ResourceManager.GetString("IOLogic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_Asterisk {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_DegreesPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_DegreesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_InchesPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_InchesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_MicrometersPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_MicrometersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_MillimetersPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_MillimetersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_NoConversion {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_Other {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_RadiansPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_RadiansPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_RoundsPerMinute {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_RoundsPerMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string JerkDisplayUnits_RoundsPerSec {
            get {
                return ResourceManager.GetString("JerkDisplayUnits_RoundsPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Jogging {
            get {
                return ResourceManager.GetString("Jogging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Lite {
            get {
                return ResourceManager.GetString("Lite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadEtherCATConfigFile {
            get {
                return ResourceManager.GetString("LoadEtherCATConfigFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_Append {
            get {
                return ResourceManager.GetString("LoadScriptDialog_Append", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_Cancel {
            get {
                return ResourceManager.GetString("LoadScriptDialog_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_Content {
            get {
                return ResourceManager.GetString("LoadScriptDialog_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_Replace {
            get {
                return ResourceManager.GetString("LoadScriptDialog_Replace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_SelectNextOperation {
            get {
                return ResourceManager.GetString("LoadScriptDialog_SelectNextOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string LoadScriptDialog_Title {
            get {
                return ResourceManager.GetString("LoadScriptDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MessageDialogDefaultTitle {
            get {
                return ResourceManager.GetString("MessageDialogDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Icon .
        /// </summary>
        public static System.Drawing.Icon MessageError {
            get {
                object obj = ResourceManager.GetObject("MessageError", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Icon .
        /// </summary>
        public static System.Drawing.Icon MessageInfo {
            get {
                object obj = ResourceManager.GetObject("MessageInfo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Icon .
        /// </summary>
        public static System.Drawing.Icon MessageQuestion {
            get {
                object obj = ResourceManager.GetObject("MessageQuestion", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized resource of type System.Drawing.Icon .
        /// </summary>
        public static System.Drawing.Icon MessageWarning {
            get {
                object obj = ResourceManager.GetObject("MessageWarning", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ModbusConfiguration {
            get {
                return ResourceManager.GetString("ModbusConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Motion {
            get {
                return ResourceManager.GetString("Motion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotionMonitor {
            get {
                return ResourceManager.GetString("MotionMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_LinearBrushless {
            get {
                return ResourceManager.GetString("MotorTypeEnum_LinearBrushless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_LinearDC {
            get {
                return ResourceManager.GetString("MotorTypeEnum_LinearDC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_LinearStepper {
            get {
                return ResourceManager.GetString("MotorTypeEnum_LinearStepper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_RotaryBrush {
            get {
                return ResourceManager.GetString("MotorTypeEnum_RotaryBrush", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_RotaryBrushless {
            get {
                return ResourceManager.GetString("MotorTypeEnum_RotaryBrushless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MotorTypeEnum_RotaryStepper {
            get {
                return ResourceManager.GetString("MotorTypeEnum_RotaryStepper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MultipleAxesMotion {
            get {
                return ResourceManager.GetString("MultipleAxesMotion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string MultipleAxesMotionEx {
            get {
                return ResourceManager.GetString("MultipleAxesMotionEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NGTool1 {
            get {
                return ResourceManager.GetString("NGTool1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NGTool2 {
            get {
                return ResourceManager.GetString("NGTool2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NGTool3 {
            get {
                return ResourceManager.GetString("NGTool3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NoneA {
            get {
                return ResourceManager.GetString("NoneA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NoneAstr {
            get {
                return ResourceManager.GetString("NoneAstr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NoneStr {
            get {
                return ResourceManager.GetString("NoneStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string NullReferenceException_InvalidFolders {
            get {
                return ResourceManager.GetString("NullReferenceException_InvalidFolders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string OcCapture {
            get {
                return ResourceManager.GetString("OcCapture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string OfdDefaultFilter {
            get {
                return ResourceManager.GetString("OfdDefaultFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string OfdDefaultTitle {
            get {
                return ResourceManager.GetString("OfdDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Offline {
            get {
                return ResourceManager.GetString("Offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Online {
            get {
                return ResourceManager.GetString("Online", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ParameterExplorer {
            get {
                return ResourceManager.GetString("ParameterExplorer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PdCommand {
            get {
                return ResourceManager.GetString("PdCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Asterisk {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Counts {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Counts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Degrees {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Degrees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Inches {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Inches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Micrometers {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Micrometers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Millimeters {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Millimeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_NoConversion {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Other {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionDisplayUnits_Radians {
            get {
                return ResourceManager.GetString("PositionDisplayUnits_Radians", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Asterisk {
            get {
                return ResourceManager.GetString("PositionUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Counts {
            get {
                return ResourceManager.GetString("PositionUnits_Counts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Degrees {
            get {
                return ResourceManager.GetString("PositionUnits_Degrees", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Inches {
            get {
                return ResourceManager.GetString("PositionUnits_Inches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Micrometers {
            get {
                return ResourceManager.GetString("PositionUnits_Micrometers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Millimeters {
            get {
                return ResourceManager.GetString("PositionUnits_Millimeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Milliradians {
            get {
                return ResourceManager.GetString("PositionUnits_Milliradians", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_NoConversion {
            get {
                return ResourceManager.GetString("PositionUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Other {
            get {
                return ResourceManager.GetString("PositionUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PositionUnits_Radians {
            get {
                return ResourceManager.GetString("PositionUnits_Radians", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ProgressDialogCanceledText {
            get {
                return ResourceManager.GetString("ProgressDialogCanceledText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ProgressStageTitle {
            get {
                return ResourceManager.GetString("ProgressStageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ProtectionAndLimits {
            get {
                return ResourceManager.GetString("ProtectionAndLimits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PtpAbsolute {
            get {
                return ResourceManager.GetString("PtpAbsolute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PtpRelative {
            get {
                return ResourceManager.GetString("PtpRelative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Pvtpt {
            get {
                return ResourceManager.GetString("Pvtpt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string PwmCommand {
            get {
                return ResourceManager.GetString("PwmCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string QuickTools {
            get {
                return ResourceManager.GetString("QuickTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string QuickTuning {
            get {
                return ResourceManager.GetString("QuickTuning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationError {
            get {
                return ResourceManager.GetString("RangeValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorDA {
            get {
                return ResourceManager.GetString("RangeValidationErrorDA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorFrom {
            get {
                return ResourceManager.GetString("RangeValidationErrorFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorFrom_DA {
            get {
                return ResourceManager.GetString("RangeValidationErrorFrom_DA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorGreaterThan {
            get {
                return ResourceManager.GetString("RangeValidationErrorGreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorNotAllowZero {
            get {
                return ResourceManager.GetString("RangeValidationErrorNotAllowZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorPositive {
            get {
                return ResourceManager.GetString("RangeValidationErrorPositive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RangeValidationErrorUpTo {
            get {
                return ResourceManager.GetString("RangeValidationErrorUpTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Recorder {
            get {
                return ResourceManager.GetString("Recorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RemoveAllDrives {
            get {
                return ResourceManager.GetString("RemoveAllDrives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RemoveAllEtherCATDrive {
            get {
                return ResourceManager.GetString("RemoveAllEtherCATDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RemoveDrive {
            get {
                return ResourceManager.GetString("RemoveDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string RemoveTarget {
            get {
                return ResourceManager.GetString("RemoveTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SaveAsEtherCATConfigFile {
            get {
                return ResourceManager.GetString("SaveAsEtherCATConfigFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SaveEtherCATConfigFile {
            get {
                return ResourceManager.GetString("SaveEtherCATConfigFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ScanAndCreateConfig {
            get {
                return ResourceManager.GetString("ScanAndCreateConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ScanBusConfig {
            get {
                return ResourceManager.GetString("ScanBusConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ScriptEditor {
            get {
                return ResourceManager.GetString("ScriptEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string ScriptManager {
            get {
                return ResourceManager.GetString("ScriptManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SelectSourceSignal {
            get {
                return ResourceManager.GetString("SelectSourceSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SelectTargetDisplay {
            get {
                return ResourceManager.GetString("SelectTargetDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SmartTerminal {
            get {
                return ResourceManager.GetString("SmartTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SplitTxt {
            get {
                return ResourceManager.GetString("SplitTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StartMasterDownLoad {
            get {
                return ResourceManager.GetString("StartMasterDownLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StartMasterScanAndDownLoad {
            get {
                return ResourceManager.GetString("StartMasterScanAndDownLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StatusMonitor {
            get {
                return ResourceManager.GetString("StatusMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StopEtherCATMaster {
            get {
                return ResourceManager.GetString("StopEtherCATMaster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StringBoxEditorErrorMsgNoVariablesfound {
            get {
                return ResourceManager.GetString("StringBoxEditorErrorMsgNoVariablesfound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string StringBoxEditorErrorMsgTitle {
            get {
                return ResourceManager.GetString("StringBoxEditorErrorMsgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConf_AddEtherCATGMAS {
            get {
                return ResourceManager.GetString("SystemConf_AddEtherCATGMAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConf_AddEtherCATPMAS {
            get {
                return ResourceManager.GetString("SystemConf_AddEtherCATPMAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_AddCANGMAS {
            get {
                return ResourceManager.GetString("SystemConfig_AddCANGMAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_AddCANPMAS {
            get {
                return ResourceManager.GetString("SystemConfig_AddCANPMAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_AddGoldDrive {
            get {
                return ResourceManager.GetString("SystemConfig_AddGoldDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_AddPlatinumDrive {
            get {
                return ResourceManager.GetString("SystemConfig_AddPlatinumDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_AddSimplIQDrive {
            get {
                return ResourceManager.GetString("SystemConfig_AddSimplIQDrive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_ChangeDriveToMultiAxis {
            get {
                return ResourceManager.GetString("SystemConfig_ChangeDriveToMultiAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_ChangeDriveToSingleAxis {
            get {
                return ResourceManager.GetString("SystemConfig_ChangeDriveToSingleAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_ClearWorkspace {
            get {
                return ResourceManager.GetString("SystemConfig_ClearWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_DontUseWorkspaceAsDefault {
            get {
                return ResourceManager.GetString("SystemConfig_DontUseWorkspaceAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_NewWorkspace {
            get {
                return ResourceManager.GetString("SystemConfig_NewWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_OpenTargetFolder {
            get {
                return ResourceManager.GetString("SystemConfig_OpenTargetFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_OpenWorkspace {
            get {
                return ResourceManager.GetString("SystemConfig_OpenWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_OpenWorkspaceFolder {
            get {
                return ResourceManager.GetString("SystemConfig_OpenWorkspaceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_ResetGmas {
            get {
                return ResourceManager.GetString("SystemConfig_ResetGmas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_ResetGmasCriticalError {
            get {
                return ResourceManager.GetString("SystemConfig_ResetGmasCriticalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_SaveAsWorkspace {
            get {
                return ResourceManager.GetString("SystemConfig_SaveAsWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_SaveWorkspace {
            get {
                return ResourceManager.GetString("SystemConfig_SaveWorkspace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfig_UseWorkspaceAsDefault {
            get {
                return ResourceManager.GetString("SystemConfig_UseWorkspaceAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_DriveGoldMASNetwork_AddDriveGatewayconnection {
            get {
                return ResourceManager.GetString("SystemConfiguration_DriveGoldMASNetwork_AddDriveGatewayconnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddGoldDriveToCANNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddGoldDriveToCANNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddGoldDriveToEtherCatNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddGoldDriveToEtherCatNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddGroup {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddIoDevice {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddIoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddIODeviceToCANNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddIODeviceToCANNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddIODeviceToEtherCATNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddIODeviceToEtherCATNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddSimpleIQDriveToCANNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddSimpleIQDriveToCANNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddSimpleIQDriveToEthercatNetwork {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddSimpleIQDriveToEthercatNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_AddVirtualDevice {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_AddVirtualDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_ConnectGateways {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_ConnectGateways", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_ConnectGmasAndGateways {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_ConnectGmasAndGateways", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_CreateNewEthercatConfiguration {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_CreateNewEthercatConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_DiagnosticEthercatConfiguration {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_DiagnosticEthercatConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_DisconnectGateways {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_DisconnectGateways", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_DisconnectGmasAndGateways {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_DisconnectGmasAndGateways", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_EditEthercatConfiguration {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_EditEthercatConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_SetOPMode {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_SetOPMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_GMAS_SetPreOPMode {
            get {
                return ResourceManager.GetString("SystemConfiguration_GMAS_SetPreOPMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_Group_AddDrives {
            get {
                return ResourceManager.GetString("SystemConfiguration_Group_AddDrives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_ResetAllAxesErrorCommand {
            get {
                return ResourceManager.GetString("SystemConfiguration_ResetAllAxesErrorCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string SystemConfiguration_ResetNetworkDeviceError {
            get {
                return ResourceManager.GetString("SystemConfiguration_ResetNetworkDeviceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string TypeValidationError {
            get {
                return ResourceManager.GetString("TypeValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Untitled {
            get {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string UploadServer {
            get {
                return ResourceManager.GetString("UploadServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string UU_TypeValidationError {
            get {
                return ResourceManager.GetString("UU_TypeValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VariableType_Boolean {
            get {
                return ResourceManager.GetString("VariableType_Boolean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VariableType_Double {
            get {
                return ResourceManager.GetString("VariableType_Double", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VariableType_Int32 {
            get {
                return ResourceManager.GetString("VariableType_Int32", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VariableType_Single {
            get {
                return ResourceManager.GetString("VariableType_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VariableTypeInDescFormat {
            get {
                return ResourceManager.GetString("VariableTypeInDescFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_Asterisk {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_Counts {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_Counts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_DegreesPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_DegreesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_InchesPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_InchesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_MicrometersPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_MicrometersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_MillimetersPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_MillimetersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_NoConversion {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_Other {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_RadiansPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_RadiansPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_RoundsPerMinute {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_RoundsPerMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityDisplayUnits_RoundsPerSec {
            get {
                return ResourceManager.GetString("VelocityDisplayUnits_RoundsPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_Asterisk {
            get {
                return ResourceManager.GetString("VelocityUnits_Asterisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_Counts {
            get {
                return ResourceManager.GetString("VelocityUnits_Counts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_DegreesPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_DegreesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_InchesPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_InchesPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_MicrometersPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_MicrometersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_MillimetersPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_MillimetersPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_MilliradiansPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_MilliradiansPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_NoConversion {
            get {
                return ResourceManager.GetString("VelocityUnits_NoConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_Other {
            get {
                return ResourceManager.GetString("VelocityUnits_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_RadiansPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_RadiansPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_RoundsPerMinute {
            get {
                return ResourceManager.GetString("VelocityUnits_RoundsPerMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VelocityUnits_RoundsPerSec {
            get {
                return ResourceManager.GetString("VelocityUnits_RoundsPerSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Verify {
            get {
                return ResourceManager.GetString("Verify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string VerticalTxt {
            get {
                return ResourceManager.GetString("VerticalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspaceTree_GatewayTarget {
            get {
                return ResourceManager.GetString("WorkspaceTree_GatewayTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspaceTree_GroupAxisTarget {
            get {
                return ResourceManager.GetString("WorkspaceTree_GroupAxisTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_CANNetwork {
            get {
                return ResourceManager.GetString("WorkspacTree_CANNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_EtherCATNetwork {
            get {
                return ResourceManager.GetString("WorkspacTree_EtherCATNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_Gateway {
            get {
                return ResourceManager.GetString("WorkspacTree_Gateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_Groups {
            get {
                return ResourceManager.GetString("WorkspacTree_Groups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_RootName {
            get {
                return ResourceManager.GetString("WorkspacTree_RootName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string WorkspacTree_RootNoName {
            get {
                return ResourceManager.GetString("WorkspacTree_RootNoName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   looks up a localized string .
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
