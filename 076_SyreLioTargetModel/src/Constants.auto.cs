/*
 * Holds shared value types for the target model: three event-handler delegate signatures and enums
 * for motor kind, parameter-group origin, a four-state flag, target device kind and cycle-time
 * divider. TargetType and TimeDivider are bound to EnumTypeConverter and carry EnumItem attributes
 * with the text it shows, though only the first fourteen TargetType members have one. Every enum
 * here except ParametersGroupType assigns explicit numbers. In MotorTypeEnum the numbers do not
 * follow declaration order, and in TimeDivider the member names do not equal the numbers. Stored
 * numbers must therefore be matched against these declarations, not against member order or names.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Target.Model
{
	public delegate void MotionParametersChangeHandler(object sender, MotionParametersEventArgs eventArgs);

	/// <summary>
	/// Numbers follow neither declaration order nor a rotary/linear split: (MotorTypeEnum)0 is
	/// RotaryBrushless and 1 is RotaryBrush, and 5 has no member, so casting 5 yields an unnamed
	/// MotorTypeEnum value.
	/// </summary>
	public enum MotorTypeEnum
	{
		RotaryBrush = 1,
		RotaryStepper = 4,
		RotaryBrushless = 0,
		LinearDC = 3,
		LinearStepper = 6,
		LinearBrushless = 2,
		BrushlessTubular = 7,
		Synchronous = 8
	}

	public delegate void ParameterUpdated(object sender, ParameterChangedEventArgs args);

	public enum ParametersGroupType
	{
		/// <summary>
		/// Numbers are implicit, Global 0 through GmasPersonality 5, so inserting a member
		/// renumbers every member after it.
		/// </summary>
		Global,
		Axis,
		Vector,
		DriveObject,
		// Where the controller configurator found a parameter: the target's extra parameters
		// or the controller personality.
		ExtraParameters,
		GmasPersonality
	}

	/// <summary>
	/// Explicit values 0 to 3; ROff is 0 and is therefore what a default-initialised RrFlag holds.
	/// </summary>
	public enum RrFlag
	{
		ROff = 0,
		RWait = 1,
		REnd = 2,
		RProgress = 3
	}

	public delegate void TargetSelectionChangeHandler(object sender, TargetSelectionEventArgs eventArgs);

	/// <summary>
	/// The numeric values are explicit and gap-free from 0 to 82, so append new types at the end
	/// instead of renumbering. The EnumItem text is the display name shown through
	/// EnumTypeConverter.
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum TargetType
	{
		[EnumItem("SimplIQ Drive", true, "SimplIQ Family Drive.")]
		DriveSimpleIQ = 0,
		[EnumItem("Gold Drive", true, "NG Family Drive.")]
		DriveNG = 1,
		[EnumItem("Platinum Drive", true, "Platinum Family Drive.")]
		DrivePlatinum = 2,
		[EnumItem("Gold Maestro EtherCAT", true, "Multi-Axis Motion Controller.")]
		GMAS = 3,
		[EnumItem("Gold Maestro CAN", true, "Multi-Axis Motion Controller.")]
		GMASCAN = 4,
		[EnumItem("SimplIQ Drive Maestro Network", true, "SimplIQ Family Drive on Maestro.")]
		DriveSimpleIQGMASNetwork = 5,
		[EnumItem("Gold Drive Maestro Network", true, "NG Family Drive on Maestro.")]
		DriveNGGMASNetwork = 6,
		[EnumItem("Gold Drive Maestro Gateway", true, "NG Family2 Drive.")]
		DriveNGGMASHost = 7,
		[EnumItem("SimplIQ Drive Maestro Gateway", true, "SimplIQ Family Drive on Maestro.")]
		DriveSimpleIQGMASHost = 8,
		[EnumItem("Group", true, "Group.")]
		Group = 9,
		[EnumItem("GroupReference", true, "GroupReference.")]
		GroupReference = 10,
		[EnumItem("IO Device Maestro Network", true, "IO Family Drive on Maestro.")]
		DriveIOGMASNetwork = 11,
		[EnumItem("Platinum Maestro EtherCAT", true, "Multi-Axis Motion Controller.")]
		PMAS = 12,
		[EnumItem("Platinum Maestro CAN", true, "Multi-Axis Motion Controller.")]
		PMASCAN = 13,
		/// <summary>
		/// From RTN (14) on, members have no EnumItem attribute; numbering stays explicit and
		/// unbroken through MaestroADC at 95, so a type appended at the end would take 96.
		/// </summary>
		RTN = 14,
		EASEthernet = 15,
		NetworkGatewayEthernet = 16,
		NetworkGatewayXGW = 17,
		Bus = 18,
		Gib = 19,
		MULTI_AXIS_BOARD = 20,
		MULTI_AXIS_BOARD_OVER_ECAT = 21,
		EASSingleAxis = 22,
		EASMultiAxis = 23,
		Maestro_ALM = 24,
		Maestro_CAN = 25,
		Maestro_CAN_ALM = 26,
		Maestro_MB = 27,
		GMAS_Network = 28,
		GMAS_KOMBI = 29,
		GMAS_IO = 30,
		GMAS_CAN = 31,
		GMAS_Serial = 32,
		GMAS_COE = 33,
		Pdmm = 34,
		PiccoloNetwork = 35,
		Piccolo = 36,
		CanOpenNetworkDevice = 37,
		ModbusNetworkDevice = 38,
		x32 = 39,
		ix32 = 40,
		x128 = 41,
		ix128 = 42,
		SerialInterpreter = 43,
		MonitoringInterpreter = 44,
		IntegratorIntegrator = 45,
		LocalIAIntegrator = 46,
		NanommcIntegrator = 47,
		NanommcGMAS = 48,
		SingleAxis = 49,
		GMASNetwork = 50,
		RmhRedundencyMotorHandling = 51,
		EASComponents = 52,
		EASPIDLoop = 53,
		GallerexDrive = 54,
		Etherviser = 55,
		Unknown = 56,
		Adapter = 57,
		VirtualAdapter = 58,
		VirtualDemoSystem = 59,
		VirtualGmas = 60,
		MaxelGmas = 61,
		MpMotionViriualAxisGmas = 62,
		GMAS_GroupGantry = 63,
		Smarteye = 64,
		GMAS_EthercatStack = 65,
		GMAS_CanStack = 66,
		DriveController = 67,
		DualChannelDriveController = 68,
		GMASDrive = 69,
		GMASMicroDrive = 70,
		GMASSlimDrive = 71,
		MERCURY = 72,
		SoftMotion = 73,
		Drive_ECAT = 74,
		Drive_SYNQNET = 75,
		EASSERVO_SIMPLIQ_DRIVE = 76,
		GMAS_SIMPLIQ_DRIVE = 77,
		EASSERVO_DIRECT_SERVO_MASTER = 78,
		MAESTRO_DIRECT_BACK_PANNEL = 79,
		GMAS_MICRO_SIMPLIQ_DRIVE = 80,
		SimulatedTarget = 81,
		ComplexSimulatedTarget = 82,
		SAFETY_SERVER = 83,
		EASCamRT = 84,
		EASCamRTCore = 85,
		GenericScriptTarget = 86,
		TCP_IPTarget = 87,
		Velocity = 88,
		Current = 89,
		UvwAnalyzer = 90,
		Hse = 91,
		MAC = 92,
		MicroMac = 93,
		MaestroGPIO = 94,
		MaestroADC = 95
	}

	/// <summary>
	/// The number is a step, not the divisor: steps 1 to 4 display 2 raised to the step (Divider4
	/// holds 2 and shows "4", Divider8 holds 3 and shows "8"), step 0 displays "0", and Divider1
	/// holds 1 but shows "2".
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum TimeDivider
	{
		[EnumItem("0", true, "0")]
		Divider0 = 0,
		[EnumItem("2", true, "2")]
		Divider1 = 1,
		[EnumItem("4", true, "4")]
		Divider4 = 2,
		[EnumItem("8", true, "8")]
		Divider8 = 3,
		[EnumItem("16", true, "16")]
		Divider16 = 4
	}
}
