using System;
using System.Collections.Generic;
using System.Timers;

using CommonLogger = SyreLio.Core.Base.CommonLogger; 
using SyreLio.Core.Base;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;

using EasCompDV = DraleLix.Drive.EASComponents;
using EasCompCV = DraleLix.Common.EASComponents;
using EasCompCN = DraleLix.Common.EASComponents.CommonDrive;
using EasCompDN = DraleLix.Drive.EASComponents.CommonDrive;
using EasCompDPIV = DraleLix.Drive.EASComponents.ProductInfo;


namespace SyreLio.Communication.Drive
{
    /// <summary>
    /// Callback that receives the parameter names while a text parameter upload or download is
    /// running.
    /// </summary>
    public delegate void ParametersContainerUpdateDelegate(List<string> parameters);
    public interface ISingleAxisCommunication : ICommunication, IDisposable
    {
        DraleLix.Drive.EASComponents.ProductInfo.IDriveProductInfo ProductInfo { get; set; }

        /// <summary>
        /// Each upload and download returns a model and reports its failure through errorObject.
        /// </summary>
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadPersonality(string StorePath, out EasCompDV.IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadTxtParameters(string StorePath, EasCompDV::UploadsAndDownloads.UploadTxtSettings settings, ParametersContainerUpdateDelegate UpadateParametersContainer, out EasCompDV::IDriveErrorObject errorObject);
        /// <summary>
        /// This overload takes no store path, unlike the one above.
        /// </summary>
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadTxtParameters(EasCompDV::UploadsAndDownloads.UploadTxtSettings settings, ParametersContainerUpdateDelegate updater, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadBinParameters(string StorePath, EasCompDV::UploadsAndDownloads.UploadBinSettings settings, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadProgram(string StorePath, out EasCompDV::IDriveErrorObject errorObject);                      

        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadFirmware(string absPath, out EasCompDV::IDriveErrorObject errorObject);       
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadBinParameters(string absPath, EasCompDV::UploadsAndDownloads.DownloadBinSettings settings, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadTxtParameters(string absPath, EasCompDV::UploadsAndDownloads.DownloadTxtSettings settings, ParametersContainerUpdateDelegate updater, out EasCompDV::IDriveErrorObject errorObject);                     
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadProgram(string absPath, out EasCompDV::IDriveErrorObject errorObject);                               
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadPAL(string absPath, EasCompDV::UploadsAndDownloads.PalSettings settings, out EasCompDV::IDriveErrorObject errorObject);                                
                   
        /// <summary>
        /// Setters and getters for the NG and SIQ tables of contents; each getter fills the
        /// referenced table and returns a bool.
        /// </summary>
        void SetNGTOC(EasCompDV::NG_TOC toc);
        bool GetNGTOC(ref EasCompDV::NG_TOC toc);
        void SetSIQTOC(EasCompDV::SIQ_TOC toc);
        bool GetSIQTOC(ref EasCompDV::SIQ_TOC toc);
                      
        void AllowRestoreCommunicationProc(bool allow);
        DraleLix.Drive.EASComponents.ProductInfo.GallerexProductInfo GetProductInfo(out DraleLix.Drive.EASComponents.ProductInfo.ProductInfoLoadErrors error);
                     
        /// <summary>
        /// Recording runs in order: configure, start, poll the status, then upload the data.
        /// </summary>
        bool ConfigureRecording(EasCompDV::Recording.RecordingSetup setup);
        bool StartRecording();
        EasCompDV::Recording.RecordingStatus GetRecordingStatus();
        EasCompCV::Recording.RecordingData UploadRecordingData();
        event EventHandler AcceptResultEvent;
        void StopRecorder(); // To interrupt any recording actions.
                      
        /// <summary>
        /// Registering the commands returns a token; later reads and removal use that token, and
        /// RevokeAllBulkReadTokens drops every registered set.
        /// </summary>
        bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out EasCompDV::DriveBulkReadErrorObject error);
        void UnsetBulkReadCommandsByToken(int tokenId);
        bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out EasCompDV::DriveBulkReadErrorObject error);
        void RevokeAllBulkReadTokens();
    }
}
