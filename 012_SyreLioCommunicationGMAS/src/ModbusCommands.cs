/*
 * Defines the numeric command codes for GMAS operations and the callback signature that receives
 * an operation's result parameters.
 */
namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// Each member has an explicit value, and the values run from 0 through 91 with no gaps or
    /// repeats. Adding or moving a member therefore does not renumber the others, and a command
    /// kept in integer form keeps its meaning only while these numbers stay fixed.
    /// </summary>
    public enum GMASCommands
    {
        /// <summary>
        /// Because this member is 0, it is what default(GMASCommands) and an unassigned field of
        /// this enum read as.
        /// </summary>
        NoCommand = 0,
        InitConnection = 1,
        CloseConnection = 2,
        ImportResources = 3,
        ExportResources = 4,
        GetVersion = 5,
        GetAxisByName = 6,
        ReadActualPosition = 7,
        Power = 8,
        BeginRecording = 9,
        MoveAbsolute = 10,
        ReadStatus = 11,
        SetServerIP = 12,
        SetVerPath = 13,
        DownloadVersion = 14,
        ReadRecStatus = 15,
        UploadDataHeader = 16,
        UploadData = 17,
        GetVectorByName = 18,
        StopRecording = 19,
        NetworkInfo = 20,
        ResetMultiAxis = 21,
        GlobalReadBool = 22,
        ReadDownloadVersionStatus = 23,
        ReceiveCANRawData = 24,
        SendCANRawData = 25,
        GetAxisByCanId = 26,
        SendAndReceiveCANRawData = 27,

        /// <summary>
        /// The motion and group commands continue the same sequence from 28, with no gap after
        /// SendAndReceiveCANRawData.
        /// </summary>
        MoveRelative = 28,
        MoveLinearAbsolute = 29,
        MoveLinearRelative = 30,
        MoveCircularAbsolute = 31,
        MoveAdditive = 32,
        MoveVelocity = 33,
        Home = 34,
        Stop = 35,
        ChngOpMode = 36,
        SetOverride = 37,
        GroupSetOverride = 38,
        ReadParameter = 39,
        GroupReadStatus = 40,
        Reset = 41,
        GroupReset = 42,
        CmdStatus = 43,
        ReadBoolParameter = 44,
        Halt = 45,
        GetFbDepth = 46,
        GroupEnable = 47,
        GroupDisable = 48,
        SetKinTransform = 49,
        MoveContinuous = 50,
        HomeDS402 = 51,
        GroupStop = 52,
        EnableEthercatConfigMode = 53,
        DisableEthercatConfigMode = 54,
        IsEthercatConfigMode = 55,
        ChangeToPreOPMode = 56,
        ChangeToOperationMode = 57,
        GetGMASOperationMode = 58,
        ReadAxisError = 59,
        ModbusStartServer = 60,
        ModbusStopServer  = 61,
        ModbusServerRunning = 62,
        ReadActualVelocity = 63,
        ReadActualTorque = 64,
        MoveAbsoluteRepetitive = 65,
        MoveRelativeRepetitive = 66,
        GetEthercatCommStatistics = 67, 
        GetFOEStatus = 68,
        DownloadFOE = 69,
        IECCtrl = 70,
        WriteParameter = 71,
        WriteBoolParameter = 72,
        PathSelect = 73,
        MovePath = 74,
        PathUnselect = 75,
        GroupWriteParameter = 76,
        GroupWriteBoolParameter = 77,
        SendSdo = 78,
        SaveParams = 79,
        LoadParams = 80,
        GetEthercatCommDiagnostic = 81,
        ResetCommStatistics = 82,
        ResetCommDiagnostics = 83,
        GlobalReadReal = 84,
        GlobalWriteBool = 85,
        GlobalWriteReal = 86,
        GroupReadParameter = 87,
        GroupReadBoolParameter = 88,
        LinkAxis = 89,
        UnLinkAxis = 90,
        GetVersionEx = 91
    }

    /// <summary>
    /// A handler receives one GMASOperationCallbackParams object. Because this is a delegate type,
    /// several handlers can be combined, and each is called in turn.
    /// </summary>
    public delegate void GMASOperationCallback(GMASOperationCallbackParams param);
}
