/*
 * Lists every upload and download mode: downloads of GMAS, FoE and drive files, uploads of GMAS
 * and drive files, and four workspace files download steps. Drive entries come in Gold and Simpliq
 * variants, and parameter entries come in textual and binary forms.
 */
namespace SyreLio.UploadsAndDownloads.Model
{
	/// <summary>
	/// This enum includes the 3 screens of Upload & Download and the settings and environment screens
	/// </summary>
	public enum UploadDownloadWorkingMode
	{
        DownloadGmasUserFile,
        DownloadGmasFirmware,
        DownloadGmasParameters,
        DownloadFoeFirmware,
        DownloadFoePal,
        DownloadDriveFirmwareGold,
        DownloadDriveFirmwareSimpliq,
        DownloadDrivePal,
        DowloadDriveParametersTextualGold,
        DowloadDriveParametersTextualSimpliq,
        DowloadDriveParametersBinaryGold,
        DowloadDriveParametersBinarySmpliq,
        UploadGmasUserFile,
        UploadGmasParameters,
        UploadDriveParametersTextualGold,
        UploadDriveParametersTextualSimpliq,
        UploadDriveParametersBinaryGold,
        UploadDriveParametersBinarySimpliq,
        UploadDrivePersonalityGold,
        UploadDrivePersonalitySimpliq,
        WorkspaceFilesDownloadConfigure,
        WorkspaceFilesDownloadExport,
        WorkspaceFilesDownloadImport,
        WorkspaceFilesDownloadDownload
	}
}
