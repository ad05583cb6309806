/*
 * Holds one sensor's raw sine and cosine samples and turns them into calibration values and plot
 * series. Init resets the derived arrays and reads the CA values from the drive. InitParamsBackup
 * saves the motion parameters, InitParams writes the test profile, and RestoreBackupParams writes
 * the saved values back. CalculateCalibrationParameters fills ParameterB, ParameterB2, ParameterM
 * and ParameterN from the experiment arrays, and CalculateSimulationData reads them. The three
 * Calculate*Data methods build the plot arrays, and the simulation step also stores new CA values
 * in Commands. The sample arrays must be assigned before any calculation, and Init must run first
 * so that Commands holds the CA entries.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.Base.Utils;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.Model.Feedback;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tuner.Model.SensorCalibration
{
	public class SensorCalibrationModel : BaseLoopModel, INotifyPropertyChanged
	{
		#region Constants

		/// <summary>
		/// Subtracted from every raw experiment sample in CalculateExperimentalData, so the
		/// experiment plot is centred on zero.
		/// </summary>
		public const double TeoreticalOffset = 2047.0;
		/// <summary>
		/// Number of one-degree steps around each limit circle; the limit arrays have one more
		/// entry so the last point can repeat the first.
		/// </summary>
		protected const int LimitSize = 360;
		/// <summary>
		/// Divides the square root of the scaled mean square radius into the amp values, and
		/// multiplies them back when CA[48] and CA[49] are rebuilt.
		/// </summary>
		public const int SignalDevider = 3085;
		public const double ResolverFactor = 4.431197931628843;
		/// <summary>
		/// Every per-sample loop runs from 0 to this count minus one, so each source array must
		/// hold at least this many entries.
		/// </summary>
		public const int ExperimentCapacity = 4000; //	the number of samples in all signals

		#endregion Constants

		#region Members

		#region Variables

		private bool _auto;
		/// <summary>
		/// When set, Init returns at once and keeps every earlier result.
		/// </summary>
		private bool _testOnly;

		public double[] SinEncoderExp;              //	sin of selected sensor experiment signal 
		public double[] CosEncoderExp;              //	cos of selected sensor experiment signal 
		public double[] SinEncoderSim;              //	simulated sin of selected sensor experiment signal 
		public double[] CosEncoderSim;              //	simulated cos of selected sensor experiment signal 
		public double[] SinEncoderTest;             //	sin of selected sensor test signal 
		public double[] CosEncoderTest;             //	cos of selected sensor test signal 

		/// <summary>
		/// For ResolverPortB with CA[34] above zero, an entry whose magnitude is above 1e-4 negates
		/// both samples at that index. The array must then hold ExperimentCapacity entries.
		/// </summary>
		public double[] TopReadingFlag;                     //	store event point of selected sensor experiment signal
		/// <summary>
		/// ParameterB is also a divisor in CalculateSimulationData, which rejects it when it lies
		/// within 1e-10 of zero.
		/// </summary>
		public double ParameterB;                   //	known factor calculated by A10
		public double ParameterB2;                  //	known factor calculated by A10
		public double ParameterM;                   //	known factor calculated by A10
		public double ParameterN;                   //	known factor calculated by A10

		public double[] SinEncoderExpModel;              //	sin of selected sensor experiment signal 
		public double[] CosEncoderExpModel;              //	cos of selected sensor experiment signal 
		public double[] SinEncoderSimModel;              //	simulated sin of selected sensor experiment signal 
		public double[] CosEncoderSimModel;              //	simulated cos of selected sensor experiment signal 
		public double[] SinEncoderTestModel;             //	sin of selected sensor test signal 
		public double[] CosEncoderTestModel;             //	cos of selected sensor test signal 
		/// <summary>
		/// Set once in the constructor from the default settings.
		/// </summary>
		public readonly int ResolverClock;

		/// <summary>
		/// Filled by CalculateExperimentalData and shared by the experiment and simulation series.
		/// </summary>
		public double[] ExpSimX;            //  X axis of sin and cos of selected sensor experiment and simulation data
		public double[] TestX;              //  X axis of sin and cos of selected sensor test data
		/// <summary>
		/// Filled by CalculateSimulationData with LimitSize + 1 points each, tracing the upper and
		/// lower radius circles.
		/// </summary>
		public double[] UpperLimitX;        //  X axis of upper limit of simulated data
		public double[] UpperLimitY;        //  y axis of upper limit of simulated data
		public double[] LowerLimitX;        //  X axis of lower limit of simulated data
		public double[] LowerLimitY;        //  y axis of lower limit of simulated data
		public double[] ExcitationSignalX;  //  X axis of excitation signal
		public double[] ExcitationSignalY;  //  y axis of excitation signal

		#endregion Variables

		#region Properties

		/// <summary>
		/// Raises PropertyChanged only on a real change. The page model listens for it, so
		/// assigning the same value again raises nothing.
		/// </summary>
		public bool Auto
		{
			get => _auto;
			set
			{
				if (_auto != value)
				{
					_auto = value;
					OnPropertyChanged("Auto");
				}
			}
		}

		public bool TestOnly
		{
			get => _testOnly;
			set => _testOnly = value;
		}

		public bool IsExperimentSucceeded { get; set; }

		public bool IsSimulationSucceeded { get; set; }

		public bool IsDriveParametersUnits { get; set; }

		public double CurrentLevel { get; set; }

		public int Displacement { get; set; }

		public int Velocity { get; set; }

		public SensorID SensorID { get; set; }

		public int SensorNum { get; set; }

		public bool ResolverExcitationSignalCalibration { get; set; }

		#endregion Properties

		#region Data

		/// <summary>
		/// Decimal places kept by Math.Round for the intermediate values in
		/// CalculateSimulationData.
		/// </summary>
		protected int CommandValueDigitsNumber = 5;

		/// <summary>
		/// ProfileParams holds the values written for the test motion, and ProfileParamsBackup
		/// holds the drive's values read beforehand. Commands holds the CA values read in Init and
		/// overwritten by the simulation step.
		/// </summary>
		protected CommandsContainer ProfileParams = new CommandsContainer();
		protected CommandsContainer ProfileParamsBackup = new CommandsContainer();
		public CommandsContainer Commands = new CommandsContainer();

		#endregion Data

		public SensorCalibrationTreeModel SensorCalibrationTree { get; set; }

		public override SingleAxisTargetModel TargetModel
		{
			get
			{
				return _targetModel;
			}
			// Gives the new target to all three containers so that reads and writes reach the same
			// drive.
			set
			{
				base.TargetModel = value;
				Commands.Target = _targetModel;
				ProfileParams.Target = _targetModel;
				ProfileParamsBackup.Target = _targetModel;
			}
		}

		#endregion Members

		#region C'tor

		/// <summary>
		/// Velocity and Displacement are scaled by 512 and floored, and CurrentLevel is divided by
		/// 100. For example, a velocity of 2.5 becomes 1280 and a current level of 50 becomes 0.5.
		/// </summary>
		public SensorCalibrationModel()
		{
			SensorCalibrationTree = new SensorCalibrationTreeModel();
			var calib = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings;

			ResolverClock = calib.ResolverClock;
			CurrentLevel = calib.CurrentLevel / 100;
			Velocity = (int)Math.Floor(calib.Velocity * 512.0);
			Displacement = (int)Math.Floor(calib.Displacement * 512.0);
		}

		#endregion C'tor

		#region Methods

		#region Init

		/// <summary>
		/// Returns false only when reading the commands from the drive fails.
		/// </summary>
		public bool Init()
		{
			if (TestOnly)
			{
				return true;
			}
			SinEncoderExpModel = null;
			CosEncoderExpModel = null;
			SinEncoderSimModel = null;
			CosEncoderSimModel = null;
			SinEncoderTestModel = null;
			CosEncoderTestModel = null;
			ExpSimX = null;
			TestX = null;
			UpperLimitX = null;
			UpperLimitY = null;
			LowerLimitX = null;
			LowerLimitY = null;
			ExcitationSignalX = null;
			ExcitationSignalY = null;

			ProfileParamsBackup.Clear();
			ProfileParams.Clear();
			Commands.Clear();

			Commands.CreateWithDefaultValue("CA[9]");
			Commands.CreateWithDefaultValue("CA[11]");
			Commands.CreateWithDefaultValue("CA[12]");
			Commands.CreateWithDefaultValue("CA[13]");
			Commands.CreateWithDefaultValue("CA[48]");
			Commands.CreateWithDefaultValue("CA[49]");

			// CA[33] and CA[34] exist only for ResolverPortB. The CA[34] lookups later test
			// SensorID first, so they are never reached for other sensors.
			if (SensorID == SensorID.ResolverPortB)
			{
				Commands.CreateWithDefaultValue("CA[33]");
				Commands.CreateWithDefaultValue("CA[34]");
			}
			
			if (!Commands.ReadAllFromDrive(true))
			{
				return false;
			}
			return true;
		}

		#endregion Init

		#region Drive Operation methods

		#region Backup and Restore

		/// <summary>
		/// Because the results are chained with &amp;&amp;, the first failed create skips every
		/// later one. The drive is still read, and a failed read returns false. The parameter set
		/// depends on the firmware version, DalvedexFirmwareVersion and the drive type, and
		/// InitParams writes the same set, so that RestoreBackupParams undoes exactly what
		/// InitParams changed.
		/// </summary>
		public bool InitParamsBackup()
		{
			var ok = true;
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("UM");
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("SP");
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("AC");
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("DC");
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("SD");
			ok = ok && ProfileParamsBackup.CreateWithDefaultValue("CA[53]");

			if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
			{
				ok = ok && ProfileParamsBackup.CreateWithDefaultValue("FF[4]");
			}
			if (_targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
			{
				ok = ok && ProfileParamsBackup.CreateWithDefaultValue("RM");
			}

			if (!DalvedexFirmwareVersion)
			{
				ok = ok && ProfileParamsBackup.CreateWithDefaultValue("CA[68]");
				ok = ok && ProfileParamsBackup.CreateWithDefaultValue("CA[69]");
				ok = ok && ProfileParamsBackup.CreateWithDefaultValue("CA[70]");
				if (TargetModel.NGDriveType != HardwareType.SinglePhase)
				{
					ok = ok && ProfileParamsBackup.CreateWithDefaultValue("MR[1]");
				}
			}

			if (!ProfileParamsBackup.ReadAllFromDrive(true))
			{
				return false;
			}
			return ok;
		}

		/// <summary>
		/// SP takes the already-scaled Velocity. The results of the individual updates are ignored,
		/// so only the send result is returned.
		/// </summary>
		public bool InitParams()
		{
			ProfileParams.UpdateParamWithNumber("UM", 3);
			ProfileParams.UpdateParamWithNumber("SP", Velocity);
			ProfileParams.UpdateParamWithNumber("AC", 1000000.0);
			ProfileParams.UpdateParamWithNumber("DC", 1000000.0);
			ProfileParams.UpdateParamWithNumber("SD", 1000000.0);
			ProfileParams.UpdateParamWithNumber("CA[53]", 0);

			if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
			{
				ProfileParams.UpdateParamWithNumber("FF[4]", 0);
			}
			if (_targetModel.FirmwareMainVersion >= NotationConventions.RefererenceModeFirmwareVersion)
			{
				ProfileParams.UpdateParamWithNumber("RM", 0);
			}

			if (!DalvedexFirmwareVersion)
			{
				ProfileParams.UpdateParamWithNumber("CA[68]", 0);
				ProfileParams.UpdateParamWithNumber("CA[69]", 0);
				ProfileParams.UpdateParamWithNumber("CA[70]", 0);
				if (TargetModel.NGDriveType != HardwareType.SinglePhase)
				{
					ProfileParams.UpdateParamWithNumber("MR[1]", 0);
				}
			}
			if (!ProfileParams.SendAllParametersToDrive(true))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Meaningful only after InitParamsBackup has read the values from the drive.
		/// </summary>
		public bool RestoreBackupParams()
		{
			return ProfileParamsBackup.SendAllParametersToDrive(true);
		}

		#endregion Backup and Restore

		#endregion Drive Operation methods

		#region Tuning Methods

		/// <summary>
		/// In Auto mode a zero Displacement or Velocity returns false before any division. The step
		/// is Displacement / (Velocity × 4000): 716 and 512 give 716 / 2048000, about 0.00035.
		/// Manual mode uses a fixed step of 0.0005.
		/// </summary>
		public bool CalculateExperimentalData()
		{
			if (Auto)
			{
				if (Displacement == 0 || Velocity == 0)
				{
					return false;
				}
			}
			var deltaX = Auto ? Displacement / (double)(Velocity * ExperimentCapacity) : 0.0005;
			SinEncoderExpModel = new double[ExperimentCapacity];
			CosEncoderExpModel = new double[ExperimentCapacity];
			ExpSimX = new double[ExperimentCapacity];
			for (var i = 0; i < ExperimentCapacity; i++)
			{
				ExpSimX[i] = i * deltaX;
				SinEncoderExpModel[i] = SinEncoderExp[i] - TeoreticalOffset;
				CosEncoderExpModel[i] = CosEncoderExp[i] - TeoreticalOffset;
			}


			// Negates both model samples at the flagged indices for this sensor setup, so the plot
			// shows the same sign convention as the simulation.
			if ((SensorID == SensorID.ResolverPortB) && ((int)Commands.GetValueAsNumber("CA[34]", typeof(int)) > 0))
			{
				for (int i = 0; i < ExperimentCapacity; i++)
				{
					if (!MathUtils.AlmostEqual(TopReadingFlag[i], 0, 1e-4))
					{
						SinEncoderExpModel[i] = -SinEncoderExpModel[i];
						CosEncoderExpModel[i] = -CosEncoderExpModel[i];
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Checks the motion values first, then ParameterB, and returns before writing any array or
		/// command.
		/// </summary>
		public CalcSimResult CalculateSimulationData()
		{
			if (Auto)
			{
				if (Displacement == 0 || Velocity == 0)
				{
					return CalcSimResult.MotionError;
				}
			}

			if (MathUtils.AlmostEqual(ParameterB, 0, 1e-10))
			{
				return CalcSimResult.ParameterError;
			}

			// The phase round trip gives back about the same integer in CA[9]. For example, B = 1
			// and B2 = 0.1 give 3277, then atan(3277 / -32768) ≈ -5.7114°, and tan(-5.7114°) ×
			// -32768 ≈ 3277.
			var parameterCosphase = (int)Math.Round(ParameterB2 * 32768 / ParameterB);
			var parameterSinGain = (int)Math.Round(ParameterB * 32768);
			var parameterCosPhase = Math.Round(Math.Atan(parameterCosphase / -32768.0) * 180 / Math.PI, CommandValueDigitsNumber);
			var parameterSinOffset = (int)Math.Round(ParameterM);
			var parameterCosOffset = (int)Math.Round(ParameterN);
			// CA[13] is later rebuilt from this value. For example, B = 0.9 gives a sine gain of
			// 29491, then 0.89999, and then 29491 again.
			var parameterCosGain = Math.Round(parameterSinGain / 32768.0, CommandValueDigitsNumber);

			double sumAmp = 0;

			SinEncoderSimModel = new double[ExperimentCapacity];
			CosEncoderSimModel = new double[ExperimentCapacity];

			for (var i = 0; i < ExperimentCapacity; i++)
			{
				// The sine is shifted by M and scaled by B. The cosine is shifted by N, and the
				// sine times B2/B is removed from it. sumAmp collects the squared radius of each
				// point.
				SinEncoderSimModel[i] = (SinEncoderExp[i] - ParameterM) * ParameterB;
				CosEncoderSimModel[i] = CosEncoderExp[i] - ParameterN - ((SinEncoderSimModel[i] * ParameterB2) / ParameterB);
				sumAmp += SinEncoderSimModel[i] * SinEncoderSimModel[i] + CosEncoderSimModel[i] * CosEncoderSimModel[i];
			}

			if ((SensorID == SensorID.ResolverPortB) && ((int)Commands.GetValueAsNumber("CA[34]", typeof(int)) > 0))
			{
				for (int i = 0; i < ExperimentCapacity; i++)
				{
					if (!MathUtils.AlmostEqual(TopReadingFlag[i], 0, 1e-4))
					{
						SinEncoderSimModel[i] = -SinEncoderSimModel[i];
						CosEncoderSimModel[i] = -CosEncoderSimModel[i];
					}
				}
			}

			// Mean square radius over all samples. It is taken before the sign flip, which
			// squaring would not change.
			sumAmp = sumAmp / ExperimentCapacity;



			// Here the axis amplitude limit is calculated and saved for later usage on Plot Panel
			var i1 = (int)Math.Round(sumAmp * 2.25);
			// i1 and i2 are 2.25 and 0.25 times the mean, so their square roots are 1.5 and 0.5
			// times the RMS radius. With a mean of 4,000,000, i1 = 9,000,000 gives amp = 3000 /
			// 3085 ≈ 0.97245, which lies within the 0.5 to 1.43 range. When amp is clamped, i1 is
			// rebuilt from the clamped value.
			var i2 = (int)Math.Round(sumAmp * 0.25);
			var amp = Math.Round(Math.Pow(i1, 0.5) / SignalDevider, CommandValueDigitsNumber);
			if (amp < 0.5)
			{
				amp = 0.5;
				i1 = (int)Math.Round(Math.Pow(amp * SignalDevider, 2));
			}
			if (amp > 1.43)
			{
				amp = 1.43;
				i1 = (int)Math.Round(Math.Pow(amp * SignalDevider, 2));
			}

			// The same as amp but clamped to 0.05 to 0.49. With a mean of 4,000,000, i2 =
			// 1,000,000 gives 1000 / 3085 ≈ 0.32415.
			var amp1 = Math.Round(Math.Pow(i2, 0.5) / SignalDevider, CommandValueDigitsNumber);
			if (amp1 < 0.05)
			{
				amp1 = 0.05;
				i2 = (int)Math.Round(Math.Pow(amp1 * SignalDevider, 2));
			}
			if (amp1 > 0.49)
			{
				amp1 = 0.49;
				i2 = (int)Math.Round(Math.Pow(amp1 * SignalDevider, 2));
			}

			UpperLimitX = new double[361];
			UpperLimitY = new double[361];
			LowerLimitX = new double[361];
			LowerLimitY = new double[361];
			var upperRadius = Math.Sqrt(i1);
			var lowerRadius = Math.Sqrt(i2);
			// Points are placed at one-degree steps, and index LimitSize then repeats index 0 to
			// close each circle.
			for (var i = 0; i < LimitSize; i++)
			{
				UpperLimitX[i] = upperRadius * Math.Cos((Math.PI * i) / 180);
				UpperLimitY[i] = upperRadius * Math.Sin((Math.PI * i) / 180);
				LowerLimitX[i] = lowerRadius * Math.Cos((Math.PI * i) / 180);
				LowerLimitY[i] = lowerRadius * Math.Sin((Math.PI * i) / 180);
			}
			UpperLimitX[LimitSize] = UpperLimitX[0];
			UpperLimitY[LimitSize] = UpperLimitY[0];
			LowerLimitX[LimitSize] = LowerLimitX[0];
			LowerLimitY[LimitSize] = LowerLimitY[0];

			// These calls update Commands in memory only; nothing in this method sends them to the
			// drive. CA[48] and CA[49] come from the rounded amp values, so they can differ
			// slightly from i1 and i2.
			Commands.UpdateParamWithNumber("CA[9]", (int)Math.Round(Math.Tan(parameterCosPhase * Math.PI / 180) * -32768));
			Commands.UpdateParamWithNumber("CA[11]", parameterSinOffset);
			Commands.UpdateParamWithNumber("CA[12]", parameterCosOffset);
			Commands.UpdateParamWithNumber("CA[13]", (int)Math.Round(parameterCosGain * 32768));

			Commands.UpdateParamWithNumber("CA[48]", (int)Math.Round(Math.Pow(amp * SignalDevider, 2)));
			Commands.UpdateParamWithNumber("CA[49]", (int)Math.Round(Math.Pow(amp1 * SignalDevider, 2)));
			return CalcSimResult.Successful;
		}

		/// <summary>
		/// Copies the test samples without subtracting TeoreticalOffset, unlike the experiment
		/// data, and uses the same step rule.
		/// </summary>
		public bool CalculateTestData()
		{
			if (Auto)
			{
				if (Displacement == 0 || Velocity == 0)
				{
					return false;
				}
			}
			var deltaX = Auto ? Displacement / (double)(Velocity * ExperimentCapacity) : 0.0005;
			SinEncoderTestModel = new double[ExperimentCapacity];
			CosEncoderTestModel = new double[ExperimentCapacity];
			TestX = new double[ExperimentCapacity];
			for (var i = 0; i < ExperimentCapacity; i++)
			{
				TestX[i] = i * deltaX;
				SinEncoderTestModel[i] = SinEncoderTest[i];
				CosEncoderTestModel[i] = CosEncoderTest[i];
			}
			return true;
		}

		/// <summary>
		/// Fills the four parameters from the raw experiment arrays by ref and returns false when
		/// the reported status is non-zero.
		/// </summary>
		public bool CalculateCalibrationParameters()
		{
			var status = 0;
			A10.A10_M1(SinEncoderExp, CosEncoderExp,
				ref ParameterB, ref ParameterB2, ref ParameterM, ref ParameterN, ref status);

			if (status != 0)
			{
				return false;
			}
			return true;
		}

		#endregion Tuning Methods

		#region Helper methods

		public override int GetTimeStep()
		{
			return TunerParamsModel.GetSampleTime(Loop.Current, _targetModel);
		}

		#endregion Helper methods
		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so that an unsubscribe between the null check and
			// the call cannot cause a null invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion INotifyPropertyChanged implementation

		#endregion Methods
	}
}
