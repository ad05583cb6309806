/*
 * Declares a drive as a flat set of typed read/write values. Most properties carry a DriveCommand
 * attribute naming the drive command behind them, together with the DriveCommandSource that may
 * use it. The command is either a bare mnemonic, a mnemonic with an element index in brackets, or
 * an OV element paired with an OJ object address. The attribute, not the property name, holds the
 * command string, so renaming a property leaves its command unchanged while editing the attribute
 * remaps it. Every attributed member is also marked XmlIgnore; of the unattributed members only
 * the Inputs and Outputs arrays are.
 */
using DraleLix.Drive.EASComponents;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;

namespace SyreLio.Target.Model
{
	/// <summary>
	///   This interface allows the handling of basic (drive related) commands.
	/// </summary>
	public interface IDriveModel
	{
		#region DriveCommands

		[XmlIgnore]
		[Attributes.DriveCommand("JV", DriveCommandSource.All)]
		int JogVelocity
		{
			get;
			set;
		}

		/// <summary>
		/// VelocityError is the only member whose source is DriveCommandSource.Program; every other
		/// command here uses DriveCommandSource.All.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("VE", DriveCommandSource.Program)]
		double VelocityError
		{
			get;
			set;
		}

		[Attributes.DriveCommand("PX", DriveCommandSource.All)]
		[XmlIgnore]
		int MainPosition
		{
			get;
			set;
		}

		[Attributes.DriveCommand("PU", DriveCommandSource.All)]
		[XmlIgnore]
		double MainPositionUU
		{
			get;
			set;
		}

		[Attributes.DriveCommand("VX", DriveCommandSource.All)]
		[XmlIgnore]
		float VelocityOfMainFeedback
		{
			get;
			set;
		}

		[Attributes.DriveCommand("VU", DriveCommandSource.All)]
		[XmlIgnore]
		float VelocityOfMainFeedbackUU
		{
			get;
			set;
		}

		/// <summary>
		/// A bracketed number selects one element of an array command, so MR[1] and MR[2] are two
		/// elements of the same MR command mapped to separate properties of different types, int
		/// and double.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("MR[1]", DriveCommandSource.All)]
		int RepetitiveMode
		{
			get;
			set;
		}

		[Attributes.DriveCommand("MR[2]", DriveCommandSource.All)]
		[XmlIgnore]
		double DwellTime
		{
			get;
			set;
		}

