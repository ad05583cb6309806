using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.Recording;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Base of every drive connection. A derived class picks the transport (comm) and checks the
    /// settings in InitCommunication; this class sends the text commands, reads the drive's
    /// replies ("command\rvalue;" or "command\r[code]?;" on error), and starts the upload and
    /// download workers that fit the drive's hardware family.
    /// </summary>
    public abstract class DriveCommunication : IDriveCommunication
    {
        /// <summary>Default number of bulk-read sets when the personality does not give one.</summary>
        private const int DefaultMaxBulkSets = 8;

        /// <summary>Most commands one bulk-read set (one slot of the drive) is given.</summary>
        public const int MaxCommandsPerBulkRead = 32;

        internal IComType comm;

        /// <summary>
        /// Serialises every exchange on the transport, so a reply is always read by the sender of
        /// its command.
        /// </summary>
        protected readonly object _syncObject = new object();

        private readonly object _bulkLock = new object();
        private readonly Dictionary<int, List<string>> _bulkSets = new Dictionary<int, List<string>>();
        private int _lastBulkToken;

        protected DriveCommunication()
        {
        }

        public IDriveCommunicationInfo CommunicationInfo { get; protected set; }

        public IDriveProductInfo ProductInfo { get; set; }

        public DrivePersonalityModel PersonalityModel { get; set; }

        public bool IsConnected
        {
            get { return comm != null && comm.Connected; }
        }

        public abstract bool InitCommunication(IDriveCommunicationInfo comInfo);

        #region Connection

        public virtual bool Connect(out IDriveErrorObject errorObject)
        {
            if (comm == null || CommunicationInfo == null)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.InvalidInputParameters);
                return false;
            }

            lock (_syncObject)
            {
                if (comm.Connected)
                {
                    errorObject = null;
                    return true;
                }
                return comm.Connect(CommunicationInfo, out errorObject);
            }
        }

        public virtual void Disconnect()
        {
            if (comm == null)
                return;
            lock (_syncObject)
            {
                comm.Disconnect();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Sends a command and returns the drive's value. A refused command or a transport
        /// failure throws a DDLException that carries both the drive and the library codes.
        /// </summary>
        public virtual void SendCommand(string command, out string response, int timeout)
        {
            IDriveErrorObject errorObject;
            string raw;
            if (!Exchange(command, out response, out raw, out errorObject, timeout))
            {
                DDLException.Throw(this, null, command, raw ?? string.Empty, errorObject.ErrorCode,
                    errorObject.ErrorDescription ?? string.Empty, errorObject.LibraryErrorCode,
                    errorObject.LibraryErrorDescription ?? string.Empty);
            }
        }

        /// <summary>
        /// Sends a command; false with an error object when the drive refuses it or the link fails.
        /// </summary>
        public bool SendCommandAnalyzeError(string command, out string response, out IDriveErrorObject errorObject, int timeout)
        {
            string raw;
            return Exchange(command, out response, out raw, out errorObject, timeout);
        }

        private bool Exchange(string command, out string response, out string raw, out IDriveErrorObject errorObject, int timeout)
        {
            response = null;
            raw = null;
            if (string.IsNullOrEmpty(command))
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.EmptyCommand);
                return false;
            }
            if (!IsConnected)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.NotOpen);
                return false;
            }

            try
            {
                lock (_syncObject)
                {
                    SendRaw(command, out raw, timeout);
                }
            }
            catch (DDLException e)
            {
                errorObject = new DriveErrorObject(e);
                return false;
            }
            catch (TimeoutException)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.TimeoutError);
                return false;
            }
            catch (SocketException e)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.SocketError, e.Message);
                return false;
            }
            catch (ObjectDisposedException)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.ObjectDisposedException);
                return false;
            }
            catch (Exception e)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.CommandReceive, e.Message);
                return false;
            }

            return ParseReply(command, raw, out response, out errorObject);
        }

        /// <summary>
        /// Puts one command on the transport and returns the drive's raw reply.
        /// </summary>
        internal virtual void SendRaw(string command, out string raw, int timeout)
        {
            comm.SendCommand(command, out raw, timeout);
        }

        /// <summary>
        /// Splits a raw reply: the echo up to the carriage return is dropped, a trailing ';' ends
        /// the value and "?;" marks a refusal whose code is the character just before the '?'.
        /// </summary>
        private bool ParseReply(string command, string raw, out string response, out IDriveErrorObject errorObject)
        {
            response = null;
            if (string.IsNullOrEmpty(raw))
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.TimeoutError);
                return false;
            }

            string body = raw;
            int cr = body.IndexOf('\r');
            if (cr >= 0)
                body = body.Substring(cr + 1);
            int end = body.IndexOf(';');
            if (end >= 0)
                body = body.Substring(0, end);

            if (body.EndsWith("?", StringComparison.Ordinal))
            {
                if (body.Length < 2)
                {
                    // Refused without a code: reported as a drive refusal (library code 0).
                    errorObject = new DriveErrorObject
                    {
                        ErrorDescription = string.Empty,
                        LibraryErrorDescription = LibraryErrorCodes.UnknownDriveError.GetDescription()
                    };
                    return false;
                }
                int code = body[body.Length - 2];
                errorObject = DriveErrorObject.CreateDriveErrorObject(code, GetDriveErrorDescription(code));
                return false;
            }

            response = body.Trim();
            errorObject = null;
            return true;
        }

        /// <summary>
        /// The personality's text for a drive error code, or an empty string.
        /// </summary>
        private string GetDriveErrorDescription(int code)
        {
            var personality = PersonalityModel;
            if (personality != null && personality.ErrorCodes != null && personality.ErrorCodes.ContainsKey(code))
            {
                var error = personality.ErrorCodes[code];
                if (error != null && error.Description != null)
                    return error.Description;
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends one binary download packet and reads the drive's answer to it ("ACK;",
        /// "ACK_DATA;", "ACK_CMPL;"); anything else is NACK, no answer NONE.
        /// </summary>
        public bool SendBinary(byte[] data, int timeOut, out SendDataResponseCode response)
        {
            response = SendDataResponseCode.DOWNLOAD_RESPONSE_NONE;
            if (!IsConnected)
                return false;
            string text;
            bool sent;
            try
            {
                lock (_syncObject)
                {
                    sent = comm.SendBinary(data, timeOut, out text);
                }
            }
            catch (Exception)
            {
                return false;
            }
            text = (text ?? string.Empty).Trim().TrimEnd(';').Trim();
            if (text.Length == 0)
                return sent;
            SendDataResponseCode code;
            response = Enum.TryParse("DOWNLOAD_RESPONSE_" + text, false, out code) && Enum.IsDefined(typeof(SendDataResponseCode), code)
                ? code
                : SendDataResponseCode.DOWNLOAD_RESPONSE_NACK;
            return sent;
        }

        public bool ReadBinary(string command, uint sizeToRead, int timeOut, out byte[] data)
        {
            data = null;
            if (!IsConnected)
                return false;
            lock (_syncObject)
            {
                return comm.ReadBinary(command, sizeToRead, timeOut, out data);
            }
        }

        public ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data)
        {
            data = null;
            if (!IsConnected)
                return ErrorType.CommandError;
            lock (_syncObject)
            {
                return comm.ReadBinary(command, headerAnalyzer, returnAlsoHeader, timeOut, out data);
            }
        }

        public bool ReadBinaryAllOrPartial(string command, uint sizeToRead, int timeOut, out byte[] data)
        {
            data = null;
            if (!IsConnected)
                return false;
            lock (_syncObject)
            {
                return comm.ReadBinaryAllOrPartial(command, sizeToRead, timeOut, out data);
            }
        }

        #endregion

        #region Uploads and downloads

        /// <summary>
        /// Reads the product word from the drive when it is not known yet.
        /// </summary>
        private DriveHardwareType HardwareType
        {
            get
            {
                if (ProductInfo == null)
                {
                    ProductInfoLoadErrors error;
                    ProductInfo = ProductinfoLoader.GetProductInfo(this, out error);
                }
                return ProductInfo == null ? DriveHardwareType.Unknown : ProductInfo.HardwareType;
            }
        }

        private IUploadDownloadModel Attach(IUploadDownloadModel model, Worker worker)
        {
            if (model != null)
                worker.AttachModel((UploadDownloadModel)model);
            return model;
        }

        private Worker UploadWorker()
        {
            switch (HardwareType)
            {
                case DriveHardwareType.SimplIQ:
                    return new SimpliqUploadWorker();
                case DriveHardwareType.PlatDrive:
                    return new PlatDriveUploadWorker();
                default:
                    return new GoldUploadWorker();
            }
        }

        private Worker DownloadWorker()
        {
            switch (HardwareType)
            {
                case DriveHardwareType.SimplIQ:
                    return new SimpliqDownloadWorker();
                case DriveHardwareType.PlatDrive:
                    return new PlatDriveDownloadWorker();
                default:
                    return new GoldDownloadWorker();
            }
        }

        public virtual IUploadDownloadModel UploadPersonality(string path, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_PERSONALITY, this, out errorObject);
            return model == null ? null : Attach(model, UploadWorker());
        }

        public virtual IUploadDownloadModel UploadTxtParameters(string path, UploadTxtSettings settings, out IDriveErrorObject errorObject)
        {
            if (PersonalityModel == null)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject((int)LibraryErrorCodes.WrongInput, LibraryErrorDescriptions.PersonalityIsNull);
                return null;
            }
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_TXT_PARAMS, this, settings ?? new UploadTxtSettings(), out errorObject);
            return model == null ? null : Attach(model, new UploadParamsTxtWorker());
        }

        /// <summary>
        /// Reads the parameters into the model only; no file is written.
        /// </summary>
        public virtual IUploadDownloadModel UploadTxtParameters(UploadTxtSettings settings, out IDriveErrorObject errorObject)
        {
            return UploadTxtParameters(null, settings, out errorObject);
        }

        public virtual IUploadDownloadModel UploadBinParameters(string path, UploadBinSettings settings, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_BIN_PARAMS, this, settings ?? new UploadBinSettings(), out errorObject);
            return model == null ? null : Attach(model, UploadWorker());
        }

        public virtual IUploadDownloadModel UploadProgram(string path, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.UPLOAD_PROGRAM, this, out errorObject);
            return model == null ? null : Attach(model, UploadWorker());
        }

        public virtual IUploadDownloadModel DownloadFirmware(string path, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_FW, this, out errorObject);
            return model == null ? null : Attach(model, DownloadWorker());
        }

        public virtual IUploadDownloadModel DownloadBinParameters(string path, DownloadBinSettings settings, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_BIN_PARAMS, this, settings ?? new DownloadBinSettings(), out errorObject);
            return model == null ? null : Attach(model, DownloadWorker());
        }

        public virtual IUploadDownloadModel DownloadTxtParameters(string path, DownloadTxtSettings settings, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_TXT_PARAMS, this, settings ?? new DownloadTxtSettings(), out errorObject);
            return model == null ? null : Attach(model, new DownloadParamsTxtWorker());
        }

        public virtual IUploadDownloadModel DownloadProgram(string path, out IDriveErrorObject errorObject)
        {
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_PROGRAM, this, out errorObject);
            return model == null ? null : Attach(model, DownloadWorker());
        }

        public virtual IUploadDownloadModel DownloadPal(string path, PalSettings settings, out IDriveErrorObject errorObject)
        {
            if (settings == null)
            {
                errorObject = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.InvalidInputParameters);
                return null;
            }
            var model = UploadDownloadModelFactory.CreateUploadDownloadModel(path, OPERATION_TYPE.DOWNLOAD_PAL, this, settings, out errorObject);
            return model == null ? null : Attach(model, new GoldDownloadWorker());
        }

        #endregion

        #region Bulk read

        private int MaxBulkSets
        {
            get
            {
                var personality = PersonalityModel;
                return personality != null && personality.NumMaxBulkSets > 0 ? personality.NumMaxBulkSets : DefaultMaxBulkSets;
            }
        }

        /// <summary>
        /// Registers a set of read commands under a new token. Fails with
        /// BulkReadCouldntFindEmptySlot when every slot of the drive is taken.
        /// </summary>
        public bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out DriveBulkReadErrorObject error)
        {
            tokenId = -1;
            if (!IsConnected)
            {
                error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.NotOpen);
                return false;
            }
            if (commands == null || commands.Count == 0 || commands.Any(string.IsNullOrWhiteSpace))
            {
                error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.WrongInput);
                return false;
            }

            lock (_bulkLock)
            {
                if (_bulkSets.Count >= MaxBulkSets)
                {
                    error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.BulkReadCouldntFindEmptySlot);
                    return false;
                }
                tokenId = ++_lastBulkToken;
                _bulkSets.Add(tokenId, new List<string>(commands));
            }
            error = null;
            return true;
        }

        public void UnsetBulkReadCommandsByToken(int tokenId)
        {
            lock (_bulkLock)
            {
                _bulkSets.Remove(tokenId);
            }
        }

        /// <summary>
        /// Reads every command of the set. A refused command fails the read with BadCommand and
        /// names the command; values are returned as numbers when they parse.
        /// </summary>
        public bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out DriveBulkReadErrorObject error)
        {
            results = new Dictionary<string, object>();
            List<string> commands;
            lock (_bulkLock)
            {
                if (!_bulkSets.TryGetValue(tokenId, out commands))
                {
                    error = DriveErrorObject.CreateDriveBulkReadErrorObject(LibraryErrorCodes.WrongInput);
                    return false;
                }
            }

            foreach (var command in commands)
            {
                string response;
                IDriveErrorObject errorObject;
                if (!SendCommandAnalyzeError(command, out response, out errorObject, 1000))
                {
                    error = new DriveBulkReadErrorObject(errorObject) { problematicCommand = command };
                    if (errorObject.LibraryErrorCode == 0)
                    {
                        error.LibraryErrorCode = (int)LibraryErrorCodes.BadCommand;
                        error.LibraryErrorDescription = LibraryErrorCodes.BadCommand.GetDescription();
                    }
                    results = new Dictionary<string, object>();
                    return false;
                }
                results[command] = ToValue(response);
            }
            error = null;
            return true;
        }

        public void RevokeAllBulkReadTokens()
        {
            lock (_bulkLock)
            {
                _bulkSets.Clear();
            }
        }

        private static object ToValue(string response)
        {
            int intValue;
            if (TryParseInt32(response, out intValue))
                return intValue;
            double doubleValue;
            if (double.TryParse(response, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                return doubleValue;
            return response;
        }

        #endregion

        public IDriveRecording GetRecordingObject()
        {
            return new DriveRecording(this, CommunicationInfo != null && CommunicationInfo.CommType == CommunicationType.CAN);
        }

        public override string ToString()
        {
            return CommunicationInfo == null ? GetType().Name : CommunicationInfo.ToString();
        }

        #region Number helpers

        public static string NormalizeHexString(string str)
        {
            if (str == null)
                return null;
            str = str.Trim();
            if (str.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return str.Substring(2);
            return str;
        }

        public static bool TryParseInt32(string str, out int value)
        {
            return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParseHexInt32(string str, out int value)
        {
            value = 0;
            if (str == null)
                return false;
            return int.TryParse(NormalizeHexString(str), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }

        #endregion
    }
}
