/*
 * Wraps one drive connection behind ICommunication: each call first checks the connection, then
 * hands the work to IDriveCommunication and turns the outcome into log entries, error strings or
 * events. Upload and download methods start a transfer, return its IUploadDownloadModel and
 * subscribe to that model's events. Later status changes on the model become CommunicationEvent
 * notifications, and for text parameter transfers the progress events pass newly arrived lines to
 * the caller's updater delegate. Command methods convert "0x"-prefixed replies to decimal and
 * raise CommunicationFailEvent on socket or not-open errors. Recording calls depend on
 * ConfigureRecording, which creates the recording object the other recording methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using Common.Logging;
using DraleLix.Drive.EASComponents.ProductInfo;
using System.Globalization;
using SyreLio.Communication.Base;
using DraleLix.Drive.EASComponents.Recording;
using DraleLix.Common.EASComponents.Recording;

using EasCompDV = DraleLix.Drive.EASComponents;
using EasCompCV = DraleLix.Common.EASComponents;

namespace SyreLio.Communication.Drive
{
    /// <summary>
    /// During a text parameter transfer this is called with only the lines added to the model's
    /// Parameters list since its previous call.
    /// </summary>
    public delegate void ParametersContainerUpdateDelegate(List<string> parameters);
    /// <summary>
    /// Contract for one drive axis: file transfers that return a model tracking the operation,
    /// table-of-contents access, product info, recording, and bulk reads addressed by a token.
    /// </summary>
    public interface ISingleAxisCommunication : ICommunication, IDisposable
    {
        DraleLix.Drive.EASComponents.ProductInfo.IDriveProductInfo ProductInfo { get; set; }

        /// <summary>
        /// In the implementation below, a transfer method returns a null model with a NotOpen error
        /// when there is no open connection; otherwise errorObject comes from the drive layer.
        /// </summary>
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadPersonality(string StorePath, out EasCompDV.IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadTxtParameters(string StorePath, EasCompDV::UploadsAndDownloads.UploadTxtSettings settings, ParametersContainerUpdateDelegate UpadateParametersContainer, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadTxtParameters(EasCompDV::UploadsAndDownloads.UploadTxtSettings settings, ParametersContainerUpdateDelegate updater, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadBinParameters(string StorePath, EasCompDV::UploadsAndDownloads.UploadBinSettings settings, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel UploadProgram(string StorePath, out EasCompDV::IDriveErrorObject errorObject);                      

        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadFirmware(string absPath, out EasCompDV::IDriveErrorObject errorObject);       
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadBinParameters(string absPath, EasCompDV::UploadsAndDownloads.DownloadBinSettings settings, out EasCompDV::IDriveErrorObject errorObject);
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadTxtParameters(string absPath, EasCompDV::UploadsAndDownloads.DownloadTxtSettings settings, ParametersContainerUpdateDelegate updater, out EasCompDV::IDriveErrorObject errorObject);                     
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadProgram(string absPath, out EasCompDV::IDriveErrorObject errorObject);                               
        EasCompDV::UploadsAndDownloads.IUploadDownloadModel DownloadPAL(string absPath, EasCompDV::UploadsAndDownloads.PalSettings settings, out EasCompDV::IDriveErrorObject errorObject);                                
                   
        void SetNGTOC(EasCompDV::NG_TOC toc);
        bool GetNGTOC(ref EasCompDV::NG_TOC toc);
        void SetSIQTOC(EasCompDV::SIQ_TOC toc);
        bool GetSIQTOC(ref EasCompDV::SIQ_TOC toc);
                      
        void AllowRestoreCommunicationProc(bool allow);
        DraleLix.Drive.EASComponents.ProductInfo.GallerexProductInfo GetProductInfo(out DraleLix.Drive.EASComponents.ProductInfo.ProductInfoLoadErrors error);
                     
        bool ConfigureRecording(EasCompDV::Recording.RecordingSetup setup);
        bool StartRecording();
        EasCompDV::Recording.RecordingStatus GetRecordingStatus();
        EasCompCV::Recording.RecordingData UploadRecordingData();
        event EventHandler AcceptResultEvent;
        void StopRecorder(); // To interrupt any recording actions.
                      
        /// <summary>
        /// The tokenId returned here is what TryReadBulkCommands takes to read results, keyed by
        /// string, and what UnsetBulkReadCommandsByToken releases.
        /// </summary>
        bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out EasCompDV::DriveBulkReadErrorObject error);
        void UnsetBulkReadCommandsByToken(int tokenId);
        bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out EasCompDV::DriveBulkReadErrorObject error);
        void RevokeAllBulkReadTokens();
    }

	public class SingleAxisCommunication : ISingleAxisCommunication, ICommunication, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(SingleAxisCommunication));

		/// <summary>
		/// Index into the model's Parameters list of the first line not yet passed to updater. One
		/// field serves every model, so registering a new text transfer resets the position for any
		/// earlier one.
		/// </summary>
		private int parametersUpdatederLineIterator;
		/// <summary>
		/// Set by the text parameter transfer methods, and the last call wins.
		/// ParametersContainerUpdater does nothing while it is null.
		/// </summary>
		private ParametersContainerUpdateDelegate updater;

		private ICommunicationInfo _commInfo;
		private IDriveCommunication _driveConnection;
		private IDriveProductInfo _productInfo;
		/// <summary>
		/// Created by ConfigureRecording and cleared by StopRecorder. While it is null, the
		/// recording calls return false, None or null.
		/// </summary>
		private IDriveRecording _driveRecording;

		/// <summary>
		/// Connects at once when given a connection. A failed connect is only logged, so the
		/// instance still exists and IsConnected reports false. A null connection skips connecting,
		/// and every guarded call then reports NotOpen.
		/// </summary>
		public SingleAxisCommunication(IDriveCommunication driveConnection, ICommunicationInfo commInfo)
		{
			_driveConnection = driveConnection;
			_commInfo = commInfo;

			if (driveConnection != null)
			{
				IDriveErrorObject errorObject;
				if (driveConnection.Connect(out errorObject))
					log.Info(string.Format("Drive connection success for communication {0}", driveConnection.CommunicationInfo));
				else
					log.Warn(string.Format("Drive connection failure for communication {0}. Error object: {1}", driveConnection.CommunicationInfo, errorObject));
			}
		}

		public ICommunicationInfo CommInfo
		{
			get
			{
				return _commInfo;
			}
		}

		/// <summary>
		/// The setter swaps the connection without connecting or disconnecting either the old one
		/// or the new one.
		/// </summary>
		public IDriveCommunication DriveConnection
		{
			get
			{
				return _driveConnection;
			}

			set
			{
				_driveConnection = value;
			}
		}

		/// <summary>
		/// Only stored here. GetProductInfo writes its result to the connection's ProductInfo, not
		/// to this property.
		/// </summary>
		public IDriveProductInfo ProductInfo
		{
			get
			{
				return _productInfo;
			}

			set
			{
				_productInfo = value;
			}
		}

		//upload
		public IUploadDownloadModel UploadPersonality(string StorePath, out IDriveErrorObject errorObject)
		{
			{
				// Guard shared by every transfer method: a missing or closed connection gives a
				// NotOpen library error and a null model, and the drive is not called.
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot upload Personality, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				// The errorObject from the drive decides success. Events are attached only on
				// success, so a start that fails produces no CommunicationEvent.
				var currModel = _driveConnection.UploadPersonality(StorePath, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Upload Personality initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel UploadTxtParameters(string StorePath, UploadTxtSettings settings, ParametersContainerUpdateDelegate UpadateParametersContainer, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot upload txt Parameters, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				// Stored before the transfer starts so it is in place when the first progress
				// event arrives. It stays set after the transfer ends.
				updater = UpadateParametersContainer; 
				var currModel = _driveConnection.UploadTxtParameters(StorePath, settings, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Upload txt Parameters initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		/// <summary>
		/// Same flow as the overload above, but it calls the connection's UploadTxtParameters
		/// overload that takes no store path.
		/// </summary>
		public IUploadDownloadModel UploadTxtParameters(UploadTxtSettings settings, ParametersContainerUpdateDelegate UpadateParametersContainer, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot upload txt Parameters, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				updater = UpadateParametersContainer;
				var currModel = _driveConnection.UploadTxtParameters(settings, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Upload txt Parameters initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel UploadBinParameters(string StorePath, UploadBinSettings settings, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot upload bin Parameters, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				var currModel = _driveConnection.UploadBinParameters(StorePath, settings, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Upload bin Parameters initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel UploadProgram(string StorePath, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot upload program, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				var currModel = _driveConnection.UploadProgram(StorePath, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Upload program initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		//Download
		public IUploadDownloadModel DownloadFirmware(string absPath, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot Download Firmware , no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}
				// Downloads follow the upload pattern: guard, start the operation on the
				// connection, then attach events only if the start succeeded.
				var currModel = _driveConnection.DownloadFirmware(absPath, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Download Firmware initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel DownloadBinParameters(string absPath, DownloadBinSettings settings, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot Download bin parameters , no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}
				var currModel = _driveConnection.DownloadBinParameters(absPath, settings, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Download bin parameters initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel DownloadTxtParameters(string absPath, DownloadTxtSettings settings, ParametersContainerUpdateDelegate UpadateParametersContainer, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot Download txt parameters , no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				updater = UpadateParametersContainer;
				var currModel = _driveConnection.DownloadTxtParameters(absPath, settings, out errorObject);
				if (errorObject != null)
				{
					log.Error(string.Format("Download txt parameters initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel DownloadProgram(string absPath, out IDriveErrorObject errorObject)
		{
			{
				if (_driveConnection == null || !(_driveConnection.IsConnected))
				{
					log.Error("Cannot download program, no connection");
					errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
					return null;
				}

				var currModel = _driveConnection.DownloadProgram(absPath, out errorObject);
				// Success here is judged by whether a model came back, not by errorObject. A
				// non-null model is registered even if errorObject was also set.
				if (currModel == null)
				{
					log.Error(string.Format("Download program initialization failed: {0}", errorObject));
				}
				else
				{
					RegisterModelEvents(currModel);
				}

				return currModel;
			}
		}

		public IUploadDownloadModel DownloadPAL(string absPath, PalSettings settings, out IDriveErrorObject errorObject)
		{
            {
                if (_driveConnection == null || !(_driveConnection.IsConnected))
                {
                    log.Error("Cannot download pal, no connection");
                    errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
                    return null;
                }

                // Calls DownloadPal on the connection. As in DownloadProgram, the null-model test
                // decides whether events are attached.
                var currModel = _driveConnection.DownloadPal(absPath, settings, out errorObject);
                if (currModel == null)
                {
                    log.Error(string.Format("Download pal initialization failed: {0}", errorObject));
                }
                else
                {
                    RegisterModelEvents(currModel);
                }

                return currModel;
            }
		}

		public void SetNGTOC(NG_TOC toc)
		{
			
		}

		public bool GetNGTOC(ref NG_TOC toc)
		{
			return false;
		}

		public void SetSIQTOC(SIQ_TOC toc)
		{
			
		}

		public bool GetSIQTOC(ref SIQ_TOC toc)
		{
			return false;
		}

		/// <summary>
		/// All four status events go to one handler, which reads OperationStatus to tell them
		/// apart. Only text parameter transfers also get progress handling, and registering one
		/// resets the shared line position to 0.
		/// </summary>
		private void RegisterModelEvents(IUploadDownloadModel model)
		{
			model.OnStart += new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnFinish += new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnFailed += new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnCancel += new EventHandler<EventArgs>(EASCommunicationEventSync);

			if (model.OperationType == OPERATION_TYPE.UPLOAD_TXT_PARAMS || model.OperationType == OPERATION_TYPE.DOWNLOAD_TXT_PARAMS)
			{
				parametersUpdatederLineIterator = 0;
				model.OnProgress += new EventHandler<EventArgs>(ParametersContainerUpdater);
			}
		}

		/// <summary>
		/// Removal with new delegate instances works because delegates compare equal when target
		/// and method match. This is called from the status handler when a transfer ends.
		/// </summary>
		private void UnregisterModelEvents(IUploadDownloadModel model)
		{
			model.OnStart -= new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnFinish -= new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnFailed -= new EventHandler<EventArgs>(EASCommunicationEventSync);
			model.OnCancel -= new EventHandler<EventArgs>(EASCommunicationEventSync);

			if (model.OperationType == OPERATION_TYPE.UPLOAD_TXT_PARAMS || model.OperationType == OPERATION_TYPE.DOWNLOAD_TXT_PARAMS)
			{
				model.OnProgress -= new EventHandler<EventArgs>(ParametersContainerUpdater);
			}
		}

		/// <summary>
		/// Maps a model's status to a Started or Finish event, choosing Upload or Download from the
		/// operation type. Both finished and canceled count as finish and detach the handlers.
		/// </summary>
		private void EASCommunicationEventSync(object sender, EventArgs e)
		{
			var currModel = sender as IUploadDownloadModel;
			if (currModel == null)
				return;

			switch (currModel.OperationStatus)
			{
				case OPERATION_STATUS.STARTED:
					if (IsUploadOperation(currModel))
						FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.UploadStarted));
					else
						FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.DownloadStarted));
					break;
				case OPERATION_STATUS.FINISHED:
				case OPERATION_STATUS.CANCELED:
					UnregisterModelEvents(currModel);
					if (IsUploadOperation(currModel))
						FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.UploadFinish));
					else
						FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.DownloadFinish));
					break;
				// For text parameter transfers, a failure ends the transfer only when CommFailure
				// is set. Otherwise the handlers stay attached and no event fires, so later events
				// from the same model are still handled. Every other operation treats any failure
				// as a finish.
				case OPERATION_STATUS.FAILED:

					if (currModel.OperationType == OPERATION_TYPE.UPLOAD_TXT_PARAMS || currModel.OperationType == OPERATION_TYPE.DOWNLOAD_TXT_PARAMS)
					{
						// If the model is not a ParametersUploadDownloadModel, a failed text
						// transfer raises nothing and keeps its handlers.
						ParametersUploadDownloadModel parUpDownModel = currModel as ParametersUploadDownloadModel;
						if (parUpDownModel != null)
						{
							if (parUpDownModel.CommFailure)
							{
								UnregisterModelEvents(currModel);
								if (IsUploadOperation(currModel))
									FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.UploadFinish));
								else
									FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.DownloadFinish));
							}
							
						}
					}
					else 
					{
						UnregisterModelEvents(currModel);
						if (IsUploadOperation(currModel))
							FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.UploadFinish));
						else
							FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.DownloadFinish));

					}					

					break;
				// Any other status, such as one raised during progress, produces no event.
				default:
					break;
			}
		}

		/// <summary>
		/// Passes only the lines appended since the last call. Example: when Parameters grows to 5,
		/// items 0 to 4 go out and the position becomes 5; when it reaches 8, the call gets
		/// GetRange(5, 3). A list that stays the same size or shrinks sends nothing.
		/// </summary>
		private void ParametersContainerUpdater(object sender, EventArgs e)
		{
			if (updater == null)
				return;

			ParametersUploadDownloadModel currModel = sender as ParametersUploadDownloadModel;
			if (currModel == null)
				return;

			if (currModel.Parameters == null || currModel.Parameters.Count == 0)
				return;

			if (currModel.Parameters.Count > parametersUpdatederLineIterator)
			{
				updater.Invoke(currModel.Parameters.GetRange(parametersUpdatederLineIterator, currModel.Parameters.Count - parametersUpdatederLineIterator));
				parametersUpdatederLineIterator = currModel.Parameters.Count;
			}
		}

		/// <summary>
		/// Decides between Upload and Download event names. Every type not listed here returns
		/// false and is reported as a download.
		/// </summary>
		private bool IsUploadOperation(IUploadDownloadModel model)
		{
			switch (model.OperationType)
			{
				case OPERATION_TYPE.DOWNLOAD_BINARY_PARAMS:
				case OPERATION_TYPE.DOWNLOAD_FIRMWARE:
				case OPERATION_TYPE.DOWNLOAD_TXT_PARAMS:
				case OPERATION_TYPE.DOWNLOAD_PROGRAM:
				case OPERATION_TYPE.DOWNLOAD_PAL:
					return false;
				case OPERATION_TYPE.UPLOAD_BINARY_PARAMS:
				case OPERATION_TYPE.UPLOAD_FIRMWARE:
				case OPERATION_TYPE.UPLOAD_TXT_PARAMS:
				case OPERATION_TYPE.UPLOAD_PROGRAM:
					return true;
				default:
					return false;
			}
		}

		public void AllowRestoreCommunicationProc(bool allow)
		{

		}

		public ICommunicationInfo GetInfo()
		{
			return CommInfo;
		}

		/// <summary>
		/// Passes DriveConnection to ProductinfoLoader as is, null included, and stores the result
		/// on the connection so later users of that connection see the same object.
		/// </summary>
		public GallerexProductInfo GetProductInfo(out ProductInfoLoadErrors error)
		{
			GallerexProductInfo productInfo = ProductinfoLoader.GetProductInfo(DriveConnection, out error);

			if (DriveConnection != null)
			{
				DriveConnection.ProductInfo = productInfo;
			}

			return productInfo;
		}

		/// <summary>
		/// Sends a raw command and, by default, turns a hex reply into decimal. A DDLException is
		/// swallowed only when CheckErrorObject returns true, meaning errors other than socket or
		/// not-open. Those two raise CommunicationFailEvent and are rethrown. After a swallowed
		/// exception, response holds whatever the drive call left in it, starting from the empty
		/// string set here.
		/// </summary>
		private void SendCommandCore(string cmd, out string response, int timeout, bool hexConversion = true)
		{
			if (IsConnected)
			{
				response = string.Empty;
				try
				{
					_driveConnection.SendCommand(cmd, out response, timeout);
				}
				catch (DDLException e)
				{
					if (!(CheckErrorObject(cmd, new DriveErrorObject(e))))
						throw e;
				}

				if (hexConversion)
				{
					// A null reply cannot be converted, so it is reported as BadConversion before
					// HexConversion reads it.
					if (response == null)
						DDLException.Throw(_driveConnection, cmd, LibraryErrorCodes.BadConversion);

					response = HexConversion(response);
				}
			}
			else
			{
				// response is assigned before the NotOpen throw so that the out parameter is set
				// on this path.
				response = null;
                DDLException.Throw(_driveConnection, cmd, LibraryErrorCodes.NotOpen);
			}
		}

		public void SendCommand(string cmd, out string response, int timeout)
		{
			SendCommandCore(cmd, out response, timeout);
		}

		/// <summary>
		/// A successful send still returns false when the reply looks hex but does not parse. In
		/// that case error holds ResponseFormatError formatted with the raw reply, and response
		/// keeps the raw text.
		/// </summary>
		public bool SendCommandCheckErr(string cmd, out string response, out string error, int timeout)
		{
			var retVal = SendCommandCheckErrNoHEXConversion(cmd, out response, out error, timeout);

			if ((retVal))
			{
				var tmpResponse = HexConversion(response);
				if (tmpResponse == null)
				{
					error = string.Format(Properties.Resources.ResponseFormatError, response);
					return false;
				}
				else
				{
					response = tmpResponse;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Errors come back as values, not exceptions. On failure, error gets the text from
		/// GetErrorFormat, and socket or not-open errors also raise CommunicationFailEvent. Without
		/// a connection, nothing is sent and the NotOpen description is returned.
		/// </summary>
		public bool SendCommandCheckErrNoHEXConversion(string cmd, out string response, out string error, int timeout)
		{
			if (IsConnected)
			{
				error = string.Empty;
				IDriveErrorObject errorObject;

				var ans = _driveConnection.SendCommandAnalyzeError(cmd, out response, out errorObject, timeout);
				if (!ans)
				{
					error = GetErrorFormat(errorObject);
					CheckErrorObject(cmd, errorObject);
				}

				return ans;
			}

			response = null;
			error = EnumHelper.GetDescription(LibraryErrorCodes.NotOpen);
			return false;
		}

		/// <summary>
		/// Identical to SendCommandCheckErrNoHEXConversion, so replies keep the drive's own format.
		/// </summary>
		public bool SendNativeCommandCheckErr(string cmd, out string response, out string error, int timeout)
		{
			return SendCommandCheckErrNoHEXConversion(cmd, out response, out error, timeout);
		}

		/// <summary>
		/// Replies that start with 0x or 0X and are longer than two characters are parsed as hex
		/// with the invariant culture and returned in decimal. For example, 0x1F gives 31, and
		/// 0xFFFFFFFF gives -1 because eight hex digits fill an int including its sign bit. A hex
		/// tail that does not parse, such as 0xG1 or nine digits, gives null. Anything else,
		/// including a bare 0x, comes back unchanged.
		/// </summary>
		private string HexConversion(string response)
		{
			if (response.Length > 2 && response[0] == '0' && (response[1] == 'X' || response[1] == 'x'))
			{
				int number = 0;
				var subStr = response.Substring(2);
                if (!int.TryParse(subStr, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out number))
				{
					return null;
				}
                return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			return response;
		}

		/// <summary>
		/// A positive ErrorCode means the drive reported the error. Zero or a negative value falls
		/// back to the library code and description.
		/// </summary>
		private string GetErrorFormat(IDriveErrorObject errorObject)
		{
			if (errorObject.ErrorCode > 0)
				return string.Format("{0} {1}: {2}", Properties.Resources.DriveError, errorObject.ErrorCode, errorObject.ErrorDescription);

			return string.Format("{0} {1}: {2}", Properties.Resources.LibraryError, errorObject.LibraryErrorCode, errorObject.LibraryErrorDescription);
		}

		/// <summary>
		/// Returns false and raises CommunicationFailEvent with the command when the library code
		/// is SocketError or NotOpen. A null object or any other error returns true.
		/// SendCommandCore rethrows when this returns false.
		/// </summary>
		public bool CheckErrorObject(string cmd, IDriveErrorObject errorObject)
		{
			if (errorObject != null)
			{
				if ((errorObject.LibraryErrorCode == (int)LibraryErrorCodes.SocketError) || (errorObject.LibraryErrorCode == (int)LibraryErrorCodes.NotOpen))
				{
					FireCommunicationFailEvent(new CommunicationFailEventArgs(cmd));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Both conditions are needed, since the connection is null after Dispose or after
		/// construction with null.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return _driveConnection != null && _driveConnection.IsConnected;
			}
		}

		public bool IsOnline()
		{
			return IsConnected;
		}

		/// <summary>
		/// Get the communication device name from the drive version.
		/// </summary>
		public string GetDeviceName()
		{
			// Reloads product info from the drive on every call, which also replaces the
			// connection's ProductInfo.
			ProductInfoLoadErrors error;
			GallerexProductInfo productInfo = GetProductInfo(out error);
			if (productInfo != null && !string.IsNullOrEmpty(productInfo.Version))
			{
				string version = productInfo.Version;
				// Keeps the text before the first space or dot, so a version of X12 3.4 gives X12.
				// A missing or empty version gives an empty string.
				string[] split = version.Split(new char[] { ' ', '.' });

				return split[0];
			}

			return string.Empty;
		}

		public event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent;
		private void FireCommunicationEvent(CommunicationEventArgs args)
		{
			if (CommunicationEvent != null)
				CommunicationEvent(this, args);
		}

		public event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;

		/// <summary>
		/// Without a connection, tokenId is -1 and error is NotOpen. A failed call still checks the
		/// error under a fixed command label, so socket or not-open failures raise
		/// CommunicationFailEvent.
		/// </summary>
		public bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out DriveBulkReadErrorObject error)
		{
			if (IsConnected)
			{
				var ret = _driveConnection.TrySetBulkReadCommands(commands, out tokenId, out error);
				if (!ret)
					CheckErrorObject("WB", error);

				return ret;
			}

			tokenId = -1;
			error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.NotOpen);
			return false;
		}

		/// <summary>
		/// There is no IsConnected guard here: the call goes straight to the connection, so it
		/// needs a non-null connection, which is no longer the case after Dispose.
		/// </summary>
		public void UnsetBulkReadCommandsByToken(int tokenId)
		{
			_driveConnection.UnsetBulkReadCommandsByToken(tokenId);
		}

		/// <summary>
		/// Without a connection, results is an empty dictionary rather than null, and error is
		/// NotOpen.
		/// </summary>
		public bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out DriveBulkReadErrorObject error)
		{
			if (IsConnected)
			{
				var ret = _driveConnection.TryReadBulkCommands(tokenId, out results, out error);
				if (!ret)
					CheckErrorObject("WB", error);

				return ret;
			}

			error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.NotOpen);
			results = new Dictionary<string, object>();
			return false;
		}

		public void RevokeAllBulkReadTokens()
		{
			// Like UnsetBulkReadCommandsByToken, this relies on a non-null connection and skips
			// the IsConnected check.
			_driveConnection.RevokeAllBulkReadTokens();
		}

		private void FireCommunicationFailEvent(CommunicationFailEventArgs args)
		{
			if (CommunicationFailEvent != null)
			{
				CommunicationFailEvent(this, args);
			}
		}

		/// <summary>
		/// Disconnects only a connection that is open, then drops the reference, so IsConnected
		/// turns false and guarded calls report NotOpen. The recording object and event subscribers
		/// are left as they are.
		/// </summary>
		public void Dispose()
		{
			if (_driveConnection != null && _driveConnection.IsConnected)
				_driveConnection.Disconnect();

			_driveConnection = null;
		}
        #region Recording
        public event EventHandler AcceptResultEvent;

        /// <summary>
        /// Each call fetches a new recording object from the connection and replaces the stored
        /// one, even if configuring it then fails. StartRecording, GetRecordingStatus and
        /// UploadRecordingData all use that stored object.
        /// </summary>
        public bool ConfigureRecording(RecordingSetup setup)
        {
            if (DriveConnection == null)
                return false;

            _driveRecording = DriveConnection.GetRecordingObject();
            return _driveRecording != null && _driveRecording.ConfigureRecording(setup);
        }

        public bool StartRecording()
        {
            if (_driveRecording == null)
                return false;

          return  _driveRecording.StartRecording();
        }

        public RecordingStatus GetRecordingStatus()
        {
            if (_driveRecording == null)
                return RecordingStatus.None;

            return _driveRecording.GetRecordingStatus();
        }

        /// <summary>
        /// The drive object's AcceptResultEvent is forwarded only while the upload runs. The null
        /// test after the upload is needed because StopRecorder can clear the field meanwhile, and
        /// it has already unsubscribed in that case.
        /// </summary>
        public RecordingData UploadRecordingData()
        {
            if (_driveRecording == null)
                return null;
          
            _driveRecording.AcceptResultEvent += driveRecording_AcceptResultEvent;
            RecordingData retVal = _driveRecording.UploadRecordingData();
            if (_driveRecording != null)
                _driveRecording.AcceptResultEvent -= driveRecording_AcceptResultEvent;

            return retVal;
        }

        /// <summary>
        /// Re-raises the event with the drive recording object as sender, not this instance.
        /// </summary>
        void driveRecording_AcceptResultEvent(object sender, EventArgs e)
        {
            if (AcceptResultEvent != null)
                AcceptResultEvent(sender, e);
        }

        /// <summary>
        /// Unsubscribes and clears the recording object, so ConfigureRecording has to be called
        /// again before StartRecording can succeed.
        /// </summary>
        public void StopRecorder()
        {
            if (_driveRecording != null)
            {
                _driveRecording.StopRecorder();
                _driveRecording.AcceptResultEvent -= driveRecording_AcceptResultEvent;
                _driveRecording = null;
            }
        }
        #endregion
	}
}