		[Attributes.DriveCommand("PE", DriveCommandSource.All)]
		[XmlIgnore]
		double PositionError
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("IQ", DriveCommandSource.All)]
		float ActiveCurrent
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("ID", DriveCommandSource.All)]
		float ReactiveCurrent
		{
			get;
			set;
		}

		[Attributes.DriveCommand("MF", DriveCommandSource.All)]
		[XmlIgnore]
		long LastDriveFault
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("PS", DriveCommandSource.All)]
		int ProgramStatus
		{
			get;
			set;
		}

		[Attributes.DriveCommand("SR", DriveCommandSource.All)]
		[XmlIgnore]
		int StatusRegister
		{
			get;
			set;
		}

		[Attributes.DriveCommand("AC", DriveCommandSource.All)]
		[XmlIgnore]
		double Acceleration
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("DC", DriveCommandSource.All)]
		double Deceleration
		{
			get;
			set;
		}

		[Attributes.DriveCommand("SD", DriveCommandSource.All)]
		[XmlIgnore]
		double StopDeceleration
		{
			get;
			set;
		}

		[Attributes.DriveCommand("SF", DriveCommandSource.All)]
		[XmlIgnore]
		int SmoothFactor
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SP", DriveCommandSource.All)]
		double PTPProfilerSpeed
		{
			get;
			set;
		}

		[Attributes.DriveCommand("IL[1]", DriveCommandSource.All)]
		[XmlIgnore]
		int IL1
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("IL[2]", DriveCommandSource.All)]
		int IL2
		{
			get;
			set;
		}

		[Attributes.DriveCommand("IL[3]", DriveCommandSource.All)]
		[XmlIgnore]
		int IL3
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("IL[4]", DriveCommandSource.All)]
		int IL4
		{
			get;
			set;
		}

		[Attributes.DriveCommand("IL[5]", DriveCommandSource.All)]
		[XmlIgnore]
		int IL5
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("IL[6]", DriveCommandSource.All)]
		int IL6
		{
			get;
			set;
		}

		[Attributes.DriveCommand("OB[1]", DriveCommandSource.All)]
		[XmlIgnore]
		int OB1
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OB[2]", DriveCommandSource.All)]
		int OB2
		{
			get;
			set;
		}

		[Attributes.DriveCommand("OB[3]", DriveCommandSource.All)]
		[XmlIgnore]
		int OB3
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OB[4]", DriveCommandSource.All)]
		int OB4
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OB[5]", DriveCommandSource.All)]
		int OB5
		{
			get;
			set;
		}

		[Attributes.DriveCommand("OB[6]", DriveCommandSource.All)]
		[XmlIgnore]
		int OB6
		{
			get;
			set;
		}

		/// <summary>
		/// OB elements 7 to 13 have no property; after OB6 the mapped elements jump to 14, 15 and
		/// 16.
		/// </summary>
		[Attributes.DriveCommand("OB[14]", DriveCommandSource.All)]
		[XmlIgnore]
		int OB14
		{
			get;
			set;
		}

		[Attributes.DriveCommand("OB[15]", DriveCommandSource.All)]
		[XmlIgnore]
		int OB15
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OB[16]", DriveCommandSource.All)]
		int OB16
		{
			get;
			set;
		}

		/// <summary>
		/// InputPorts and LastDriveFault are long while OutputPorts is int, so an implementer's
		/// conversion of each reply must fit the declared width.
		/// </summary>
		[Attributes.DriveCommand("IP", DriveCommandSource.All)]
		[XmlIgnore]
		long InputPorts
		{
			get;
			set;
		}

		[Attributes.DriveCommand("OP", DriveCommandSource.All)]
		[XmlIgnore]
		int OutputPorts
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("UM", DriveCommandSource.All)]
		int UnitMode
		{
			get;
			set;
		}

		[Attributes.DriveCommand("CL[1]", DriveCommandSource.All)]
		[XmlIgnore]
		float CurrentLimitParameter1
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("TC", DriveCommandSource.All)]
		float TorqueCommand
		{
			get;
			set;
		}

		/// <summary>
		/// Unlike InputPorts and OutputPorts, Inputs and Outputs are bool arrays with no
		/// DriveCommand attribute, so no command string is attached to them.
		/// </summary>
		[XmlIgnore]
		bool[] Inputs
		{
			get;
			set;
		}

		[XmlIgnore]
		bool[] Outputs
		{
			get;
			set;
		}

		/// <summary>
		/// From here to FreeSocketNumber, members have neither a DriveCommand nor an XmlIgnore
		/// attribute.
		/// </summary>
		int EncCounts
		{
			get;
			set;
		}

		int CountElecRev
		{
			get;
			set;
		}

		bool LinearMotor
		{
			get;
			set;
		}

		DriveHardwareType ProductFamily
		{
			get;
			set;
		}

		double CoefficientZF6
		{
			get;
			set;
		}

		int FreeSocketNumber
		{
			get;
			set;
		}

		[Attributes.DriveCommand("PO", DriveCommandSource.All)]
		[XmlIgnore]
		int PositioningOptions
		{
			get;
			set;
		}

		/// <summary>
		/// SE elements 2 to 7 are floats; element 8, further down as IsStep, is an int, and element
		/// 1 has no property.
		/// </summary>
		[Attributes.DriveCommand("SE[2]", DriveCommandSource.All)]
		[XmlIgnore]
		float AmplitudeHigh
		{
			get;
			set;
		}

		[Attributes.DriveCommand("SE[3]", DriveCommandSource.All)]
		[XmlIgnore]
		float FrequencyHigh
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SE[4]", DriveCommandSource.All)]
		float AmplitudeLow
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SE[5]", DriveCommandSource.All)]
		float FrequencyLow
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SE[6]", DriveCommandSource.All)]
		float OffsetSignal
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SE[7]", DriveCommandSource.All)]
		float SlopeOffset
		{
			get;
			set;
		}

		/// <summary>
		/// Two-string form: an OV array element paired with an OJ address made of a hexadecimal
		/// object index and a bracketed subindex, here 6098 subindex 0. The six homing members,
		/// HighSpeed, LowSpeed and OV2 are the only nine members in this form. OV numbers and
		/// object indices follow no common order: OV[35] pairs with 6098 while OV[39] pairs with
		/// 607C.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("OV[35]", "OJ.6098[0]", DriveCommandSource.All)]
		int HomingMethod
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OV[39]", "OJ.607C[0]", DriveCommandSource.All)]
		int HomingOffset
		{
			get;
			set;
		}

		/// <summary>
		/// HomingAcceleration, HighSpeed and LowSpeed are uint, so they cannot hold a negative
		/// value; HomingOffset and the three homing limits stay int.
		/// </summary>
		[Attributes.DriveCommand("OV[38]", "OJ.609A[0]", DriveCommandSource.All)]
		[XmlIgnore]
		uint HomingAcceleration
		{
			get;
			set;
		}

		/// <summary>
		/// The three homing limits share object index 2020 with subindices 1 to 3, matching OV
		/// elements 55 to 57 in the same order.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("OV[55]", "OJ.2020[1]", DriveCommandSource.All)]
		int HomingTorqueLimitRealValue
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OV[56]", "OJ.2020[2]", DriveCommandSource.All)]
		int HomingTimeLimit
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OV[57]", "OJ.2020[3]", DriveCommandSource.All)]
		int HomingPositionLimit
		{
			get;
			set;
		}

		/// <summary>
		/// HighSpeed and LowSpeed share object index 6099 as subindices 1 and 2 and take the
		/// adjacent OV elements 36 and 37.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("OV[36]", "OJ.6099[1]", DriveCommandSource.All)]
		uint HighSpeed
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("OV[37]", "OJ.6099[2]", DriveCommandSource.All)]
		uint LowSpeed
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("SW", DriveCommandSource.All)]
		int StatusWord
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("MS", DriveCommandSource.All)]
		int MotionStatus
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("DV[2]", DriveCommandSource.All)]
		double VelocityCommand
		{
			get;
			set;
		}

		[Attributes.DriveCommand("SE[8]", DriveCommandSource.All)]
		[XmlIgnore]
		int IsStep
		{
			get;
			set;
		}

		/// <summary>
		/// HT elements 1 to 3 map in order to the standstill, constant-speed and accelerating
		/// values.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("HT[1]",
								 DriveCommandSource.All)]
		float HoldingTorqueInStandStill
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("HT[2]", DriveCommandSource.All)]
		float TorqueWhileInConstantSpeed
		{
			get;
			set;
		}

		[Attributes.DriveCommand("HT[3]", DriveCommandSource.All)]
		[XmlIgnore]
		float TorqueWhileAccelerating
		{
			get;
			set;
		}

		/// <summary>
		/// Only FF elements 1 and 5 are mapped, both as floats.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("FF[1]",
								 DriveCommandSource.All)]
		float AccelerationCurrentFeedForward
		{
			get;
			set;
		}

		[Attributes.DriveCommand("FF[5]", DriveCommandSource.All)]
		[XmlIgnore]
		float VelocityCurrentFeedForward
		{
			get;
			set;
		}

		[XmlIgnore]
		[Attributes.DriveCommand("PL[1]", DriveCommandSource.All)]
		float PL1
		{
			get;
			set;
		}

		[Attributes.DriveCommand("TS", DriveCommandSource.All)]
		[XmlIgnore]
		int SamplingTime
		{
			get;
			set;
		}

		/// <summary>
		/// OV2 keeps its command-derived name; it maps to OV element 2 and object 6061 subindex 0.
		/// </summary>
		[XmlIgnore]
		[Attributes.DriveCommand("OV[2]", "OJ.6061[0]", DriveCommandSource.All)]
		int OV2
		{
			get;
			set;
		}

		/// <summary>
		/// FieldbusState and SineMode each map to one element of a larger array command, WI element
		/// 30 and WS element 75.
		/// </summary>
		[Attributes.DriveCommand("WI[30]", DriveCommandSource.All)]
		[XmlIgnore]
		int FieldbusState
		{
			get;
			set;
		}

		[Attributes.DriveCommand("WS[75]", DriveCommandSource.All)]
		[XmlIgnore]
		int SineMode
		{
			get;
			set;
		}

		#endregion
	}
}
