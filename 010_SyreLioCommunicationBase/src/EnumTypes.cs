using System;
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Communication.Base
{
    #region BaudRate

    /// <summary>
    /// Numeric values equal the rate in kbit/s, so a cast to int gives the rate directly, for
    /// example 500 for KbitPerSecond500.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum BaudRateCAN
    {
        [EnumItem(false)]
        Undefined = 0,
		[EnumItem(true)]
		KbitPerSecond125 = 125,
        [EnumItem(true)]
		KbitPerSecond250 = 250,
        [EnumItem(true)]
		KbitPerSecond500 = 500,
        [EnumItem(true)]
		KbitPerSecond800 = 800,
        [EnumItem(true)]
		KbitPerSecond1000 = 1000
    }


    /// <summary>
    /// Numeric values equal the rate in bit/s, so BitPerSecond115200 casts to 115200.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum BaudRate
    {
        [EnumItem(false)]
        Undefined = 0,
		[EnumItem(true)]
		BitPerSecond4800 = 4800,
        [EnumItem(true)]
		BitPerSecond9600 = 9600,
        [EnumItem(true)]
		BitPerSecond19200 = 19200,
        [EnumItem(true)]
		BitPerSecond38400 = 38400,
        [EnumItem(true)]
		BitPerSecond57600 = 57600,
        [EnumItem(true)]
		BitPerSecond115200 = 115200,
        [EnumItem(true)]
		BitPerSecond230400 = 230400
    }

	/// <summary>
	/// Same values as BaudRate but stops at 57600; casting a higher BaudRate gives a value with no
	/// name here.
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum SimpliQBaudRate
	{
		[EnumItem(false)]
		Undefined = 0,
		[EnumItem(true)]
		BitPerSecond4800 = 4800,
		[EnumItem(true)]
		BitPerSecond9600 = 9600,
		[EnumItem(true)]
		BitPerSecond19200 = 19200,
		[EnumItem(true)]
		BitPerSecond38400 = 38400,
		[EnumItem(true)]
		BitPerSecond57600 = 57600
	}

    #endregion

    #region DOWNLOAD_TYPE

    public enum DOWNLOAD_TYPE
    {
		/// <summary>
		/// Values are not contiguous: DRIVE_FIRMWARE starts at 17 and the implicit members run 18
		/// to 21, so PAL is 22; DOWNLOAD_BOOT at 20 shares its value with FAE_APPLICATION.
		/// </summary>
		DOWNLOAD_UNDEFINED = -1,

		DOWNLOAD_FIRMWARE = 1,
        DOWNLOAD_APPLICATION = 2,

        DOWNLOAD_PARAM_SECTOR_DIRECTLY = 9,
        DOWNLOAD_PROGRAM_SECTOR_DIRECTLY = 10,

		DOWNLOAD_BOOT = 20,

		DRIVE_FIRMWARE = 17,
		FAE_FIRMWARE,
		DRIVE_APPLICATION,
		FAE_APPLICATION,
		DRIVE_BOOT,

		PAL,
		
		/// <summary>
		/// Set explicitly so it does not follow PAL at 23.
		/// </summary>
		ATMEL_FIRMWARE = 25
    }

	#endregion

	#region UPLOAD_TYPE

	public enum UPLOAD_TYPE
	{
		TOC1 = 0,
		PARAM_STRUCT = 1,
		PARAM_DATA = 2,
		USER_PROGRAM = 3
	}

	#endregion

	#region COM_STATE

	public enum COM_STATE
	{
		/// <summary>
		/// Values 65 to 70 are the ASCII codes of 'A' to 'F', so a single response byte can be cast
		/// straight to this enum.
		/// </summary>
		ACK = 65,           // successfull command handling

		NACK = 66,      // unknown command or handling faileture - we can get the reason of status check done after this caommnadn

		Load_Fail = 67,     // status request command in download proces indicates the failure - need to stop the downloading proc.

		FLASH_ERR = 68,     // status request in download proc. indicates that no sense to continue the proc

		Load_State = 69,

		Load_Finish = 70        // status request after Load_Sequence done Load_Finish indicates the the downlaod is over sucessfully
	}

	#endregion

	#region PAL_TYPE

	public enum PAL_TYPE
	{
		/// <summary>
		/// Values are not contiguous; 3 has no name.
		/// </summary>
		Undef = 0,
		SCORE = 1,
		GCONC = 2,
		GCONA = 4,
		GCONE = 5
	}

	#endregion

    #region COMMAND_RESULT

    /// <summary>
    /// Return type of the commands in the Multi Axis Test Tool
    /// </summary>
    public enum COMMAND_RESULT
    {
        /// <summary>
        /// Command success
        /// </summary>
        PROCEED_OK = 0,
        /// <summary>
        /// Command failure
        /// </summary>
        PROCEED_ERROR = -1,
        /// <summary>
        /// Command not proceed
        /// </summary>
        NOT_PROCEED = -2,
        /// <summary>
        /// The names the controller communication returns: success, the controller rejected the
        /// command (it ran and failed), or it failed on the host side (it never ran).
        /// </summary>
        COMMAND_OK = PROCEED_OK,
        OBJECT_RETURNED_ERROR = PROCEED_ERROR,
        LIBRARY_ERROR = NOT_PROCEED
    }

    #endregion

    /// <summary>
    /// Exception Level.
    /// </summary>
    public enum EXCEPTION_LEVEL
    {
        /// <summary>
        /// Critical exception occurred.
        /// </summary>
        CRITICAL_LEVEL = 0,
        /// <summary>
        /// Normal Exception occurred.
        /// </summary>
        NORMAL_LEVEL
    }


    /// <summary>
    /// Return result of a reconnect/connect
    /// </summary>
    public enum RECONNECT_RESULT
    {
        /// <summary>
        /// Success
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// Invalid argument to a function
        /// </summary>
        INVALID_ARGUMENT = -1,
        /// <summary>
        /// Failed to send command
        /// </summary>
        FAIL_ON_COMMAND = -2,
        /// <summary>
        /// Failed to connect
        /// </summary>
        FAIL_ON_CONNECT = -3,
        /// <summary>
        /// There is no handler registered
        /// </summary>
        NO_HANDLER = -4
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CANCards
    {
        [EnumItem(true)]
        Kvaser = 0,
        [EnumItem(false)]
        IXXAT = 1,
        [EnumItem(false)]
        GMAS = 2
    }

    public enum CAN_OP_TYPE
    {
        CAN_SEND = 0,
        CAN_RECEIVE = 1,
        DATA_REPRESENTATION = 2,
        DATA_NOT_READY = 3,
        DEVICE_ERROR = 4
    }

    public enum EcatSlaveNumbers
    {
		/// <summary>
		/// Fixed slave limits for the EtherCAT statistics and FoE download calls.
		/// </summary>
		ETHERCAT_STATISTICSEX_MAX_SLAVES = 76,
		FOE_DOWNLOAD_MAX_SLAVES = 96
    }

    /// <summary>
    /// State values 1, 2, 3, 4 and 8 fit in EcatStateMask (15); the error flag sits in bit 4, so
    /// mask with 15 to get the state and test 16 for the error.
    /// </summary>
    public enum EcatSlaveState
    {
        /// <summary>
        /// EcatStateNotSet.
        /// </summary>
        EcatStateNotSet = 0,
        /// <summary>
        /// EcatStateInit.
        /// </summary>
        EcatStateInit = 1,
        /// <summary>
        /// EcatStatePreop.
        /// </summary>
        EcatStatePreop = 2,
        /// <summary>
        /// EcatStateBoot.
        /// </summary>
        EcatStateBoot = 3,
        /// <summary>
        /// EcatStateSafe.
        /// </summary>
        EcatStateSafe = 4,
        /// <summary>
        /// EcatStateOper.
        /// </summary>
        EcatStateOper = 8,
        /// <summary>
        /// EcatStateMask.
        /// </summary>
        EcatStateMask = 15,
        /// <summary>
        /// EcatStateErrorFlag.
        /// </summary>
        EcatStateErrorFlag = 16,
        /// <summary>
        /// Offline: the slave is not on the bus.
        /// </summary>
        Offline = 32
    }

    /// <summary>
    /// NmtAPI enum
    /// </summary>
    public enum CAN_DEFINITIONS
    {
        /// <summary>
        /// NMT.
        /// </summary>
        NMT = 0,
        /// <summary>
        /// SYNC.
        /// </summary>
        SYNC = 128,
        /// <summary>
        /// TIME_STAMP.
        /// </summary>
        TIME_STAMP = 256,
        /// <summary>
        /// EMERGENCY.
        /// </summary>
        EMERGENCY = 128,
        /// <summary>
        /// PDO1_tx.
        /// </summary>
        PDO1_tx = 384,
        /// <summary>
        /// PDO1_rx.
        /// </summary>
        PDO1_rx = 512,
        /// <summary>
        /// PDO2_tx.
        /// </summary>
        PDO2_tx = 640,
        /// <summary>
        /// PDO2_rx.
        /// </summary>
        PDO2_rx = 768,
        /// <summary>
        /// PDO3_tx.
        /// </summary>
        PDO3_tx = 896,
        /// <summary>
        /// PDO3_rx.
        /// </summary>
        PDO3_rx = 1024,
        /// <summary>
        /// PDO4_tx.
        /// </summary>
        PDO4_tx = 1152,
        /// <summary>
        /// PDO4_rx.
        /// </summary>
        PDO4_rx = 1280,
        /// <summary>
        /// SDO_tx.
        /// </summary>
        SDO_tx = 1408,
        /// <summary>
        /// SDO_rx.
        /// </summary>
        SDO_rx = 1536
    }

    /// <summary>
    /// Type of EtherCAT slave diagnostic state.
    /// </summary>
    public enum EcatSlaveDiagnosticState
    {
        /// <summary>
        /// no error.
        /// </summary>
        EcatSlaveDiagnosticStateNoError             = 0,
        /// <summary>
        /// Slave OFF line.
        /// </summary>
        EcatSlaveDiagnosticStateOffLine             = 0x0001,
        /// <summary>
        /// Error ECAT state.
        /// </summary>
        EcatSlaveDiagnosticStateErrorEcatState      = 0x0002,
        /// <summary>
        /// Slave not configured.
        /// </summary>
        EcatSlaveDiagnosticStateNotConfigured       = 0x0004,
        /// <summary>
        /// wrong Slave configurationt.
        /// </summary>
        EcatSlaveDiagnosticStateWrongConfiguration  = 0x0008,
        /// <summary>
        /// initialization.
        /// </summary>
        EcatSlaveDiagnosticStateInitCmdError        = 0x0010,
        /// <summary>
        /// MailboxInit.
        /// </summary>
        EcatSlaveDiagnosticStateMailboxInitCmdError = 0x0020
    }

    /// <summary>
    /// Type of EtherCAT-Master States
    /// </summary>
    public enum EcatMasterDiagnosticState
    {
        /// <summary>
        /// Bit flags; a single value can carry several conditions at once, so test each bit instead
        /// of comparing for equality.
        /// </summary>
        EcatMasterDiagnosticStateNoError            = 0,        
        EcatMasterDiagnosticStateUpdated            = 0x0001,   
        EcatMasterDiagnosticStateSendReceiveError   = 0x0002,    
        EcatMasterDiagnosticStateParseError         = 0x0004,
        EcatMasterDiagnosticStateLinkDown           = 0x0008,
        EcatMasterDiagnosticStateWrongConfiguration = 0x0010,
        EcatMasterDiagnosticStateS2STimeout         = 0x0020,
        EcatMasterDiagnosticStateDefaultDataWasSet  = 0x0040,
        EcatMasterDiagnosticStateWatchDogTimeOut    = 0x0080      
    }
}
