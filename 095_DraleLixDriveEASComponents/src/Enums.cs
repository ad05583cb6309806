namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Transport used to reach a drive. ComCan is the name the configuration screens use for CAN.
    /// </summary>
    public enum CommunicationType
    {
        UDP,
        TCP,
        RS232,
        USB,
        CAN,
        ComCan = CAN
    }

    /// <summary>
    /// Result of a binary read whose size is announced by a header.
    /// </summary>
    public enum ErrorType
    {
        AllOk,
        NoError = AllOk,
        CommandError,
        Timeout,
        Total_size_mismatch_during_read
    }

    /// <summary>
    /// Library-side error codes. Each name with a "LibraryErrorCodes_" resource gets its text from
    /// LibraryErrorDescriptions. 5 is the code every worker reads as "the link failed", 8 marks
    /// bad input and 11 a refused connection (the IP transport passes these numbers directly);
    /// the bulk readers take 7 for a refused command of a set and 106 for no free set.
    /// </summary>
    public enum LibraryErrorCodes
    {
        NoLibError = 0,
        GeneralError = 1,
        EmptyCommand = 2,
        WrongInput = 3,
        NoConnection = 4,
        TimeoutError = 5,
        SocketException = 6,
        BadCommand = 7,
        InvalidInputParameters = 8,
        ResponseFormatException = 9,
        ObjectDisposedException = 10,
        ConnectionErrors = 11,
        ConnectionError = 12,
        UnknownDriveError = 13,
        WrongDriveState = 14,
        DriveInBootMode = 15,
        NoCallbacks = 16,
        CompilerFolderNotValid = 18,
        CompilePersonalityFileNotFound = 19,
        CompileProgramNotValid = 20,
        CompileImagePathNotValid = 21,
        NotOpen = 22,
        SocketError = 23,
        InternalError = 24,
        General_Driver_NotConnected = 25,
        CONNECT_BadCANCommunicationInfo = 26,
        DeviceAlreadyConnected = 27,
        CommandReceive = 28,
        BadConversion = 29,
        BulkReadCouldntFindEmptySlot = 106
    }

    /// <summary>
    /// Drive-side error code markers set by the library itself. They are not positive, so
    /// DriveErrorObject.GetRelevantDescription reports the library fields that go with them.
    /// </summary>
    public static class DriveErrorCodes
    {
        /// <summary>The reply could not be read as an error number.</summary>
        public const int NotDigitsErr = -2;
    }

    public static class LibraryErrorCodesExtensions
    {
        /// <summary>
        /// The resource text of the code, or its name when there is none.
        /// </summary>
        public static string GetDescription(this LibraryErrorCodes code)
        {
            return EnumHelper.GetDescription(code) ?? code.ToString();
        }
    }

    /// <summary>
    /// Drive hardware families. SimpleIQ is another spelling of SimplIQ; the amplifier names are
    /// the product names of the Gold (Silver amplifier, Drive) and SimplIQ (Gold amplifier)
    /// families; EasMotionStudio, Platinum and Titan those of PlatDrive; PrimaryBus that of ZF.
    /// </summary>
    public enum DriveHardwareType
    {
        Unknown,
        Gold,
        SilverAmplifier = Gold,
        Drive = Gold,
        SimplIQ,
        SimpleIQ = SimplIQ,
        GoldAmplifier = SimplIQ,
        PlatDrive,
        Platinum = PlatDrive,
        Titan = PlatDrive,
        EasMotionStudio = PlatDrive,
        NG_IQ_GCON,
        Copley,
        ZF,
        PrimaryBus = ZF,
        Maestro
    }

    /// <summary>
    /// The one-letter answers of a SimplIQ drive to an S-record line of a firmware download.
    /// </summary>
    public enum SimpliqDownloadFirmwareAck
    {
        ACK,
        NACK,
        Load_Fail,
        FLASH_ERR,
        Load_State,
        Load_Finish
    }

    /// <summary>
    /// Flash sectors a SimplIQ firmware image is written to.
    /// </summary>
    public enum SimplIQFlash_Sectors
    {
        NOT_CLEAR,
        PERSONALITY,
        FACTORY_PROG,
        PASSWORD
    }

    /// <summary>
    /// Device status word (AA[1]) of a Gold drive: bit 0 communication processor in boot, bit 1 its
    /// firmware running, bit 2 DSP undefined, bit 3 DSP firmware running (10 is normal running).
    /// </summary>
    public enum DEVICE_STATUS : uint
    {
        ATML_BOOT = 0x1,
        ATML_FIRMWARE_DSP_UNDEFINED = 0x2 | 0x4,
        ATML_FIRMWARE_DSP_FIRMWARE = 0x2 | 0x8
    }

    /// <summary>
    /// The drive's answer to one binary download packet.
    /// </summary>
    public enum SendDataResponseCode
    {
        DOWNLOAD_RESPONSE_NONE,
        DOWNLOAD_RESPONSE_ACK,
        DOWNLOAD_RESPONSE_ACK_DATA,
        DOWNLOAD_RESPONSE_ACK_CMPL,
        DOWNLOAD_RESPONSE_NACK
    }

    /// <summary>
    /// Memory areas a PlatDrive upload command reads from.
    /// </summary>
    public enum TitanUploadTypes
    {
        TOCAndPersonality = 0
    }
}

namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// What an upload or download model does.
    /// </summary>
    public enum OPERATION_TYPE
    {
        UPLOAD_PERSONALITY,
        UPLOAD_FIRMWARE = UPLOAD_PERSONALITY,
        UPLOAD_TXT_PARAMS,
        UPLOAD_BIN_PARAMS,
        UPLOAD_BINARY_PARAMS = UPLOAD_BIN_PARAMS,
        UPLOAD_PROGRAM,
        DOWNLOAD_FW,
        DOWNLOAD_FIRMWARE = DOWNLOAD_FW,
        DOWNLOAD_TXT_PARAMS,
        DOWNLOAD_BIN_PARAMS,
        DOWNLOAD_BINARY_PARAMS = DOWNLOAD_BIN_PARAMS,
        DOWNLOAD_PROGRAM,
        DownloadToTargetFile = DOWNLOAD_PROGRAM,
        DOWNLOAD_PAL,
        OT_UPLOAD_WITHOUT_XML_TEMPLATE
    }

    /// <summary>
    /// State of an upload or download. Each of the five states raises its own model event; the
    /// other names are the spellings the screens use for the same states.
    /// </summary>
    public enum OPERATION_STATUS
    {
        STARTED,
        INITIALIZE = STARTED,
        Message = STARTED,
        PROGRESSED,
        RUNNING = PROGRESSED,
        Progress = PROGRESSED,
        OPERATION_PROGRESS = PROGRESSED,
        OS_IN_PROCESS = PROGRESSED,
        FINISHED,
        Success = FINISHED,
        SUCCESS = FINISHED,
        OPERATION_FINISH = FINISHED,
        OS_SUCCESS = FINISHED,
        FAILED,
        Fail = FAILED,
        Failed = FAILED,
        FAILURE = FAILED,
        OPERATION_FAIL = FAILED,
        STATUS_FAILED = FAILED,
        CANCELED,
        Cancel = CANCELED,
        CANCEL = CANCELED,
        STATUS_CANCELED = CANCELED
    }

    /// <summary>
    /// How one array is treated by a text upload. The screens' names map onto the three kinds.
    /// </summary>
    public enum ArrayFilterType
    {
        FullUpload,
        PartialUpload,
        DoNotUpload,
        NoArrays = DoNotUpload,
        PullOut = DoNotUpload,
        Partial = DoNotUpload,
        SelectedArrays = PartialUpload,
        Range = PartialUpload,
        Array = PartialUpload
    }

    /// <summary>
    /// Whether the communication parameters (PP, AA) of a text file are downloaded.
    /// </summary>
    public enum DownloadComTxtParamsType
    {
        True,
        DoNotReatin,
        False = DoNotReatin
    }

    /// <summary>
    /// Kind of image sent by a binary (DL packet) download.
    /// </summary>
    public enum INTERNAL_DOWNLOAD_TYPE : ushort
    {
        DRIVE_BOOT = 0,
        DOWNLOAD_BOOT = DRIVE_BOOT,
        DRIVE_FIRMWARE = 1,
        ATMEL_FIRMWARE = 2,
        FAE_FIRMWARE = 3,
        PAL = 4,
        DRIVE_APPLICATION = 5,
        DOWNLOAD_PROGRAM_SECTOR_DIRECTLY = 6
    }

    /// <summary>
    /// Library codes the upload workers compare with IDriveErrorObject.LibraryErrorCode.
    /// </summary>
    public enum LibraryErrorCode
    {
        CommunicationFailure = LibraryErrorCodes.TimeoutError
    }
}
