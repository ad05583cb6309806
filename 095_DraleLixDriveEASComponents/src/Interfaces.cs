using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using DraleLix.Drive.EASComponents.DriveCAN;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.Drive.EASComponents.Recording;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Outcome of one drive command: the drive's own code and text, and the library's code and
    /// text when the failure happened before or around the drive.
    /// </summary>
    public interface IDriveErrorObject
    {
        int ErrorCode { get; }
        int LibraryErrorCode { get; }
        string ErrorDescription { get; }
        string LibraryErrorDescription { get; }
    }

    /// <summary>
    /// Address of a drive reached over IP.
    /// </summary>
    public interface IIPBaseInfo : IComparable
    {
        IPAddress Address { get; }
        IPAddress HostAddress { get; }
        ushort Port { get; }
    }

    /// <summary>
    /// Settings of a drive reached over a serial port (RS232 or USB).
    /// </summary>
    public interface ISerialBaseInfo : IComparable
    {
        string ComPort { get; }
        uint Baudrate { get; }
        Parity Parity { get; }
        byte Stopbits { get; }
        byte Bytesize { get; }
    }

    /// <summary>
    /// The transport and its settings for one drive connection.
    /// </summary>
    public interface IDriveCommunicationInfo
    {
        CommunicationType CommType { get; }
        IIPBaseInfo IPCommInfo { get; }
        ISerialBaseInfo SerialCommInfo { get; }
        ICANNodeInfo CANNodeInfo { get; }
        bool IsOverEOE { get; set; }
        string DeviceType { get; }
        bool IsValidForIPBaseConnection();
        bool IsValidForUSBConnection();
        bool IsValidForRS232Connection();
        bool IsValidForCANConnection();
        bool Equals(IDriveCommunicationInfo commInfo);
    }

    /// <summary>
    /// Reads the size of a binary reply from its header.
    /// </summary>
    public interface IHeaderAnalyzer
    {
        /// <summary>Bytes of header that follow the command echo.</summary>
        int HeaderSize { get; }

        /// <summary>Payload size announced by the header that starts after echoSize bytes.</summary>
        int CalculateActualSize(int echoSize, List<byte> data);
    }

    /// <summary>
    /// One transport (IP, serial, CAN) that carries text and binary commands to a drive.
    /// </summary>
    internal interface IComType
    {
        bool Connected { get; }
        bool Connect(IDriveCommunicationInfo comInfo, out IDriveErrorObject errorObj);
        void Disconnect();
        void SendCommand(string command, out string response, int timeout);
        bool SendBinary(byte[] data, int timeOut, out string response);
        bool ReadBinary(string command, uint sizeToRead, int timeOut, out byte[] data);
        ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data);
        bool ReadBinaryAllOrPartial(string command, uint sizeToRead, int timeOut, out byte[] data);
    }

    /// <summary>
    /// A connection to one drive: text commands, file transfers, bulk reads and the recorder.
    /// </summary>
    public interface IDriveCommunication
    {
        IDriveCommunicationInfo CommunicationInfo { get; }
        IDriveProductInfo ProductInfo { get; set; }
        DrivePersonalityModel PersonalityModel { get; set; }
        bool IsConnected { get; }

        bool InitCommunication(IDriveCommunicationInfo comInfo);
        bool Connect(out IDriveErrorObject errorObject);
        void Disconnect();

        void SendCommand(string command, out string response, int timeout);
        bool SendCommandAnalyzeError(string command, out string response, out IDriveErrorObject errorObject, int timeout);
        bool SendBinary(byte[] data, int timeOut, out SendDataResponseCode response);
        bool ReadBinary(string command, uint sizeToRead, int timeOut, out byte[] data);
        ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data);
        bool ReadBinaryAllOrPartial(string command, uint sizeToRead, int timeOut, out byte[] data);

        IUploadDownloadModel UploadPersonality(string path, out IDriveErrorObject errorObject);
        IUploadDownloadModel UploadTxtParameters(string path, UploadTxtSettings settings, out IDriveErrorObject errorObject);
        IUploadDownloadModel UploadTxtParameters(UploadTxtSettings settings, out IDriveErrorObject errorObject);
        IUploadDownloadModel UploadBinParameters(string path, UploadBinSettings settings, out IDriveErrorObject errorObject);
        IUploadDownloadModel UploadProgram(string path, out IDriveErrorObject errorObject);
        IUploadDownloadModel DownloadFirmware(string path, out IDriveErrorObject errorObject);
        IUploadDownloadModel DownloadBinParameters(string path, DownloadBinSettings settings, out IDriveErrorObject errorObject);
        IUploadDownloadModel DownloadTxtParameters(string path, DownloadTxtSettings settings, out IDriveErrorObject errorObject);
        IUploadDownloadModel DownloadProgram(string path, out IDriveErrorObject errorObject);
        IUploadDownloadModel DownloadPal(string path, PalSettings settings, out IDriveErrorObject errorObject);

        bool TrySetBulkReadCommands(List<string> commands, out int tokenId, out DriveBulkReadErrorObject error);
        void UnsetBulkReadCommandsByToken(int tokenId);
        bool TryReadBulkCommands(int tokenId, out Dictionary<string, object> results, out DriveBulkReadErrorObject error);
        void RevokeAllBulkReadTokens();

        IDriveRecording GetRecordingObject();
    }
}
