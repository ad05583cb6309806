/*
 * Works out a drive's commutation and feedback direction settings from sample arrays recorded
 * during a positive and a negative rotation run. It also backs up and restores the drive
 * parameters it changes. Callers fill the public arrays and snapshot parameters with
 * InitHoldParamsBackup and InitCommutationParamsBackup, then write test values with InitParams.
 * ApplySocketAndMotorDirection sets socket directions, reconciles the pole pair count and sets
 * ChangeComSocketDir and PolePairPerRev, which the analog and absolute methods read later.
 * Unbalanced runs call a FindBrushlessCommutation method twice: first with sendparams false to
 * store an offset, then with sendparams and isunbalanced true to correct against it.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A;
using System;
using System.Collections.Generic;
namespace SyreLio.Tuner.Model.Commutation
{
	/// <summary>
	/// State written by one method and read by another lives in instance fields, so all calls of
	/// one calibration run share one instance.
	/// </summary>
	public class CommutationModel : BaseLoopModel
	{
		/// <summary>
		/// Signature matches ShowPolePairsMessge.
		/// </summary>
		private delegate bool BoolDelegate(int ca19, int identifiedPolePairsNumber, out bool polePairsUpdated);
		private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(CommutationModel));
		/// <summary>
		/// Every loop here reads this many samples from each experiment array, so each array must
		/// hold at least this many; index 1999 below is its last slot.
		/// </summary>
		public const int ExperimentCapacity = 2000;
		/// <summary>
		/// Positive and negative arrays are paired by sample index. The field angle arrays are
		/// changed in place by ApplySocketAndMotorDirection when SwapUserDirection is set.
		/// </summary>
		public double[] FieldAnglePositiveRotationData;
		public double[] HallSensorPositiveRotationData;
		public double[] SinCosAtan2PositiveRotationData;
		public double[] PositionPositiveRotationData;
		/// <summary>
		/// Changed in place by ApplyHiperfaceSignalsCorrelation and PreparePositiveGurleyData.
		/// </summary>
		public double[] AbsolutePositionPositiveRotationData;
		/// <summary>
		/// PreparePositiveGurleyData needs every sample within 0.0001 of 1.0.
		/// </summary>
		public double[] GurleyDataValidPositive;
		/// <summary>
		/// For each socket, only the first and last negative rotation samples decide its direction;
		/// the first socket's positive data feeds pole pair identification.
		/// </summary>
		public double[] Socket1PositiveRotationData;
		public double[] Socket2PositiveRotationData;
		public double[] Socket3PositiveRotationData;
		public double[] Socket4PositiveRotationData;
		public double[] FieldAngleNegativeRotationData;
		public double[] HallSensorNegativeRotationData;
		public double[] SinCosAtan2NegativeRotationData;
		public double[] PositionNegativeRotationData;
		public double[] AbsolutePositionNegativeRotationData;
		public double[] GurleyDataValidNegative;
		public double[] Socket1NegativeRotationData;
		public double[] Socket2NegativeRotationData;
		public double[] Socket3NegativeRotationData;
		public double[] Socket4NegativeRotationData;
		/// <summary>
		/// Indexed in the order of the list GetSockets returns; ApplyDcSocketAndMotorDirection
		/// compares entries at the same position.
		/// </summary>
		public List<int> SocketValBeforeExp;
		public List<int> SocketValAfterExp;
		public const int CurrentStepSize = 200;
		/// <summary>
		/// Set in the constructor as a fraction: a CurrentLevel setting of 50 gives 0.5.
		/// </summary>
		public double AutoPhasingCurrentLevel
		{
			get;
			set;
		}
		/// <summary>
		/// Passed to the external routines as the angle scale; field angles are mirrored as 512
		/// minus the value.
		/// </summary>
		private const int Def360Degree = 512;
		private const int Def90Degree = 128;
		public int ExperimentalDisplacement
		{
			get;
			set;
		}
		public int ExperimentalVelocity
		{
			get;
			set;
		}
		/// <summary>
		/// Read from the current settings when the object is built and refreshed on each settings
		/// save; CalculateUnbalancedCommOffset uses its reciprocal.
		/// </summary>
		private double currentlevelratio = SyreLio.Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.CurrentRatio;
		private bool _swapUserDirection = false;
		/// <summary>
		/// When true, socket direction decisions are inverted, CA[25] is toggled and
		/// FindHallsOnlyCorrelation uses the negative rotation data.
		/// </summary>
		public bool SwapUserDirection
		{
			get
			{
				return this._swapUserDirection;
			}
			set
			{
				this._swapUserDirection = value;
			}
		}
		public override SyreLio.Target.Model.TargetDevices.SingleAxisTargetModel TargetModel
		{
			get
			{
				return base._targetModel;
			}
			set
			{
				// Both backups are rebound to the new target and emptied, so neither holds values
				// read from a previous drive.
				base.TargetModel = value;
				this.CommutationParamsBackup.Target = value;
				this.CommutationParamsBackup.Clear();
				this.HoldParamsBackup.Target = value;
				this.HoldParamsBackup.Clear();
			}
		}
		/// <summary>
		/// Set to true only by ShowPolePairsMessge when the user picks neither pole pair option;
		/// nothing here resets it.
		/// </summary>
		public bool IsCanceled
		{
			get;
			set;
		}
		/// <summary>
		/// Set from CA[19] or from the identified count during ApplySocketAndMotorDirection and
		/// ShowPolePairsMessge; FindBrushlessCommutationAbsoluteSerial requires it to be at least
		/// 1.
		/// </summary>
		public int PolePairPerRev
		{
			get;
			set;
		}
		/// <summary>
		/// Offset stored by the first pass (sendparams false) of an unbalanced run; the second pass
		/// corrects against it, and the digital hall method may move it by 85.
		/// </summary>
		private int UnbalancedFirstCommOffset;
		/// <summary>
		/// Reset to 0 at the start of each ApplySocketAndMotorDirection call and set to 1 when the
		/// first socket's direction is flipped; FindBrushlessCommutationAnalogHalls then reverses
		/// the sin/cos data.
		/// </summary>
		private int ChangeComSocketDir;
		/// <summary>
		/// Chooses the branch in FindBitsNumber and the log label in the analog and absolute
		/// methods.
		/// </summary>
		private SyreLio.Tuner.Model.Feedback.SensorID _commutationSensorID;
		public SyreLio.Tuner.Model.Feedback.SensorID CommutationSensorID
		{
			get
			{
				return this._commutationSensorID;
			}
			set
			{
				this._commutationSensorID = value;
			}
		}
		/// <summary>
		/// Returns true for exactly the thirteen listed sensor IDs and false for every other value.
		/// </summary>
		public static bool IsAbsoluteSensor(SyreLio.Tuner.Model.Feedback.SensorID sensorID)
		{
			switch (sensorID)
			{
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteBiSSPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteLorvolinPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteEnDatPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteTamagawaPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.VirtualAbsoluteGurleyPortB:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteSSIPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteYaskawaPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteSolneraPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteBiSSGeneralPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteSanyoPortA:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteHiperface:
			case SyreLio.Tuner.Model.Feedback.SensorID.SerialExclusive3:
			case SyreLio.Tuner.Model.Feedback.SensorID.PWMDutyCyclePortA:
				return true;
			}
			return false;
		}
		private SyreLio.Tuner.Model.Feedback.YaskawaEncoderType _yaskawaEncoderType;
		public SyreLio.Tuner.Model.Feedback.YaskawaEncoderType YaskawaEncoderType
		{
			get
			{
				return this._yaskawaEncoderType;
			}
			set
			{
				this._yaskawaEncoderType = value;
			}
		}
		/// <summary>
		/// Built by InitCommutationParamsBackup and sent back by RestoreCommutationParamsBackup.
		/// </summary>
		private CommandsContainer _commutationParamsBackup = new CommandsContainer();
		public CommandsContainer CommutationParamsBackup
		{
			get
			{
				return this._commutationParamsBackup;
			}
		}
		/// <summary>
		/// Filled by InitHoldParamsBackup. InitCommutationParamsBackup reuses its values when motor
		/// status is true, and RestoreHoldParamsBackup sends and then empties it.
		/// </summary>
		private CommandsContainer _holdParamsBackup = new CommandsContainer();
		public CommandsContainer HoldParamsBackup
		{
			get
			{
				return this._holdParamsBackup;
			}
		}
		public CommutationModel()
		{
			// The subscription keeps currentlevelratio in step with each saved settings change.
			SyreLio.Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += new EventHandler(this.TuningWizardToolSettings_SettingsSavedEvent);
			// The starting levels come from the default settings model, while currentlevelratio
			// comes from the current one.
			SyreLio.Settings.Model.Tuner.CommutationAndSensorCalibrationSettings commutationAndSensorCalibrationSettings = SyreLio.Core.Model.EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings;
			this.AutoPhasingCurrentLevel = commutationAndSensorCalibrationSettings.CurrentLevel / 100.0;
			// Scaled by 512 and floored: a Velocity of 2.5 gives 1280, and 0.3 gives 153.
			this.ExperimentalVelocity = (int)System.Math.Floor(commutationAndSensorCalibrationSettings.Velocity * 512.0);
			this.ExperimentalDisplacement = (int)System.Math.Floor(commutationAndSensorCalibrationSettings.Displacement * 512.0);
		}
		private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
		{
			this.currentlevelratio = SyreLio.Core.Model.EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.CurrentRatio;
		}
		/// <summary>
		/// Registers the commutation parameter list, then fills in the values. When motor status is
		/// true, values already captured in HoldParamsBackup under the same full name are reused
		/// and the rest are read one by one; if HoldParamsBackup is empty, every parameter is read
		/// singly. Otherwise all values are read in one batch. The method returns false at the
		/// first failed read, after showing the drive error.
		/// </summary>
		public bool InitCommutationParamsBackup()
		{
			bool succeeded = this.InitBaseParamsBackup(this.CommutationParamsBackup);
			if (!succeeded)
			{
				return false;
			}
			if (this.TargetModel.GetMotorStatus())
			{
				// The keys are copied to a list so the value updates inside the loop do not change
				// the collection being enumerated.
				List<KeyValuePair<string, int>> paramKeys = System.Linq.Enumerable.ToList<KeyValuePair<string, int>>(this.CommutationParamsBackup.Params.Keys);
				foreach (KeyValuePair<string, int> paramKey in paramKeys)
				{
					// A negative index marks an unindexed name: key (SP, -1) gives SP, and key
					// (CA, 53) gives CA[53].
					string fullName = (paramKey.Value < 0) ? paramKey.Key : string.Format("{0}[{1}]", paramKey.Key, paramKey.Value);
					if (this.HoldParamsBackup.Contains(fullName))
					{
						this.CommutationParamsBackup.UpdateParamByFullName(fullName, this.HoldParamsBackup.Params[paramKey]);
					}
					else
					{
						string error;
						if (!this.CommutationParamsBackup.ReadParameterFromDrive(fullName, out error))
						{
							ErrorDispatchingService.GetInstance().ShowDriveCommandErrorMessage(fullName, error);
							return false;
						}
					}
				}
			}
			else
			{
				// succeeded is already true here, so the result is that of the batch read.
				succeeded = (succeeded && this.CommutationParamsBackup.ReadAllFromDrive(true));
			}
			return succeeded;
		}
		/// <summary>
		/// Clears the container and registers the parameters the experiment may change. The
		/// &amp;&amp; chain stops creating entries after the first failure. Every parameter
		/// InitParams writes is registered here under matching firmware and drive type conditions,
		/// so restoring this backup covers those writes.
		/// </summary>
		private bool InitBaseParamsBackup(CommandsContainer paramsBackup)
		{
			paramsBackup.Clear();
			Version firmwareMainVersion = this.TargetModel.FirmwareMainVersion;
			bool succeeded = true;
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("AC"));
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("DC"));
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("SP"));
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("SD"));
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("SF"));
			if (this._targetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.PhaseAdvancedFirmwareVersion)
			{
				succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("FF[4]"));
			}
			succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("CA[53]"));
			if (this._targetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion)
			{
				succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("RM"));
			}
			// A null firmware version is treated as newer than the Dalvedex version, so CA[68..70]
			// are included.
			if (firmwareMainVersion == null || firmwareMainVersion > SyreLio.Core.Base.Strings.NotationConventions.DalvedexFirmwareVersion)
			{
				succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("CA[68]"));
				succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("CA[69]"));
				succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("CA[70]"));
				if (this.TargetModel.NGDriveType != DraleLix.Drive.EASComponents.HardwareType.Undefined)
				{
					succeeded = (succeeded && paramsBackup.CreateWithDefaultValue("MR[1]"));
				}
			}
			return succeeded;
		}
		/// <summary>
		/// Writes experiment settings to the drive. Each failure shows the device error and returns
		/// at once, and writes already made stay on the drive until a backup is restored.
		/// </summary>
		public bool InitParams()
		{
			Version firmwareMainVersion = this.TargetModel.FirmwareMainVersion;
			// Firmware at or below the Dalvedex version is rejected before anything is written.
			if (firmwareMainVersion != null && firmwareMainVersion <= SyreLio.Core.Base.Strings.NotationConventions.DalvedexFirmwareVersion)
			{
				return false;
			}
			DeviceErrorMessage deviceErrorMessage;
			string response;
			if (!this.TargetModel.GetMotorStatus())
			{
				if (this.TargetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.RefererenceModeFirmwareVersion && !this.TargetModel.SendCommandCheckErr("RM=0", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				// This check is >=, while the base backup adds CA[68..70] only above the Dalvedex
				// version; the early return above makes the two agree for known versions.
				if (this.TargetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.DalvedexFirmwareVersion)
				{
					if (!this.TargetModel.SendCommandCheckErr("CA[68]=0", out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
					if (!this.TargetModel.SendCommandCheckErr("CA[69]=0", out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
					if (!this.TargetModel.SendCommandCheckErr("CA[70]=0", out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
				}
				if (this.TargetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.PhaseAdvancedFirmwareVersion && !this.TargetModel.SendCommandCheckErr("FF[4]=0", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				if (!this.TargetModel.SendCommandCheckErr("CA[53]=0", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				// AC, DC and SD are all set to the same large value before the run.
				if (!this.TargetModel.SendCommandCheckErr("AC=1e6", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				if (!this.TargetModel.SendCommandCheckErr("DC=1e6", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				if (!this.TargetModel.SendCommandCheckErr("SD=1e6", out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
			}
			// MR[1] is written whatever the motor status, whenever the drive reports a defined
			// hardware type.
			if (this.TargetModel.NGDriveType != DraleLix.Drive.EASComponents.HardwareType.Undefined && !this.TargetModel.SendCommandCheckErr("MR[1]=0", out response, out deviceErrorMessage, 500))
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Sends every backed-up value to the drive; unlike RestoreHoldParamsBackup, the backup is
		/// kept afterwards.
		/// </summary>
		public void RestoreCommutationParamsBackup()
		{
			this.CommutationParamsBackup.SendAllParametersToDrive(true);
		}
		/// <summary>
		/// Registers the base parameters plus CA[17], CA[20], CA[25], SC[8] and IL[1], and CA[1..6]
		/// for digital halls, then reads them all from the drive.
		/// </summary>
		public bool InitHoldParamsBackup(bool isDigitalHalls, bool inhibitVPF)
		{
			this.HoldParamsBackup.Clear();
			bool succeeded = this.InitBaseParamsBackup(this.HoldParamsBackup);
			if (isDigitalHalls)
			{
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[1]"));
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[2]"));
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[3]"));
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[4]"));
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[5]"));
				succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[6]"));
			}
			succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[20]"));
			succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[17]"));
			succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("CA[25]"));
			succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("SC[8]"));
			succeeded = (succeeded && this.HoldParamsBackup.CreateWithDefaultValue("IL[1]"));
			// ReadAllFromDrive is the left operand, so the read runs even when a create step
			// failed; the method still returns false in that case.
			return this.HoldParamsBackup.ReadAllFromDrive(true) && succeeded;
		}
		/// <summary>
		/// Because the backup is cleared after sending, a later InitCommutationParamsBackup reads
		/// live values instead of reusing these.
		/// </summary>
		public void RestoreHoldParamsBackup()
		{
			this.HoldParamsBackup.SendAllParametersToDrive(true);
			this.HoldParamsBackup.Clear();
		}
		/// <summary>
		/// Reflects every sample after the first about sample 0: with entry 0 at 100, an entry of
		/// 130 becomes 70. Entry 0 stays unchanged, and because the work is done in place a second
		/// call reflects the data back.
		/// </summary>
		public void ApplyHiperfaceSignalsCorrelation()
		{
			for (int i = 1; i < ExperimentCapacity; i++)
			{
				this.AbsolutePositionPositiveRotationData[i] = 2.0 * this.AbsolutePositionPositiveRotationData[0] - this.AbsolutePositionPositiveRotationData[i];
			}
		}
		/// <summary>
		/// Needs CA[31] from the drive. Each sample's validity flag must be within 0.0001 of 1.0,
		/// and each position is replaced by its floor shifted left by CA[31] bits: 5.7 with
		/// CA[31]=3 becomes 40. Samples are converted one at a time in place, so a failure at
		/// sample k leaves the samples before k already shifted.
		/// </summary>
		public bool PreparePositiveGurleyData()
		{
			object valueOfParam = this.TargetModel.GetValueOfParam("CA", 31, false);
			if (valueOfParam == null)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
				{
					"CA[31]"
				});
				return false;
			}
			// An unboxing cast: it succeeds only if GetValueOfParam returned a boxed int.
			int bitShift = (int)valueOfParam;
			for (int i = 0; i < ExperimentCapacity; i++)
			{
				if (!SyreLio.Core.Base.Utils.MathUtils.AlmostEqual(this.GurleyDataValidPositive[i], 1.0, 0.0001))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GurleyData", new string[0]);
					return false;
				}
				int position = (int)System.Math.Floor(this.AbsolutePositionPositiveRotationData[i]);
				this.AbsolutePositionPositiveRotationData[i] = (double)(position << bitShift);
			}
			return true;
		}
		/// <summary>
		/// Applies the same check and shift as PreparePositiveGurleyData to the negative rotation
		/// arrays.
		/// </summary>
		public bool PrepareNegativeGurleyData()
		{
			object valueOfParam = this.TargetModel.GetValueOfParam("CA", 31, false);
			if (valueOfParam == null)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
				{
					"CA[31]"
				});
				return false;
			}
			int bitShift = (int)valueOfParam;
			for (int i = 0; i < ExperimentCapacity; i++)
			{
				if (!SyreLio.Core.Base.Utils.MathUtils.AlmostEqual(this.GurleyDataValidNegative[i], 1.0, 0.0001))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GurleyData", new string[0]);
					return false;
				}
				int position = (int)System.Math.Floor(this.AbsolutePositionNegativeRotationData[i]);
				this.AbsolutePositionNegativeRotationData[i] = (double)(position << bitShift);
			}
			return true;
		}
		/// <summary>
		/// Builds the socket list from CA[47], CA[45] and CA[46], in that order, skipping
		/// unreadable, zero and repeated values. Socket 4 is then added when ZI[10]=3, ZI[11]=0 and
		/// ZI[14]=1. For example, CA[47]=2, CA[45]=2 and CA[46]=0 with the ZI condition met give
		/// [2, 4]. The first entry drives pole pair identification and ChangeComSocketDir in
		/// ApplySocketAndMotorDirection.
		/// </summary>
		public List<int> GetSockets()
		{
			List<int> list = new List<int>();
			object valueOfParam = this.TargetModel.GetValueOfParam("CA", 47, false);
			if (valueOfParam != null)
			{
				int socket = (int)valueOfParam;
				if (socket != 0 && !list.Contains(socket))
				{
					list.Add(socket);
				}
			}
			valueOfParam = this.TargetModel.GetValueOfParam("CA", 45, false);
			if (valueOfParam != null)
			{
				int socket = (int)valueOfParam;
				if (socket != 0 && !list.Contains(socket))
				{
					list.Add(socket);
				}
			}
			valueOfParam = this.TargetModel.GetValueOfParam("CA", 46, false);
			if (valueOfParam != null)
			{
				int socket = (int)valueOfParam;
				if (socket != 0 && !list.Contains(socket))
				{
					list.Add(socket);
				}
			}
			bool impliedSocket4 = this.TargetModel.GetBestParamValueAsInteger("ZI[10]") == 3 && this.TargetModel.GetBestParamValueAsInteger("ZI[11]") == 0 && this.TargetModel.GetBestParamValueAsInteger("ZI[14]") == 1;
			if (impliedSocket4 && !list.Contains(4))
			{
				list.Add(4);
			}
			return list;
		}
		/// <summary>
		/// Flips CA[53+n] for a socket when its count fell during the run and SwapUserDirection is
		/// false, or when it did not fall and SwapUserDirection is true. For example, socket 2
		/// going from 1000 to 900 without a swap flips CA[55]. Afterwards CA[25] is toggled if
		/// SwapUserDirection is set. SocketValBeforeExp and SocketValAfterExp need at least as many
		/// entries as GetSockets returns.
		/// </summary>
		public bool ApplyDcSocketAndMotorDirection()
		{
			List<int> sockets = this.GetSockets();
			for (int i = 0; i < sockets.Count; i++)
			{
				bool decreased = this.SocketValAfterExp[i] - this.SocketValBeforeExp[i] < 0;
				if (decreased ^ this.SwapUserDirection)
				{
					string paramName = "CA[" + (53 + sockets[i]) + "]";
					object valueOfParam = this.TargetModel.GetBestValueOfParam("CA", 53 + sockets[i]);
					if (valueOfParam == null)
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
						{
							paramName
						});
						return false;
					}
					// Any value other than 1 is written as 1, so 0 and 1 swap.
					int param = ((int)valueOfParam == 1) ? 0 : 1;
					DeviceErrorMessage deviceErrorMessage;
					string response;
					if (!this.TargetModel.SendCommandCheckErr(paramName + "=" + param, out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
				}
			}
			if (this.SwapUserDirection)
			{
				if (!this.SwapMotorDirection())
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Sets each socket's direction from the negative rotation data and mirrors the field
		/// angles when SwapUserDirection is set. It then reconciles the identified pole pair count,
		/// taken from the first socket's positive data, with CA[19]. With sendparams false nothing
		/// is written, but the angles are still mirrored and PolePairPerRev takes the identified
		/// value. It expects GetSockets to return at least one socket, since sockets[0] is indexed
		/// after the loop.
		/// </summary>
		public bool ApplySocketAndMotorDirection(out bool polePairsUpdated, bool sendparams = true)
		{
			bool againstMotor = false;
			this.ChangeComSocketDir = 0;
			polePairsUpdated = false;
			List<int> sockets = this.GetSockets();
			object valueOfParam;
			using (List<int>.Enumerator enumerator = sockets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int socket = enumerator.Current;
					valueOfParam = this.TargetModel.GetValueOfParam("CA", 40 + socket, false);
					// A socket whose CA[40+n] reads 4 takes no part in direction detection; when
					// sending, its CA[53+n] is cleared if it was 1.
					if (valueOfParam != null && (int)valueOfParam == 4)
					{
						if (sendparams)
						{
							valueOfParam = this.TargetModel.GetValueOfParam("CA", 53 + socket, false);
							if (valueOfParam != null && (int)valueOfParam == 1)
							{
								string commandString = "CA[" + (53 + socket) + "]=0";
								DeviceErrorMessage deviceErrorMessage;
								string response;
								if (!this.TargetModel.SendCommandCheckErr(commandString, out response, out deviceErrorMessage, 500))
								{
									ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
									return false;
								}
							}
						}
						continue;
					}
					switch (socket)
					{
					case 1:
						// Index 1999 is the last sample. A socket counts as against the motor when
						// its value rose over the negative run, for example from 500 at the start
						// to 800 at the end.
						againstMotor = (this.Socket1NegativeRotationData[0] - this.Socket1NegativeRotationData[1999] < 0.0);
						break;
					case 2:
						againstMotor = (this.Socket2NegativeRotationData[0] - this.Socket2NegativeRotationData[1999] < 0.0);
						break;
					case 3:
						againstMotor = (this.Socket3NegativeRotationData[0] - this.Socket3NegativeRotationData[1999] < 0.0);
						break;
					case 4:
						againstMotor = (this.Socket4NegativeRotationData[0] - this.Socket4NegativeRotationData[1999] < 0.0);
						break;
					// Socket numbers outside 1..4 get no direction decision.
					default:
						continue;
					}
					if (againstMotor ^ this.SwapUserDirection)
					{
						valueOfParam = this.TargetModel.GetValueOfParam("CA", 53 + socket, false);
						int direction = 1;
						if (valueOfParam != null)
						{
							// An unreadable value counts as 0 and is flipped to 1; any nonzero
							// value becomes 0.
							direction = ((int)valueOfParam != 0) ? 0 : 1;
						}
						string directionCommand = string.Concat(new object[]
						{
							"CA[",
							53 + socket,
							"]=",
							direction
						});
						// ChangeComSocketDir is set only when the first socket, which is used for
						// pole pair detection, actually changes direction. If CA[53+n] could not
						// be read, it counts as 0, so writing 1 is a change.
						if (socket == sockets[0] && (valueOfParam == null || (int)valueOfParam != direction))
						{
							this.ChangeComSocketDir = 1;
						}
						if (sendparams)
						{
							DeviceErrorMessage deviceErrorMessage;
							string response;
							if (!this.TargetModel.SendCommandCheckErr(directionCommand, out response, out deviceErrorMessage, 500))
							{
								ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
								return false;
							}
						}
					}
				}
			}
			if (this.SwapUserDirection)
			{
				if (sendparams)
				{
					if (!this.SwapMotorDirection())
					{
						return false;
					}
				}
				// Mirroring happens even when sendparams is false. It works in place, so 100
				// becomes 412, and a second call with SwapUserDirection set restores the original
				// values.
				for (int i = 0; i < ExperimentCapacity; i++)
				{
					this.FieldAnglePositiveRotationData[i] = 512.0 - this.FieldAnglePositiveRotationData[i];
					this.FieldAngleNegativeRotationData[i] = 512.0 - this.FieldAngleNegativeRotationData[i];
				}
			}
			int status = 0;
			A30.A30_M1(Def360Degree, ExperimentCapacity, this.FieldAnglePositiveRotationData, this.FieldAngleNegativeRotationData, ref status);
			// Any nonzero status from this call aborts with the UnwrapResults message.
			if (status != 0)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "UnwrapResults", new string[0]);
				return false;
			}
			// Defaults to 0 when CA[18] cannot be read, and is passed on unchanged.
			int countsPerRevolution = 0;
			valueOfParam = this.TargetModel.GetValueOfParam("CA", 18, false);
			if (valueOfParam != null)
			{
				countsPerRevolution = (int)valueOfParam;
			}
			int identifiedPolePairs = 0;
			// Picks the positive rotation data of the first socket; it stays null when that socket
			// number is outside 1..4.
			double[] socket1PositiveRotationData = null;
			switch (sockets[0])
			{
			case 1:
				socket1PositiveRotationData = this.Socket1PositiveRotationData;
				break;
			case 2:
				socket1PositiveRotationData = this.Socket2PositiveRotationData;
				break;
			case 3:
				socket1PositiveRotationData = this.Socket3PositiveRotationData;
				break;
			case 4:
				socket1PositiveRotationData = this.Socket4PositiveRotationData;
				break;
			}
			A09.A09_M1(Def360Degree, countsPerRevolution, ExperimentCapacity, this.FieldAnglePositiveRotationData, socket1PositiveRotationData, ref identifiedPolePairs, ref status);
			if (status != 0)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "PolePairs", new string[0]);
				return false;
			}
			// Only a positive identified count is accepted.
			if (identifiedPolePairs <= 0)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "InvalidPolePairsNumber", new string[0]);
				return false;
			}
			// CA[19] must be readable. PolePairPerRev takes the stored count first, so it is
			// already correct when the user keeps that count.
			int storedPolePairs = 0;
			valueOfParam = this.TargetModel.GetValueOfParam("CA", 19, false);
			if (valueOfParam != null)
			{
				storedPolePairs = (int)valueOfParam;
				this.PolePairPerRev = storedPolePairs;
			}
			else
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "ObtainPolePairs", new string[0]);
				return false;
			}
			if (sendparams)
			{
				// A stored 0 is replaced without asking, a different nonzero value leads to the
				// user choice, and an equal value needs nothing.
				if (storedPolePairs == 0)
				{
					DeviceErrorMessage deviceErrorMessage;
					string response;
					if (!this.TargetModel.SendCommandCheckErr("CA[19]=" + identifiedPolePairs, out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
					this.PolePairPerRev = identifiedPolePairs;
					polePairsUpdated = true;
				}
				else if (storedPolePairs != identifiedPolePairs && !this.ShowPolePairsMessge(storedPolePairs, identifiedPolePairs, out polePairsUpdated))
				{
					return false;
				}
			}
			else
			{
				// Without sending, the identified count is kept only locally and CA[19] stays
				// unchanged, so polePairsUpdated remains false.
				this.PolePairPerRev = identifiedPolePairs;
			}
			return true;
		}
		/// <summary>
		/// Runs the question panel through the WPF dispatcher, and Invoke waits for the answer. Yes
		/// keeps the stored CA[19], and No writes the identified count. Any other result, including
		/// Cancel, sets IsCanceled and returns false. polePairsUpdated is true only after CA[19]
		/// has been written.
		/// </summary>
		private bool ShowPolePairsMessge(int ca19, int identifiedPolePairsNumber, out bool polePairsUpdated)
		{
			polePairsUpdated = false;
			System.Windows.Forms.DialogResult dialogResult = System.Windows.Application.Current.Dispatcher.Invoke<System.Windows.Forms.DialogResult>(() => SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Properties.Resources.NumberOfMotorPolePairs, string.Format(Properties.Resources.ShowPolePairsMessge, identifiedPolePairsNumber, ca19), new SyreLio.Core.UI.DynamicDialog.DialogButtonModel[]
			{
				new SyreLio.Core.UI.DynamicDialog.DialogButtonModel(Properties.Resources.Predefined, System.Windows.Forms.DialogResult.Yes),
				new SyreLio.Core.UI.DynamicDialog.DialogButtonModel(Properties.Resources.Identified, System.Windows.Forms.DialogResult.No),
				new SyreLio.Core.UI.DynamicDialog.DialogButtonModel(Properties.Resources.Cancel, System.Windows.Forms.DialogResult.Cancel, true, false, true)
			}));
			DeviceErrorMessage deviceErrorMessage;
			string response;
			switch (dialogResult)
			{
			case System.Windows.Forms.DialogResult.Yes:
				return true;
			case System.Windows.Forms.DialogResult.No:
				if (!this.TargetModel.SendCommandCheckErr("CA[19]=" + identifiedPolePairsNumber, out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				this.PolePairPerRev = identifiedPolePairsNumber;
				polePairsUpdated = true;
				return true;
			}
			this.IsCanceled = true;
			return false;
		}
		/// <summary>
		/// Toggles CA[25]: a read of 1 writes 0, while 0, any other value or an unreadable
		/// parameter writes 1.
		/// </summary>
		private bool SwapMotorDirection()
		{
			DeviceErrorMessage deviceErrorMessage;
			string response;
			int direction = 0;
			object valueOfParam = this.TargetModel.GetValueOfParam("CA", 25, false);
			if (valueOfParam != null)
			{
				direction = (int)valueOfParam;
			}
			direction = (direction == 1) ? 0 : 1;
			if (!this.TargetModel.SendCommandCheckErr("CA[25]=" + direction, out response, out deviceErrorMessage, 500))
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Gets seven values from the field angle and digital hall data of both runs and writes
		/// them to CA[1]..CA[7]. With sendparams false, nothing is written and the seventh value is
		/// stored as the first unbalanced offset. With sendparams and isunbalanced true, the
		/// seventh value is corrected against that stored offset before writing.
		/// </summary>
		public bool FindBrushlessCommutationDigitalHalls(bool sendparams = true, bool isunbalanced = false)
		{
			double[] commutationValues = new double[7];
			int status = 0;
			double positiveOffset = 0.0;
			double negativeOffset = 0.0;
			A18.A18_M1(Def360Degree, Def90Degree, ExperimentCapacity, this.FieldAnglePositiveRotationData, this.FieldAngleNegativeRotationData, this.HallSensorPositiveRotationData, this.HallSensorNegativeRotationData, commutationValues, ref positiveOffset, ref negativeOffset, ref status);
			if (status != 0)
			{
				// Positive codes 1 to 7 name which halls look disconnected, and any other positive
				// code gives an empty detail; -4 reports vibrations, and every other negative code
				// gets the generic hall message.
				if (status > 0)
				{
					string hallSensorStatus = string.Empty;
					switch (status)
					{
					case 1:
						hallSensorStatus = Properties.Resources.HallA_Disconnected;
						break;
					case 2:
						hallSensorStatus = Properties.Resources.HallB_Disconnected;
						break;
					case 3:
						hallSensorStatus = Properties.Resources.HallsA_B_Disconnected;
						break;
					case 4:
						hallSensorStatus = Properties.Resources.HallC_Disconnected;
						break;
					case 5:
						hallSensorStatus = Properties.Resources.HallsA_C_Disconnected;
						break;
					case 6:
						hallSensorStatus = Properties.Resources.HallsB_C_Disconnected;
						break;
					case 7:
						hallSensorStatus = Properties.Resources.HallsDisconnected;
						break;
					}
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallSensorCommutation", new string[]
					{
						hallSensorStatus
					});
				}
				else if (status == -4)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallCommutationVibrations", new string[0]);
				}
				else
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallSensorCommutation", new string[]
					{
						string.Empty
					});
				}
				return false;
			}
			// isFirstUnbalanced is !sendparams, so the log line says 1st on the storing pass and
			// 2nd on the writing pass.
			this.PrintToLogCommutationOffset("Hall", positiveOffset, negativeOffset, isunbalanced, !sendparams);
			int hallOrderSum = 0;
			if (!sendparams)
			{
				this.UnbalancedFirstCommOffset = (int)commutationValues[6];
			}
			else if (isunbalanced)
			{
				// When the two passes differ by more than 42, the stored first offset moves 85
				// toward the second. First 100 and second 200 give 185, and the correction then
				// uses 185 and 200. The shift stays in UnbalancedFirstCommOffset.
				if (System.Math.Abs((double)this.UnbalancedFirstCommOffset - commutationValues[6]) > 42.0)
				{
					if (commutationValues[6] > (double)this.UnbalancedFirstCommOffset)
					{
						this.UnbalancedFirstCommOffset += 85;
					}
					else
					{
						this.UnbalancedFirstCommOffset -= 85;
					}
				}
				commutationValues[6] = (double)this.CalculateUnbalancedCommOffset(this.UnbalancedFirstCommOffset, (int)commutationValues[6]);
			}
			// Values are truncated to int for the commands, and the sum for the order check is
			// gathered even when nothing is sent.
			for (int i = 0; i < commutationValues.Length; i++)
			{
				string commandString = "CA[" + (i + 1) + "]=" + (int)commutationValues[i];
				if (i == 3 || i == 4 || i == 5)
				{
					hallOrderSum += (int)commutationValues[i];
				}
				if (sendparams)
				{
					DeviceErrorMessage deviceErrorMessage;
					string response;
					if (!this.TargetModel.SendCommandCheckErr(commandString, out response, out deviceErrorMessage, 500))
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
						return false;
					}
				}
			}
			// The values for CA[4]..CA[6] must add up to 6, as 1, 2 and 3 do. The check runs after
			// the writes, so a failed check leaves them on the drive.
			if (hallOrderSum != 6)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "NoHallSensorsConnected", new string[0]);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Gets an offset and a ratio from the sin/cos angle data and field angles of both runs,
		/// then writes CA[7] and a rescaled CA[32]. It relies on ChangeComSocketDir from an earlier
		/// ApplySocketAndMotorDirection call. Unbalanced passes work as in the digital hall method,
		/// but without the 85 shift.
		/// </summary>
		public bool FindBrushlessCommutationAnalogHalls(bool sendparams = true, bool isunbalanced = false)
		{
			int offset = 0;
			double ratio = 1.0;
			int status = 0;
			// Reverses the sin/cos samples in place when the first socket was flipped: 100 becomes
			// (81919-100)%65536 = 16283. The reversal is applied on every call while the flag
			// stays 1.
			if (this.ChangeComSocketDir == 1)
			{
				for (int i = 0; i < ExperimentCapacity; i++)
				{
					this.SinCosAtan2PositiveRotationData[i] = (81919.0 - this.SinCosAtan2PositiveRotationData[i]) % 65536.0;
					this.SinCosAtan2NegativeRotationData[i] = (81919.0 - this.SinCosAtan2NegativeRotationData[i]) % 65536.0;
				}
			}
			double positiveOffset = 0.0;
			double negativeOffset = 0.0;
			A02.A02_M1(Def360Degree, Def90Degree, ExperimentCapacity, this.SinCosAtan2PositiveRotationData, this.SinCosAtan2NegativeRotationData, this.FieldAnglePositiveRotationData, this.FieldAngleNegativeRotationData, ref offset, ref ratio, ref positiveOffset, ref negativeOffset, ref status);
			if (status != 0)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "AnalogHallSensorCommutation", new string[0]);
				return false;
			}
			this.PrintToLogCommutationOffset((this.CommutationSensorID == SyreLio.Tuner.Model.Feedback.SensorID.ResolverPortB) ? "Resolver" : "Analog Hall", positiveOffset, negativeOffset, isunbalanced, !sendparams);
			if (!sendparams)
			{
				this.UnbalancedFirstCommOffset = offset;
			}
			else if (isunbalanced)
			{
				offset = this.CalculateUnbalancedCommOffset(this.UnbalancedFirstCommOffset, offset);
			}
			if (sendparams)
			{
				DeviceErrorMessage deviceErrorMessage;
				string response;
				if (!this.TargetModel.SendCommandCheckErr("CA[7]=" + offset, out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
				// CA[19] is read back here, so a value written during ApplySocketAndMotorDirection
				// is the one used.
				object valueOfParam = this.TargetModel.GetValueOfParam("CA", 19, false);
				if (valueOfParam == null)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "ObtainPolePairs", new string[0]);
					return false;
				}
				int polePairs = (int)valueOfParam;
				// Rounds half to even: CA[19]=5 with ratio 2.0 gives 2.5, written as 2, and
				// CA[19]=7 gives 3.5, written as 4.
				int scaledPolePairs = (int)System.Math.Round((double)polePairs / ratio, System.MidpointRounding.ToEven);
				if (!this.TargetModel.SendCommandCheckErr("CA[32]=" + scaledPolePairs, out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Needs PolePairPerRev of at least 1, CA[18] and a bit count from FindBitsNumber. Position
		/// data are masked to that many low bits on copies, so the stored arrays stay unchanged,
		/// and the resulting offset goes to CA[7]. Unbalanced passes work as in the analog method.
		/// </summary>
		public bool FindBrushlessCommutationAbsoluteSerial(bool sendparams = true, bool isunbalanced = false)
		{
			if (this.PolePairPerRev < 1)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "InvalidPolePairsNumber", new string[0]);
				return false;
			}
			object valueOfParam = this.TargetModel.GetValueOfParam("CA", 18, false);
			if (valueOfParam == null)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
				{
					"CA[18]"
				});
				return false;
			}
			int countsPerRevolution = (int)valueOfParam;
			int bitNum;
			if (!this.FindBitsNumber(out bitNum))
			{
				return false;
			}
			int status = 0;
			int offset = 0;
			double positiveOffset = 0.0;
			double negativeOffset = 0.0;
			A01.A01_M1(Def360Degree, Def90Degree, ExperimentCapacity, this.PolePairPerRev, bitNum, countsPerRevolution, SyreLio.Tuner.Model.Commutation.CommutationModel.ConvertAbsoluteSensorPosition(bitNum, this.AbsolutePositionPositiveRotationData), SyreLio.Tuner.Model.Commutation.CommutationModel.ConvertAbsoluteSensorPosition(bitNum, this.AbsolutePositionNegativeRotationData), this.FieldAnglePositiveRotationData, this.FieldAngleNegativeRotationData, ref positiveOffset, ref negativeOffset, ref offset, ref status);
			if (status != 0)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "AbsoluteSerialCommutation", new string[0]);
				return false;
			}
			this.PrintToLogCommutationOffset((this.CommutationSensorID == SyreLio.Tuner.Model.Feedback.SensorID.VirtualAbsoluteGurleyPortB) ? "Gurley" : "Serial Absolute", positiveOffset, negativeOffset, isunbalanced, !sendparams);
			if (!sendparams)
			{
				this.UnbalancedFirstCommOffset = offset;
			}
			else if (isunbalanced)
			{
				offset = this.CalculateUnbalancedCommOffset(this.UnbalancedFirstCommOffset, offset);
			}
			if (sendparams)
			{
				DeviceErrorMessage deviceErrorMessage;
				string response;
				if (!this.TargetModel.SendCommandCheckErr("CA[7]=" + offset, out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns true as soon as any listed socket reads CA[40+n]=4. Unreadable sockets are
		/// skipped, and an empty list gives false.
		/// </summary>
		public bool CheckHallsOnlyUsed(List<int> socketID)
		{
			using (List<int>.Enumerator enumerator = socketID.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int socket = enumerator.Current;
					object valueOfParam = this.TargetModel.GetValueOfParam("CA", 40 + socket, false);
					if (valueOfParam != null)
					{
						if ((int)valueOfParam == 4)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Gets six hall values from one run only, the negative one when SwapUserDirection is set,
		/// and writes them to CA[1]..CA[6]. Unlike the digital hall method, there is no unbalanced
		/// pass and no order sum check. Status codes are reported the same way.
		/// </summary>
		public bool FindHallsOnlyCorrelation()
		{
			double[] commutationValues = new double[6];
			int status = 0;
			if (this.SwapUserDirection)
			{
				A18.A18_M2(Def360Degree, this.FieldAngleNegativeRotationData, this.HallSensorNegativeRotationData, commutationValues, ref status);
			}
			else
			{
				A18.A18_M2(Def360Degree, this.FieldAnglePositiveRotationData, this.HallSensorPositiveRotationData, commutationValues, ref status);
			}
			if (status != 0)
			{
				if (status > 0)
				{
					string hallSensorStatus = string.Empty;
					switch (status)
					{
					case 1:
						hallSensorStatus = Properties.Resources.HallA_Disconnected;
						break;
					case 2:
						hallSensorStatus = Properties.Resources.HallB_Disconnected;
						break;
					case 3:
						hallSensorStatus = Properties.Resources.HallsA_B_Disconnected;
						break;
					case 4:
						hallSensorStatus = Properties.Resources.HallC_Disconnected;
						break;
					case 5:
						hallSensorStatus = Properties.Resources.HallsA_C_Disconnected;
						break;
					case 6:
						hallSensorStatus = Properties.Resources.HallsB_C_Disconnected;
						break;
					case 7:
						hallSensorStatus = Properties.Resources.HallsDisconnected;
						break;
					}
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallSensorCommutation", new string[]
					{
						hallSensorStatus
					});
				}
				else if (status == -4)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallCommutationVibrations", new string[0]);
				}
				else
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "HallSensorCommutation", new string[]
					{
						string.Empty
					});
				}
				return false;
			}
			for (int i = 0; i < commutationValues.Length; i++)
			{
				string commandString = "CA[" + (i + 1) + "]=" + (int)commutationValues[i];
				DeviceErrorMessage deviceErrorMessage;
				string response;
				if (!this.TargetModel.SendCommandCheckErr(commandString, out response, out deviceErrorMessage, 500))
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Converts both offsets to angles with one factor and takes d as their difference. It
		/// subtracts atan(sin d / (1/currentlevelratio - cos d)) from the first angle and converts
		/// the result back. The quotient is truncated toward zero and masked to 0..511, so -3.0
		/// becomes 509.
		/// </summary>
		private int CalculateUnbalancedCommOffset(int firstCommOffset, int secondCommOffset)
		{
			int offsetDifference = secondCommOffset - firstCommOffset;
			double differenceAngle = (double)offsetDifference * 0.01227184630308513;
			double firstOffsetAngle = (double)firstCommOffset * 0.01227184630308513;
			double correctedAngle = firstOffsetAngle - System.Math.Atan(System.Math.Sin(differenceAngle) / (1.0 / this.currentlevelratio - System.Math.Cos(differenceAngle)));
			return (int)(correctedAngle / 0.01227184630308513) & 511;
		}
		/// <summary>
		/// Works out the absolute position bit count for the selected sensor: CA[21]+CA[31] for
		/// Gurley, CA[59]+CA[31]-5 for Hiperface and CA[59]-CA[61] otherwise. On unknown firmware
		/// or from the SineSweepUnits version on, both non-Gurley forms also subtract CA[58] when
		/// CA[62] is 0. The Gurley and last branches return false for counts below 1.
		/// </summary>
		public bool FindBitsNumber(out int bitsNumber)
		{
			if (this.CommutationSensorID == SyreLio.Tuner.Model.Feedback.SensorID.VirtualAbsoluteGurleyPortB)
			{
				object valueOfParam = this.TargetModel.GetValueOfParam("CA", 21, false);
				if (valueOfParam == null)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
					{
						"CA[21]"
					});
					bitsNumber = 0;
					return false;
				}
				int ca21 = (int)valueOfParam;
				valueOfParam = this.TargetModel.GetValueOfParam("CA", 31, false);
				if (valueOfParam == null)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "GetParam", new string[]
					{
						"CA[31]"
					});
					bitsNumber = 0;
					return false;
				}
				int ca31 = (int)valueOfParam;
				bitsNumber = ca21 + ca31;
				if (bitsNumber < 1)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "SensorResolution", new string[]
					{
						"Bits number less then 1: CA[31]=" + ca31 + " , CA[21]=" + ca21
					});
					return false;
				}
			}
			else if (this.CommutationSensorID == SyreLio.Tuner.Model.Feedback.SensorID.SerialAbsoluteHiperface)
			{
				CommandsContainer commandsContainer = new CommandsContainer();
				commandsContainer.Target = this.TargetModel;
				commandsContainer.CreateWithDefaultValue("CA[31]");
				commandsContainer.CreateWithDefaultValue("CA[58]");
				commandsContainer.CreateWithDefaultValue("CA[59]");
				commandsContainer.CreateWithDefaultValue("CA[62]");
				if (!commandsContainer.ReadAllFromDrive(true))
				{
					bitsNumber = 0;
					return false;
				}
				int ca31 = (int)commandsContainer.GetValueAsNumber("CA[31]", typeof(int));
				int ca58 = (int)commandsContainer.GetValueAsNumber("CA[58]", typeof(int));
				int ca59 = (int)commandsContainer.GetValueAsNumber("CA[59]", typeof(int));
				int ca62 = (int)commandsContainer.GetValueAsNumber("CA[62]", typeof(int));
				bool isNewOrUnknownFirmware = this.TargetModel.FirmwareMainVersion == null || this.TargetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.SineSweepUnitsFirmwareVersion;
				// CA[59]=20, CA[31]=2, CA[62]=0 and CA[58]=3 on new firmware give 20+2-5-3 = 14.
				bitsNumber = (isNewOrUnknownFirmware ? (ca59 + ca31 - 5 - ((ca62 == 0) ? ca58 : 0)) : (ca59 + ca31 - 5));
			}
			else
			{
				CommandsContainer commandsContainer = new CommandsContainer();
				commandsContainer.Target = this.TargetModel;
				commandsContainer.CreateWithDefaultValue("CA[58]");
				commandsContainer.CreateWithDefaultValue("CA[59]");
				commandsContainer.CreateWithDefaultValue("CA[61]");
				commandsContainer.CreateWithDefaultValue("CA[62]");
				if (!commandsContainer.ReadAllFromDrive(true))
				{
					bitsNumber = 0;
					return false;
				}
				int ca58 = (int)commandsContainer.GetValueAsNumber("CA[58]", typeof(int));
				int ca59 = (int)commandsContainer.GetValueAsNumber("CA[59]", typeof(int));
				int ca61 = (int)commandsContainer.GetValueAsNumber("CA[61]", typeof(int));
				int ca62 = (int)commandsContainer.GetValueAsNumber("CA[62]", typeof(int));
				bool isNewOrUnknownFirmware = this.TargetModel.FirmwareMainVersion == null || this.TargetModel.FirmwareMainVersion >= SyreLio.Core.Base.Strings.NotationConventions.SineSweepUnitsFirmwareVersion;
				// CA[59]=20, CA[61]=2, CA[62]=0 and CA[58]=1 on new firmware give 17; with CA[62]
				// nonzero the result is 18.
				bitsNumber = (isNewOrUnknownFirmware ? (ca59 - ca61 - ((ca62 == 0) ? ca58 : 0)) : (ca59 - ca61));
				// bitsNumber keeps the rejected value when false is returned.
				if (bitsNumber < 1)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Operational, true, "SensorResolution", new string[]
					{
						Properties.Resources.BitsNumberLessThen1 + "CA[58]=" + ca58 + " , CA[59]=" + ca59 + " , CA[61]=" + ca61
					});
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns a new array that keeps only the low absoluteBitNumber bits of each truncated
		/// sample, leaving the input unchanged. With 4 bits the mask is 15, so 37.9 becomes 37
		/// &amp; 15 = 5.
		/// </summary>
		public static double[] ConvertAbsoluteSensorPosition(int absoluteBitNumber, double[] inputArray)
		{
			double[] converted = new double[inputArray.Length];
			long mask = (1L << absoluteBitNumber) - 1L;
			for (int i = 0; i < converted.Length; i++)
			{
				converted[i] = (double)((long)inputArray[i] & mask);
			}
			return converted;
		}
		/// <summary>
		/// Sample time of the current loop for the target, from TunerParamsModel.
		/// </summary>
		public override int GetTimeStep()
		{
			return TunerParamsModel.GetSampleTime(Loop.Current, this._targetModel);
		}
		/// <summary>
		/// Writes one debug line with both offsets rounded. For example, Hall with 12.4 and 13.6 on
		/// a first unbalanced pass logs "Hall Commutation Unbalanced 1st: Positive Offset 12,
		/// Negative Offset 14."
		/// </summary>
		private void PrintToLogCommutationOffset(string commType, double posOffset, double negOffset, bool isUnbalanced, bool isFirstUnbalanced)
		{
			SyreLio.Tuner.Model.Commutation.CommutationModel.log.Debug(string.Format("{0} Commutation{1}: Positive Offset {2}, Negative Offset {3}.", new object[]
			{
				commType,
				isUnbalanced ? (" Unbalanced " + (isFirstUnbalanced ? "1st" : "2nd")) : "",
				(int)System.Math.Round(posOffset),
				(int)System.Math.Round(negOffset)
			}));
		}
	}
}
