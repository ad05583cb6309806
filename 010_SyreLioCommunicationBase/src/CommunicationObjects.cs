/*
 * Declares the shared value types of the communication layer: error-kind codes, an enum of
 * connection kinds with one bit per transport, narrower enums that reuse its numbers, device-mode
 * and data-access codes, flash sector and file-format codes, and small structs for per-slave error
 * IDs, CAN object data and homing input. It holds no state and runs no code. Every member shared
 * across the connection enums keeps the same number as in SenderTypes, so a cast from one to
 * another keeps its meaning.
 */
using System;
using System.ComponentModel;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace SyreLio.Communication.Base
{
	#region Design Data Members

	#region SenderTypes

	/// <summary>
	/// Types of possible communication
	/// </summary>
	
	public enum ExceptionType
	{
		/// <summary>
		/// The generic error kinds take negative values from -1 down to -10; the API error kinds
		/// below are positive, 1 to 3.
		/// </summary>
		CriticalExceptionLevel = -1,
		NormalExceptionLevel = -2,
		TimeoutExceptionLevel = -3,
		FileBusy = -4,
		DeviceType = -5,
		NullHandle = -6,
        ConnectionFailed = -7,
        NoConnection = -8,
        ArgumentException = -9,
        /// <summary>
        /// Format exception level.
        /// </summary>
        FormatExceptionLevel = -10,


        GMAS_GALLEREX_API_COMMUNICATION_ERROR = 1,
        GMAS_GALLEREX_API_NULL_ARGUMENT_ERROR = 2,
        GMAS_GALLEREX_API_COMMAND_ERROR = 3,

        /// <summary>
        /// MMC_WARNING_LEVEL is the only value above 3, so it cannot be mistaken for a negative
        /// level or an API error code.
        /// </summary>
        MMC_WARNING_LEVEL = 100,
        /// <summary>
        /// These two reuse -1 and -2, so they compare equal to CriticalExceptionLevel and
        /// NormalExceptionLevel; a switch cannot list both names of a pair, and ToString of -1 may
        /// give either name.
        /// </summary>
        MMC_GMAS_ERROR_LEVEL = -1,
        MMC_LIB_ERROR_LEVEL = -2,

    }

	/// <summary>
	/// USB type of connection
	/// </summary>
	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
    public enum SenderTypes
    {
        /// <summary>
        /// Each non-zero member is a distinct power of two (1, 2, 4, up to 4096), so each transport
        /// owns one bit; Offline is 0, with no bit set.
        /// </summary>
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        Offline = 0,
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        IPSinglePeer = 1,
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        IPSingleGw = 2,

        [SyreLio.Core.Base.Enums.EnumItem(true)]
        USBSinglePeer = 4,
        [SyreLio.Core.Base.Enums.EnumItem(false)]
        USBSingleGw = 8,

        [SyreLio.Core.Base.Enums.EnumItem(true)]
        SerialSinglePeer = 16,
        [SyreLio.Core.Base.Enums.EnumItem(false)]
        SerialSingleGw = 32,
        
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        IPMulti = 64,
        [SyreLio.Core.Base.Enums.EnumItem(false)]
        USBMulti = 128,
        [SyreLio.Core.Base.Enums.EnumItem(false)]
        SerialMulti = 256,


        /// <summary>
        /// CAN Communication
        /// </summary>
        [SyreLio.Core.Base.Enums.EnumItem(false)]
        CAN = 512,

        [SyreLio.Core.Base.Enums.EnumItem(true)]
        GMASTCPEtherCAT = 1024,
        /// <summary>
        /// Gmas of communication
        /// </summary>
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        GMASTCPCAN = 2048,

        /// <summary>
        /// Gmas of communication
        /// </summary>
        [SyreLio.Core.Base.Enums.EnumItem(true)]
        GMASTCPCAN_NG = 4096
    }

	/// <summary>
	/// Every member here copies a SenderTypes name and number, so (SenderTypes)value gives the
	/// matching transport, e.g. IPMulti 64 maps to SenderTypes.IPMulti.
	/// </summary>
	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum SenderTypesGMAS
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,        
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		IPMulti = 64
	}

	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum SenderTypesGMASCAN
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		IPMulti = 64
	}
	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum SenderTypesIQHostNetwor
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		GMASTCPCAN = 2048
	}
    [TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum SenderTypesNG
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		IPSinglePeer = 1,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		IPSingleGw = 2,

		[SyreLio.Core.Base.Enums.EnumItem(true)]
		USBSinglePeer = 4,

		[SyreLio.Core.Base.Enums.EnumItem(true)]
		SerialSinglePeer = 16,

		/// <summary>
		/// CAN Communication
		/// </summary>
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		CAN = 512,
	}

	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum SenderTypesNGHostNetwork
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		IPSingleGw = 2,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		GMASTCPCAN_NG = 4096
	}

	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
    public enum SenderTypesSinglIQ
    {
        [SyreLio.Core.Base.Enums.EnumItem(true)]
		Offline = 0,
        [SyreLio.Core.Base.Enums.EnumItem(true)]
		SerialSinglePeer = 16,
		/// <summary>
		/// CAN Communication
		/// </summary>
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		CAN = 512,
    }

	

	/// <summary>
	/// Nc and Nnc have the same numbers, 0 and 1, as in NNC below, so a cast between the two enums
	/// keeps them.
	/// </summary>
	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum NncWithoutVirtualOption
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Nc = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Nnc = 1
	}


	[TypeConverter(typeof(SyreLio.Core.Base.Enums.EnumTypeConverter))]
	public enum NNC
	{
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Nc = 0,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Nnc = 1,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		Vdm = 2,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		SRG = 3,
		[SyreLio.Core.Base.Enums.EnumItem(true)]
		External = 4,
		/// <summary>
		/// TCP and AE carry no EnumItem attribute, unlike the other members.
		/// </summary>
		TCP = 5,
		AE = 6
	}

	#endregion


	/// <summary>
	/// Receive type of USB data streams
	/// </summary>
	public enum DATA_OBJECT_TYPE
	{
		VisibleString = 0,
		Record
	}

	/// <summary>
	/// Access type of pipe sits on top over USB. The low USB bulk transport level 
	/// not neccesseraly exposes such type, and also the low level drivers can work
	/// in more optimla way regarding of this type.
	/// </summary>
	public enum DATA_OBJECT_ACCESS
	{
		/// <summary>
		/// Numbering starts at 1, so SDO_DOWNLOAD is 2, PDO_COMMAND 3 and OS_COMMAND 4; zero, the
		/// value of an unset field, has no name.
		/// </summary>
		SDO_UPLOAD = 1,
		SDO_DOWNLOAD,
		PDO_COMMAND,
		OS_COMMAND
	}


    public enum FLASH_SECTORS
	{
		NOT_CLEAR = 0,
        /// <summary>
        /// The following members count up from here: PERSONALITY 1 through PASSWORD 5.
        /// </summary>
        PERSONALITY,
        FACTORY_PROG,
        USER_PROG,
        PARAMETERS,
		PASSWORD
	}

    /// <summary>
    /// Internal, so visible only inside this assembly; XML is 1 and HPD 2, with 0 meaning no format
    /// set.
    /// </summary>
    internal enum PERSONALITY_FORMAT
    {
        NOT_DEFINED = 0,
        XML,
        HPD
    }

    /// <summary>
    /// Internal like the enum above; XML is 1 and DAT 2, with 0 meaning no format set.
    /// </summary>
    internal enum PARAMETERS_FORMAT
    {
        NOT_DEFINED = 0,
        XML,
        DAT
    }

	#endregion

	#region Feature COMM

	public struct foe_slave_info
	{
		public short sErrorID;	// INT       
		public UInt16 usSlaveID;
	}

	/// <summary>
	/// Copying this struct copies the can_data reference, not the bytes, so the copies share one
	/// array; a default instance has can_data null, and length is a separate field from
	/// can_data.Length.
	/// </summary>
	public struct can_object_data
	{
		public UInt16 cob_id;
		public UInt16 length;
		public byte[] can_data;
	}

	public enum MC_BUFFERED_MODE_ENUM {MC_NULL_BUF_MODE = 0,    // used internally 
													 MC_ABORTING_MODE  = 1,
													 MC_BUFFERED_MODE  = 2,
													 MC_BLENDING_LOW_MODE  = 3,
													 MC_BLENDING_PREVIOUS_MODE  = 4,
													 MC_BLENDING_NEXT_MODE  = 5,
													 MC_BLENDING_HIGH_MODE  = 6,
													 MC_LAST_BUF_MODE  = 7};     // used internally  

	/// <summary>
	/// With no StructLayout attribute the struct has sequential layout, so when marshalled the
	/// fields lie in this declaration order; reordering them changes that layout.
	/// </summary>
	public struct MMC_HOMEDS402_IN {
		public double dbPosition;
		/// <summary>
		/// ComAliasName only records a COM type name for this field; it does not change the field's
		/// type or size.
		/// </summary>
		[System.Runtime.InteropServices.ComAliasName("COMMUNICATESERVERLib.MC_BUFFERED_MODE_ENUM")]
		public MC_BUFFERED_MODE_ENUM eBufferMode;
		public float fAcceleration;
		public float fDistanceLimit;
		public float fTorqueLimit;
		public float fVelocity;
		public byte ucExecute;
		public uint uiHomingMethod;
		public uint uiTimeLimit;
	}

	#endregion

}
