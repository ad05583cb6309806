using System.Net;

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    /// <summary>
    /// Where a drive sits on a CAN bus and through which board it is reached.
    /// </summary>
    public interface ICANNodeInfo
    {
        ushort CANNodeID { get; }
        CANNodeType CANNodeType { get; }
        CANBoardManufacturer Manufacturer { get; }
        uint CANBusID { get; }
        string CANBoardBaudRate { get; }
        IPAddress CANBoardIP { get; }
        IPAddress CANBoardIPHost { get; }
        string CANNodeAxisName { get; set; }
    }

    /// <summary>
    /// Drive family on a CAN node; Simpliq and NonSimpliQ are the configuration screens' names.
    /// </summary>
    public enum CANNodeType
    {
        Default,
        GallerexGold,
        NonSimpliQ = GallerexGold,
        GallerexSimplIQ,
        Simpliq = GallerexSimplIQ
    }

    /// <summary>
    /// Board that carries the CAN bus: a Kvaser card or a motion controller (GMAS) reached over IP.
    /// </summary>
    public enum CANBoardManufacturer
    {
        Kvaser,
        GMAS
    }

    /// <summary>
    /// CANopen function codes (bits 7-10 of the COB-ID). "_tx" is sent by the drive, "_rx" received
    /// by it; EMCY frames share the SYNC code.
    /// </summary>
    public enum CANFunctionCode : ushort
    {
        NMT = 0x000,
        NONE = NMT,
        SYNC = 0x080,
        PDO1_tx = 0x180,
        PDO1_rx = 0x200,
        PDO2_tx = 0x280,
        PDO2_rx = 0x300,
        PDO3_tx = 0x380,
        PDO3_rx = 0x400,
        PDO4_tx = 0x480,
        PDO4_rx = 0x500,
        SDO_tx = 0x580,
        SDO_rx = 0x600
    }

    /// <summary>
    /// CANopen NMT command specifiers.
    /// </summary>
    public enum NMTCommandSpecifier : byte
    {
        StartRemoteNode = 0x01,
        StopRemoteNode = 0x02,
        EnterPreOperational = 0x80,
        ResetNode = 0x81,
        ResetCommunication = 0x82
    }

    public enum EXCEPTION_LEVEL
    {
        NORMAL_LEVEL,
        CRITICAL_LEVEL
    }

    public enum CAN_OP_TYPE
    {
        CAN_RECEIVE
    }

    /// <summary>
    /// How a drive command travels over CAN: an SDO read or write, a PDO2 exchange, or the OS
    /// (command interpreter) objects.
    /// </summary>
    public enum DATA_OBJECT_ACCESS
    {
        OS_COMMAND,
        SDO_UPLOAD,
        SDO_DOWNLOAD,
        PDO_COMMAND
    }

    public enum DATA_OBJECT_TYPE
    {
        VisibleString,
        Record
    }

    /// <summary>
    /// Library error codes raised by the CAN buses.
    /// </summary>
    public enum DRIVE_ERROR_CODE
    {
        CANBus = 100
    }
}
