using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// One upload or download. Subscribe to the events, then Start; the work runs on its own
    /// thread and reports each state change through the matching event.
    /// </summary>
    public interface IUploadDownloadModel
    {
        OPERATION_TYPE OperationType { get; }
        OPERATION_STATUS OperationStatus { get; }
        int Percent { get; }
        string Description { get; }
        string StorePath { get; }
        object Settings { get; }
        IDriveCommunication Communication { get; }

        event EventHandler<EventArgs> OnStart;
        event EventHandler<EventArgs> OnProgress;
        event EventHandler<EventArgs> OnFinish;
        event EventHandler<EventArgs> OnFailed;
        event EventHandler<EventArgs> OnCancel;

        bool Start(out IDriveErrorObject errorObject);
        void Cancel();
    }

    public class UploadDownloadModel : IUploadDownloadModel
    {
        private OPERATION_STATUS _operationStatus;
        private int _percent;
        private string _description;
        private Thread _thread;

        internal UploadDownloadModel(string storePath, OPERATION_TYPE operationType, IDriveCommunication communication, object settings)
        {
            StorePath = storePath;
            OperationType = operationType;
            Communication = communication;
            Settings = settings;
            _description = string.Empty;
        }

        public OPERATION_TYPE OperationType { get; private set; }

        public string StorePath { get; private set; }

        public object Settings { get; private set; }

        public IDriveCommunication Communication { get; private set; }

        /// <summary>Set by Cancel; the worker checks it between steps.</summary>
        public bool cancelProcess { get; internal set; }

        internal Worker Worker { get; set; }

        public event EventHandler<EventArgs> OnStart;
        public event EventHandler<EventArgs> OnProgress;
        public event EventHandler<EventArgs> OnFinish;
        public event EventHandler<EventArgs> OnFailed;
        public event EventHandler<EventArgs> OnCancel;

        /// <summary>
        /// Setting the status raises the event of that status.
        /// </summary>
        public OPERATION_STATUS OperationStatus
        {
            get { return _operationStatus; }
            set
            {
                _operationStatus = value;
                switch (value)
                {
                    case OPERATION_STATUS.STARTED:
                        Raise(OnStart);
                        break;
                    case OPERATION_STATUS.PROGRESSED:
                        Raise(OnProgress);
                        break;
                    case OPERATION_STATUS.FINISHED:
                        Raise(OnFinish);
                        break;
                    case OPERATION_STATUS.FAILED:
                        Raise(OnFailed);
                        break;
                    case OPERATION_STATUS.CANCELED:
                        Raise(OnCancel);
                        break;
                }
            }
        }

        /// <summary>
        /// Progress in percent; -1 means no measurable progress. A change raises OnProgress.
        /// </summary>
        public int Percent
        {
            get { return _percent; }
            set
            {
                if (_percent == value)
                    return;
                _percent = value;
                Raise(OnProgress);
            }
        }

        /// <summary>
        /// Text of the current step. A change raises OnProgress.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;
                _description = value;
                Raise(OnProgress);
            }
        }

        /// <summary>
        /// Changes the text without an event; the next status change carries it.
        /// </summary>
        public void ChangeDescriptionWithoutEvent(string description)
        {
            _description = description;
        }

        /// <summary>
        /// Starts the attached worker on a background thread. Fails when no worker is attached or
        /// the operation already runs.
        /// </summary>
        public bool Start(out IDriveErrorObject errorObject)
        {
            if (Worker == null)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.GeneralError, LibraryErrorDescriptions.NoWorkerAttached);
                return false;
            }
            if (_thread != null && _thread.IsAlive)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.WrongDriveState, LibraryErrorDescriptions.OpProgressing);
                return false;
            }

            cancelProcess = false;
            _thread = new Thread(() => Worker.Run(this)) { IsBackground = true, Name = OperationType.ToString() };
            _thread.Start();
            errorObject = null;
            return true;
        }

        public void Cancel()
        {
            cancelProcess = true;
        }

        private void Raise(EventHandler<EventArgs> handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Model of a text parameter transfer: the lines sent or read so far and the ones the drive
    /// refused.
    /// </summary>
    public class ParametersUploadDownloadModel : UploadDownloadModel
    {
        internal ParametersUploadDownloadModel(string storePath, OPERATION_TYPE operationType, IDriveCommunication communication, object settings)
            : base(storePath, operationType, communication, settings)
        {
        }

        public List<string> Parameters { get; set; }

        public List<ParameterError> FailedParameters { get; set; }

        public int ParametersCount { get; set; }

        public int ParametersRead { get; set; }

        /// <summary>True when the transfer stopped because the link failed.</summary>
        public bool CommFailure { get; set; }
    }

    /// <summary>
    /// A parameter line the drive refused.
    /// </summary>
    public class ParameterError
    {
        public ParameterError(string parameterName, int errorCode, string error)
        {
            ParameterName = parameterName;
            ErrorCode = errorCode;
            Error = error;
        }

        public string ParameterName { get; private set; }

        public int ErrorCode { get; private set; }

        public string Error { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1} {2}", ParameterName, ErrorCode, Error);
        }
    }

    public class UploadBinSettings
    {
        /// <summary>Also write the FoE parameter XML beside the binary file.</summary>
        public bool CreateFoEXml { get; set; }

        /// <summary>Save RAM to flash (SV) before the flash copy is read.</summary>
        public bool SaveToFlash { get; set; }
    }

    public class DownloadBinSettings
    {
        /// <summary>Load the downloaded flash parameters to RAM (LD) afterwards.</summary>
        public bool LoadToRAM { get; set; }
    }

    /// <summary>
    /// Which PAL of a firmware file goes to the drive: the drive's hardware type picks the PAL
    /// section and PalSection (1-based) the PAL in it.
    /// </summary>
    public class PalSettings
    {
        public PalSettings(HardwareType hardwareType, int palSection)
        {
            HardwareType = hardwareType;
            PalSection = palSection;
        }

        public HardwareType HardwareType { get; private set; }

        public int PalSection { get; private set; }
    }

    /// <summary>
    /// Builds models after checking the path for the operation: a download needs an existing
    /// file, an upload a writable place (or no path, for uploads into memory).
    /// </summary>
    internal static class UploadDownloadModelFactory
    {
        public static IUploadDownloadModel CreateUploadDownloadModel(string path, OPERATION_TYPE type, IDriveCommunication communication, out IDriveErrorObject errorObject)
        {
            return CreateUploadDownloadModel(path, type, communication, null, out errorObject);
        }

        public static IUploadDownloadModel CreateUploadDownloadModel(string path, OPERATION_TYPE type, IDriveCommunication communication, object settings, out IDriveErrorObject errorObject)
        {
            if (communication == null || !communication.IsConnected)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
                return null;
            }

            bool isDownload = type == OPERATION_TYPE.DOWNLOAD_FW || type == OPERATION_TYPE.DOWNLOAD_TXT_PARAMS ||
                              type == OPERATION_TYPE.DOWNLOAD_BIN_PARAMS || type == OPERATION_TYPE.DOWNLOAD_PROGRAM ||
                              type == OPERATION_TYPE.DOWNLOAD_PAL;
            bool pathOptional = type == OPERATION_TYPE.UPLOAD_TXT_PARAMS;

            if (string.IsNullOrWhiteSpace(path))
            {
                if (!pathOptional)
                {
                    errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.WrongInput, LibraryErrorDescriptions.EmptyFileName);
                    return null;
                }
            }
            else if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.WrongInput, LibraryErrorDescriptions.IllegalFileName);
                return null;
            }
            else if (isDownload && !File.Exists(path))
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.WrongInput, LibraryErrorDescriptions.FileNotFound);
                return null;
            }

            errorObject = null;
            if (type == OPERATION_TYPE.UPLOAD_TXT_PARAMS || type == OPERATION_TYPE.DOWNLOAD_TXT_PARAMS)
                return new ParametersUploadDownloadModel(path, type, communication, settings);
            return new UploadDownloadModel(path, type, communication, settings);
        }
    }
}
