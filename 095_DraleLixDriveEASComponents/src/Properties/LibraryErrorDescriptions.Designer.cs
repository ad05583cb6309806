namespace DraleLix.Drive.EASComponents.Properties {
    using System.Reflection;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LibraryErrorDescriptions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LibraryErrorDescriptions() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DraleLix.Drive.EASComponents.Properties.LibraryErrorDescriptions", typeof(LibraryErrorDescriptions).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ApplyPersonalityCompilerFiles {
            get {
                return ResourceManager.GetString("ApplyPersonalityCompilerFiles", resourceCulture);
            }
        }
        
        internal static string BootModeDeviceStatusDetected {
            get {
                return ResourceManager.GetString("BootModeDeviceStatusDetected", resourceCulture);
            }
        }
        
        internal static string Burning {
            get {
                return ResourceManager.GetString("Burning", resourceCulture);
            }
        }
        
        internal static string BurningFailure {
            get {
                return ResourceManager.GetString("BurningFailure", resourceCulture);
            }
        }
        
        internal static string BurningStepTwoOfThree {
            get {
                return ResourceManager.GetString("BurningStepTwoOfThree", resourceCulture);
            }
        }
        
        internal static string Cancelling {
            get {
                return ResourceManager.GetString("Cancelling", resourceCulture);
            }
        }
        
        internal static string CannotAnalyzedSR {
            get {
                return ResourceManager.GetString("CannotAnalyzedSR", resourceCulture);
            }
        }
        
        internal static string CannotGetTheAddressForDownload {
            get {
                return ResourceManager.GetString("CannotGetTheAddressForDownload", resourceCulture);
            }
        }
        
        internal static string CanNotReleaseLock {
            get {
                return ResourceManager.GetString("CanNotReleaseLock", resourceCulture);
            }
        }
        
        internal static string CannotStartMotorIsEnabled {
            get {
                return ResourceManager.GetString("CannotStartMotorIsEnabled", resourceCulture);
            }
        }
        
        internal static string CannotStartProgramIsRunning {
            get {
                return ResourceManager.GetString("CannotStartProgramIsRunning", resourceCulture);
            }
        }
        
        internal static string CannotStartRecorderIsActive {
            get {
                return ResourceManager.GetString("CannotStartRecorderIsActive", resourceCulture);
            }
        }
        
        internal static string CommandParsingError {
            get {
                return ResourceManager.GetString("CommandParsingError", resourceCulture);
            }
        }
        
        internal static string CommunicationFailure {
            get {
                return ResourceManager.GetString("CommunicationFailure", resourceCulture);
            }
        }
        
        internal static string CommunicationFailureInvalidChecksum {
            get {
                return ResourceManager.GetString("CommunicationFailureInvalidChecksum", resourceCulture);
            }
        }

        internal static string Compilation {
            get {
                return ResourceManager.GetString("Compilation", resourceCulture);
            }
        }
        
        internal static string CompilationStarted {
            get {
                return ResourceManager.GetString("CompilationStarted", resourceCulture);
            }
        }
        
        internal static string CompilerFolderNotFound {
            get {
                return ResourceManager.GetString("CompilerFolderNotFound", resourceCulture);
            }
        }
        
        internal static string CompilerInUse {
            get {
                return ResourceManager.GetString("CompilerInUse", resourceCulture);
            }
        }
        
        internal static string CompilerPath {
            get {
                return ResourceManager.GetString("CompilerPath", resourceCulture);
            }
        }
        
        internal static string CompletedSuccessfullyPleaseRebootDrive {
            get {
                return ResourceManager.GetString("CompletedSuccessfullyPleaseRebootDrive", resourceCulture);
            }
        }
        
        internal static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }
        
        internal static string ConnectionErrors {
            get {
                return ResourceManager.GetString("ConnectionErrors", resourceCulture);
            }
        }
        
        internal static string CouldntBindSocketMaestro {
            get {
                return ResourceManager.GetString("CouldntBindSocketMaestro", resourceCulture);
            }
        }
        
        internal static string CouldntConnectMaestro {
            get {
                return ResourceManager.GetString("CouldntConnectMaestro", resourceCulture);
            }
        }
        
        internal static string CouldntFreePortMaestro {
            get {
                return ResourceManager.GetString("CouldntFreePortMaestro", resourceCulture);
            }
        }
        
        internal static string CreatingFolder {
            get {
                return ResourceManager.GetString("CreatingFolder", resourceCulture);
            }
        }
        
        internal static string DammaComplilerCommandline {
            get {
                return ResourceManager.GetString("DammaComplilerCommandline", resourceCulture);
            }
        }
        
        internal static string Debug {
            get {
                return ResourceManager.GetString("Debug", resourceCulture);
            }
        }
        
        internal static string DeletingFolder {
            get {
                return ResourceManager.GetString("DeletingFolder", resourceCulture);
            }
        }
        
        internal static string DeltaPassed {
            get {
                return ResourceManager.GetString("DeltaPassed", resourceCulture);
            }
        }
        
        internal static string Disconnecting {
            get {
                return ResourceManager.GetString("Disconnecting", resourceCulture);
            }
        }
        
        internal static string DownloadFactoryPart {
            get {
                return ResourceManager.GetString("DownloadFactoryPart", resourceCulture);
            }
        }
        
        internal static string DownloadFailed {
            get {
                return ResourceManager.GetString("DownloadFailed", resourceCulture);
            }
        }
        
        internal static string DownloadFirmwareOneOfThree {
            get {
                return ResourceManager.GetString("DownloadFirmwareOneOfThree", resourceCulture);
            }
        }
        
        internal static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        internal static string DownloadingFirmwareStep1 {
            get {
                return ResourceManager.GetString("DownloadingFirmwareStep1", resourceCulture);
            }
        }
        
        internal static string DownloadingFirmwareStep2 {
            get {
                return ResourceManager.GetString("DownloadingFirmwareStep2", resourceCulture);
            }
        }
        
        internal static string DownloadingPalViaRs232 {
            get {
                return ResourceManager.GetString("DownloadingPalViaRs232", resourceCulture);
            }
        }
        
        internal static string DownloadPal {
            get {
                return ResourceManager.GetString("DownloadPal", resourceCulture);
            }
        }
        
        internal static string DownloadParameters {
            get {
                return ResourceManager.GetString("DownloadParameters", resourceCulture);
            }
        }
        
        internal static string DownloadPasswordPart {
            get {
                return ResourceManager.GetString("DownloadPasswordPart", resourceCulture);
            }
        }
        
        internal static string DownloadPersonality {
            get {
                return ResourceManager.GetString("DownloadPersonality", resourceCulture);
            }
        }
        
        internal static string DownloadPortionFailed {
            get {
                return ResourceManager.GetString("DownloadPortionFailed", resourceCulture);
            }
        }
        
        internal static string DownloadProgram {
            get {
                return ResourceManager.GetString("DownloadProgram", resourceCulture);
            }
        }
        
        internal static string DownloadSRecordsCompleted {
            get {
                return ResourceManager.GetString("DownloadSRecordsCompleted", resourceCulture);
            }
        }
        
        internal static string DriveError {
            get {
                return ResourceManager.GetString("DriveError", resourceCulture);
            }
        }
        
        internal static string EmptyFileName {
            get {
                return ResourceManager.GetString("EmptyFileName", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string ErrorCode {
            get {
                return ResourceManager.GetString("ErrorCode", resourceCulture);
            }
        }
        
        internal static string ErrorCreatingCompilerCommonFiles {
            get {
                return ResourceManager.GetString("ErrorCreatingCompilerCommonFiles", resourceCulture);
            }
        }
        
        internal static string ErrorCreatingXml {
            get {
                return ResourceManager.GetString("ErrorCreatingXml", resourceCulture);
            }
        }
        
        internal static string ErrorExecutingBH {
            get {
                return ResourceManager.GetString("ErrorExecutingBH", resourceCulture);
            }
        }
        
        internal static string ErrorReadingPersonalityFile {
            get {
                return ResourceManager.GetString("ErrorReadingPersonalityFile", resourceCulture);
            }
        }
        
        internal static string Fail {
            get {
                return ResourceManager.GetString("Fail", resourceCulture);
            }
        }
        
        internal static string FailCompilationStatus {
            get {
                return ResourceManager.GetString("FailCompilationStatus", resourceCulture);
            }
        }
        
        internal static string FailCreateCompilerCommandLine {
            get {
                return ResourceManager.GetString("FailCreateCompilerCommandLine", resourceCulture);
            }
        }
        
        internal static string FailCreatePdb {
            get {
                return ResourceManager.GetString("FailCreatePdb", resourceCulture);
            }
        }
        
        internal static string FailDeleteFolder {
            get {
                return ResourceManager.GetString("FailDeleteFolder", resourceCulture);
            }
        }
        
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        internal static string FailedFileIsCorrupted {
            get {
                return ResourceManager.GetString("FailedFileIsCorrupted", resourceCulture);
            }
        }
        
        internal static string FailedInitiateConnectionDrive {
            get {
                return ResourceManager.GetString("FailedInitiateConnectionDrive", resourceCulture);
            }
        }
        
        internal static string FailedLoadingParametersAfterSaveError {
            get {
                return ResourceManager.GetString("FailedLoadingParametersAfterSaveError", resourceCulture);
            }
        }
        
        internal static string FailedLoadingParametersToRamError {
            get {
                return ResourceManager.GetString("FailedLoadingParametersToRamError", resourceCulture);
            }
        }
        
        internal static string FailedSavingParametersToFlashError {
            get {
                return ResourceManager.GetString("FailedSavingParametersToFlashError", resourceCulture);
            }
        }
        
        internal static string FailedSendingResetDrive {
            get {
                return ResourceManager.GetString("FailedSendingResetDrive", resourceCulture);
            }
        }
        
        internal static string FailedSendingStartDrive {
            get {
                return ResourceManager.GetString("FailedSendingStartDrive", resourceCulture);
            }
        }
        
        internal static string FailedToBurnImage {
            get {
                return ResourceManager.GetString("FailedToBurnImage", resourceCulture);
            }
        }
        
        internal static string FailedToDownloadFirmware {
            get {
                return ResourceManager.GetString("FailedToDownloadFirmware", resourceCulture);
            }
        }
        
        internal static string FailedToUploadDataFromTheDrive {
            get {
                return ResourceManager.GetString("FailedToUploadDataFromTheDrive", resourceCulture);
            }
        }
        
        internal static string FailGenerateCompilerCommandLine {
            get {
                return ResourceManager.GetString("FailGenerateCompilerCommandLine", resourceCulture);
            }
        }
        
        internal static string FailToStartCompiler {
            get {
                return ResourceManager.GetString("FailToStartCompiler", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string FinalStep {
            get {
                return ResourceManager.GetString("FinalStep", resourceCulture);
            }
        }
        
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        internal static string FinishCompiling {
            get {
                return ResourceManager.GetString("FinishCompiling", resourceCulture);
            }
        }
        
        internal static string FinishedWithErrors {
            get {
                return ResourceManager.GetString("FinishedWithErrors", resourceCulture);
            }
        }
        
        internal static string FirmwareDistributionFailed {
            get {
                return ResourceManager.GetString("FirmwareDistributionFailed", resourceCulture);
            }
        }
        
        internal static string FolderExists {
            get {
                return ResourceManager.GetString("FolderExists", resourceCulture);
            }
        }
        
        internal static string FolderNotExist {
            get {
                return ResourceManager.GetString("FolderNotExist", resourceCulture);
            }
        }
        
        internal static string FolderWasDeleted {
            get {
                return ResourceManager.GetString("FolderWasDeleted", resourceCulture);
            }
        }
        
        internal static string IllegalFileName {
            get {
                return ResourceManager.GetString("IllegalFileName", resourceCulture);
            }
        }
        
        internal static string IllegalObject {
            get {
                return ResourceManager.GetString("IllegalObject", resourceCulture);
            }
        }
        
        internal static string ImageValidation {
            get {
                return ResourceManager.GetString("ImageValidation", resourceCulture);
            }
        }
        
        internal static string IntDownloadFailed {
            get {
                return ResourceManager.GetString("IntDownloadFailed", resourceCulture);
            }
        }
        
        internal static string InternalDownloadFirmwareError {
            get {
                return ResourceManager.GetString("InternalDownloadFirmwareError", resourceCulture);
            }
        }
        
        internal static string InternalError {
            get {
                return ResourceManager.GetString("InternalError", resourceCulture);
            }
        }
        
        internal static string InvalidSettings {
            get {
                return ResourceManager.GetString("InvalidSettings", resourceCulture);
            }
        }
        
        internal static string LibraryError {
            get {
                return ResourceManager.GetString("LibraryError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_BadCommand {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_BadCommand", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_BulkReadCouldntFindEmptySlot {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_BulkReadCouldntFindEmptySlot", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_CompileImagePathNotValid {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_CompileImagePathNotValid", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_CompilePersonalityFileNotFound {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_CompilePersonalityFileNotFound", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_CompileProgramNotValid {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_CompileProgramNotValid", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_CompilerFolderNotValid {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_CompilerFolderNotValid", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_ConnectionError {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_ConnectionError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_DriveInBootMode {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_DriveInBootMode", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_EmptyCommand {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_EmptyCommand", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_GeneralError {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_GeneralError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_NoCallbacks {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_NoCallbacks", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_NoConnection {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_NoConnection", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_NoLibError {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_NoLibError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_ObjectDisposedException {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_ObjectDisposedException", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_ResponseFormatException {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_ResponseFormatException", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_SocketException {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_SocketException", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_TimeoutError {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_TimeoutError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_UnknownDriveError {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_UnknownDriveError", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_WrongDriveState {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_WrongDriveState", resourceCulture);
            }
        }
        
        internal static string LibraryErrorCodes_WrongInput {
            get {
                return ResourceManager.GetString("LibraryErrorCodes_WrongInput", resourceCulture);
            }
        }
        
        internal static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }
        
        internal static string LineErrorCode {
            get {
                return ResourceManager.GetString("LineErrorCode", resourceCulture);
            }
        }
        
        internal static string LoadingParametersFromFlashToRam {
            get {
                return ResourceManager.GetString("LoadingParametersFromFlashToRam", resourceCulture);
            }
        }
        
        internal static string LoadParametersFromFlashToRam {
            get {
                return ResourceManager.GetString("LoadParametersFromFlashToRam", resourceCulture);
            }
        }
        
        internal static string LoadParametersFromFlashToRamError {
            get {
                return ResourceManager.GetString("LoadParametersFromFlashToRamError", resourceCulture);
            }
        }
        
        internal static string LoadParametersToRamBeforeStarting {
            get {
                return ResourceManager.GetString("LoadParametersToRamBeforeStarting", resourceCulture);
            }
        }
        
        internal static string Locking {
            get {
                return ResourceManager.GetString("Locking", resourceCulture);
            }
        }
        
        internal static string MaestroSocketConnectionError {
            get {
                return ResourceManager.GetString("MaestroSocketConnectionError", resourceCulture);
            }
        }
        
        internal static string NoDataDetected {
            get {
                return ResourceManager.GetString("NoDataDetected", resourceCulture);
            }
        }
        
        internal static string NoPermissions {
            get {
                return ResourceManager.GetString("NoPermissions", resourceCulture);
            }
        }
        
        internal static string NoProgramExist {
            get {
                return ResourceManager.GetString("NoProgramExist", resourceCulture);
            }
        }
        
        internal static string NoWorkerAttached {
            get {
                return ResourceManager.GetString("NoWorkerAttached", resourceCulture);
            }
        }
        
        internal static string OpCancelled {
            get {
                return ResourceManager.GetString("OpCancelled", resourceCulture);
            }
        }
        
        internal static string OpProgressing {
            get {
                return ResourceManager.GetString("OpProgressing", resourceCulture);
            }
        }
        
        internal static string OpStarting {
            get {
                return ResourceManager.GetString("OpStarting", resourceCulture);
            }
        }
        
        internal static string PalUndefined {
            get {
                return ResourceManager.GetString("PalUndefined", resourceCulture);
            }
        }
        
        internal static string ParameterFailedWithError {
            get {
                return ResourceManager.GetString("ParameterFailedWithError", resourceCulture);
            }
        }
        
        internal static string PersonalityIsNull {
            get {
                return ResourceManager.GetString("PersonalityIsNull", resourceCulture);
            }
        }
        
        internal static string PreparingStep1 {
            get {
                return ResourceManager.GetString("PreparingStep1", resourceCulture);
            }
        }
        
        internal static string PreparingStep2 {
            get {
                return ResourceManager.GetString("PreparingStep2", resourceCulture);
            }
        }
        
        internal static string ProgramFileNotFound {
            get {
                return ResourceManager.GetString("ProgramFileNotFound", resourceCulture);
            }
        }
        
        internal static string ProgramIsInReleaseModeOrNotExist {
            get {
                return ResourceManager.GetString("ProgramIsInReleaseModeOrNotExist", resourceCulture);
            }
        }
        
        internal static string Reconnecting {
            get {
                return ResourceManager.GetString("Reconnecting", resourceCulture);
            }
        }
        
        internal static string Release {
            get {
                return ResourceManager.GetString("Release", resourceCulture);
            }
        }
        
        internal static string ReleaseLock {
            get {
                return ResourceManager.GetString("ReleaseLock", resourceCulture);
            }
        }
        
        internal static string Resetting {
            get {
                return ResourceManager.GetString("Resetting", resourceCulture);
            }
        }
        
        internal static string SaveParametersFromRamToFlashError {
            get {
                return ResourceManager.GetString("SaveParametersFromRamToFlashError", resourceCulture);
            }
        }
        
        internal static string SaveParametersRamToFlashBeforeUploading {
            get {
                return ResourceManager.GetString("SaveParametersRamToFlashBeforeUploading", resourceCulture);
            }
        }
        
        internal static string SavingFile {
            get {
                return ResourceManager.GetString("SavingFile", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlash {
            get {
                return ResourceManager.GetString("SavingParametersToFlash", resourceCulture);
            }
        }
        
        internal static string SendDataAbort {
            get {
                return ResourceManager.GetString("SendDataAbort", resourceCulture);
            }
        }
        
        internal static string SendDataError {
            get {
                return ResourceManager.GetString("SendDataError", resourceCulture);
            }
        }
        
        internal static string SigningFirmwareStepThreeOfThree {
            get {
                return ResourceManager.GetString("SigningFirmwareStepThreeOfThree", resourceCulture);
            }
        }
        
        internal static string StartCompiling {
            get {
                return ResourceManager.GetString("StartCompiling", resourceCulture);
            }
        }
        
        internal static string Starting {
            get {
                return ResourceManager.GetString("Starting", resourceCulture);
            }
        }
        
        internal static string StartingDownloadSRecords {
            get {
                return ResourceManager.GetString("StartingDownloadSRecords", resourceCulture);
            }
        }
        
        internal static string Step1CompletedSuccessfully {
            get {
                return ResourceManager.GetString("Step1CompletedSuccessfully", resourceCulture);
            }
        }
        
        internal static string Step2 {
            get {
                return ResourceManager.GetString("Step2", resourceCulture);
            }
        }
        
        internal static string Succeed {
            get {
                return ResourceManager.GetString("Succeed", resourceCulture);
            }
        }
        
        internal static string SucceedPleaseReboot {
            get {
                return ResourceManager.GetString("SucceedPleaseReboot", resourceCulture);
            }
        }
        
        internal static string TheDownloadForDsp1Failed {
            get {
                return ResourceManager.GetString("TheDownloadForDsp1Failed", resourceCulture);
            }
        }
        
        internal static string TheFileIsCorrupted {
            get {
                return ResourceManager.GetString("TheFileIsCorrupted", resourceCulture);
            }
        }
        
        internal static string UnableToStartCompilationProcess {
            get {
                return ResourceManager.GetString("UnableToStartCompilationProcess", resourceCulture);
            }
        }
        
        internal static string UnappropriatedDeviceStatus {
            get {
                return ResourceManager.GetString("UnappropriatedDeviceStatus", resourceCulture);
            }
        }
        
        internal static string UnexpectedReplyFromTheDrive {
            get {
                return ResourceManager.GetString("UnexpectedReplyFromTheDrive", resourceCulture);
            }
        }
        
        internal static string UploadCrcIsInvalid {
            get {
                return ResourceManager.GetString("UploadCrcIsInvalid", resourceCulture);
            }
        }
        
        internal static string UploadEmptyData {
            get {
                return ResourceManager.GetString("UploadEmptyData", resourceCulture);
            }
        }
        
        internal static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        internal static string UploadingParameters {
            get {
                return ResourceManager.GetString("UploadingParameters", resourceCulture);
            }
        }
        
        internal static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }
        
        internal static string Working {
            get {
                return ResourceManager.GetString("Working", resourceCulture);
            }
        }
        
        internal static string WritingCommonCompiler {
            get {
                return ResourceManager.GetString("WritingCommonCompiler", resourceCulture);
            }
        }
        
        internal static string WrongChecksum {
            get {
                return ResourceManager.GetString("WrongChecksum", resourceCulture);
            }
        }
        
        internal static string WrongCommunication {
            get {
                return ResourceManager.GetString("WrongCommunication", resourceCulture);
            }
        }
        
        internal static string WrongCommunicationType {
            get {
                return ResourceManager.GetString("WrongCommunicationType", resourceCulture);
            }
        }
        
        internal static string WrongImageType {
            get {
                return ResourceManager.GetString("WrongImageType", resourceCulture);
            }
        }
        
        internal static string WrongPalSection {
            get {
                return ResourceManager.GetString("WrongPalSection", resourceCulture);
            }
        }
    }
}
