/*
 * Page model that binds the calibration inputs to a SensorCalibrationModel and converts each value
 * on the way. Velocity and displacement are multiplied by 512 and floored, and current level is
 * divided by 100. Min and max bounds come from the current settings and are re-read whenever the
 * settings are saved. Automatic mode stays in step both ways with the model's Auto property
 * through PropertyChanged and an equality guard. SensorCalibrationModel must be assigned before
 * ToolModel, because the ToolModel setter writes values through it.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.SensorCalibration;

namespace SyreLio.Tuner.Model
{
	public class SensorCalibrationPageModel : BaseWithRecorderPageModel
	{
		#region Constants

		/// <summary>
		/// Property names used in the change notifications. Each Min/Max setter also raises the
		/// matching value name.
		/// </summary>
		public const string CurrentLevel_PARAM = "CurrentLevel";
		public const string Displacement_PARAM = "Displacement";
		public const string Velocity_PARAM = "Velocity";
		public const string ParametersList1_PARAM = "ParametersList1";

		#endregion Constants

		#region Members

		#region Variables
		
		/// <summary>
		/// Read from the current settings when the object is built, and refreshed in
		/// TuningWizardToolSettings_SettingsSavedEvent.
		/// </summary>
		private double _minVelocity = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinVelocity;
		private double _maxVelocity = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxVelocity;

		private double _minLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinofCL;
		private double _maxLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxofCL;

		private double _minDisplacement = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinDisplacement;
		private double _maxDisplacement = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxDisplacement;

		private TunerGenericModel _genericModel;
		private SensorCalibrationModel _sensorCalibrationModel;
		private bool _isAutomaticMode;
		private double _velocity;
		private double _currentLevel;
		/// <summary>
		/// Overwritten with the default setting whenever ToolModel is assigned.
		/// </summary>
		private double _displacement = 1.4;
		private bool _isVelocityEnabled;
		private bool _isDisplacementEnabled;
		private bool _isCurrentLevelEnabled;
		private bool _excitationSignalAutoCalibration;
		#endregion Variables

		#region ValuesCollection

		private ObservableCollection<IPropItem> _parametersList1 = new ObservableCollection<IPropItem>();

		#endregion ValuesCollection

		#endregion Members

		#region C'tor

		public SensorCalibrationPageModel()
		{
			EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
		}

		/// <summary>
		/// Re-reads all six bounds through the private setters, each of which notifies the bound
		/// and its value. Values already outside the new bounds are not clamped here.
		/// </summary>
		void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
		{
			MinVelocity = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinVelocity;
			MaxVelocity = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxVelocity;

			MinLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinofCL;
			MaxLevel = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxofCL;

			MinDisplacement = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MinDisplacement;
			MaxDisplacement = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxDisplacement;
		}

		#endregion C'tor

		#region Properties

		public override TunerToolModel ToolModel
		{
			get
			{
				return _toolModel as TunerToolModel;
			}
			set
			{
				// Detaches from the old tool first, so a handler is never left on a replaced tool.
				if (_toolModel != null)
				{
					_toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
				}
				base.ToolModel = value;
				// Values reset from the default settings, not the current ones. Each assignment
				// also writes into SensorCalibrationModel, and IsAutomaticMode = true enables the
				// three inputs.
				var calibSettings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings;
				
				CurrentLevel = calibSettings.CurrentLevel;
				Velocity = calibSettings.Velocity;
				Displacement = calibSettings.Displacement;
				IsAutomaticMode = true;
				if (_toolModel != null)
				{
					// The cast gives null when the selected target is not a SingleAxisTargetModel.
					SensorCalibrationModel.TargetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
					_toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
				}
			}
		}

		/// <summary>
		/// Depends on GenericModel having been assigned.
		/// </summary>
		public override RecorderToolModel RecorderModel => GenericModel.SensorData.RecorderModel;

		public TunerGenericModel GenericModel
		{
			get
			{
				return _genericModel;
			}
			set
			{
				_genericModel = value;
			}
		}

		private void ToolModel_SelectedTargetChanged(object sender, Target.Model.TargetSelectionEventArgs eventArgs)
		{
			SensorCalibrationModel.TargetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
		}

		public SensorCalibrationModel SensorCalibrationModel
		{
			get
			{
				return _sensorCalibrationModel;
			}
			// Subscribing lets a change to the model's Auto reach this page. Assigning null throws
			// at the subscription.
			set
			{
				_sensorCalibrationModel = value;
				_sensorCalibrationModel.PropertyChanged += SensorCalibrationData_PropertyChanged;
			}
		}

		public bool IsAutomaticMode
		{
			get
			{
				return _isAutomaticMode;
			}
			set
			{
				SetAutomaticMode(value);
			}
		}

		public double MinVelocity
		{
			get
			{
				return _minVelocity;
			}
			private set
			{
				_minVelocity = value;
				OnPropertyChanged("MinVelocity");
				OnPropertyChanged(Velocity_PARAM);
			}
		}

		public double MaxVelocity
		{
			get
			{
				return _maxVelocity;
			}
			private set
			{
				_maxVelocity = value;
				OnPropertyChanged("MaxVelocity");
				OnPropertyChanged(Velocity_PARAM);
			}
		}

		/// <summary>
		/// No clamping happens here; the attribute only names the bound properties. For example,
		/// 2.5 stores 2.5 here and 1280 in the model.
		/// </summary>
		[DynamicRange("MinVelocity", "MaxVelocity")]
		public double Velocity
		{
			get
			{
				return _velocity;
			}
			set
			{
				_velocity = value;
				SensorCalibrationModel.Velocity = (int)Math.Floor(value * 512.0);
				OnPropertyChanged(Velocity_PARAM);
			}
		}

		public double MinLevel
		{
			get
			{
				return _minLevel;
			}
			private set
			{
				_minLevel = value;
				OnPropertyChanged("MinLevel");
				OnPropertyChanged(CurrentLevel_PARAM);
			}
		}


		public double MaxLevel
		{
			get
			{
				return _maxLevel;
			}
			private set
			{
				_maxLevel = value;
				OnPropertyChanged("MaxLevel");
				OnPropertyChanged(CurrentLevel_PARAM);
			}
		}

		/// <summary>
		/// For example, 75 is stored here and the model receives 0.75.
		/// </summary>
		[DynamicRange("MinLevel", "MaxLevel")]
		public double CurrentLevel
		{
			get
			{
				return _currentLevel;
			}
			set
			{
				_currentLevel = value;
				SensorCalibrationModel.CurrentLevel = value / 100.0;
				OnPropertyChanged(CurrentLevel_PARAM);
			}
		}
		
		public double MinDisplacement
		{
			get
			{
				return _minDisplacement;
			}
			private set
			{
				_minDisplacement = value;
				OnPropertyChanged("MinDisplacement");
				OnPropertyChanged(Displacement_PARAM);
			}
		}

		public double MaxDisplacement
		{
			get
			{
				return _maxDisplacement;
			}
			private set
			{
				_maxDisplacement = value;
				OnPropertyChanged("MaxDisplacement");
				OnPropertyChanged(Displacement_PARAM);
			}
		}

		/// <summary>
		/// For example, 1.4 gives floor(716.8) = 716 in the model.
		/// </summary>
		[DynamicRange("MinDisplacement", "MaxDisplacement")]
		public double Displacement
		{
			get
			{
				return _displacement;
			}
			set
			{
				_displacement = value;
				SensorCalibrationModel.Displacement = (int)Math.Floor(value * 512.0);
				OnPropertyChanged(Displacement_PARAM);
			}
		}

		public bool IsVelocityEnabled
		{
			get
			{
				return _isVelocityEnabled;
			}
			set
			{
				_isVelocityEnabled = value;
				OnPropertyChanged("IsVelocityEnabled");
			}
		}

		public bool IsDisplacementEnabled
		{
			get
			{
				return _isDisplacementEnabled;
			}
			set
			{
				_isDisplacementEnabled = value;
				OnPropertyChanged("IsDisplacementEnabled");
			}
		}

		public bool IsCurrentLevelEnabled
		{
			get
			{
				return _isCurrentLevelEnabled;
			}
			set
			{
				_isCurrentLevelEnabled = value;
				OnPropertyChanged("IsCurrentLevelEnabled");
			}
		}

		/// <summary>
		/// Acts only on a change. It forwards the value to the model, notifies, and then raises
		/// ExcitationSignalCheckedChanged.
		/// </summary>
		public bool ExcitationSignalAutoCalibration
		{
			get => _excitationSignalAutoCalibration;
			set
			{
				if (_excitationSignalAutoCalibration != value)
				{
					_excitationSignalAutoCalibration = value;
					SensorCalibrationModel.ResolverExcitationSignalCalibration = value;
					OnPropertyChanged("ExcitationSignalAutoCalibration");
					ExcitationSignalCheckedChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public ObservableCollection<IPropItem> ParametersList1
		{
			get
			{
				return _parametersList1;
			}
			set
			{
				_parametersList1 = value;
				OnPropertyChanged(ParametersList1_PARAM);
			}
		}
		
		/// <summary>
		/// Reads and writes through ToolModel's generic model, not through this page's GenericModel
		/// property.
		/// </summary>
		public bool IsHoldState
		{
			get
			{
				return ToolModel.GenericModel.SensorData.IsHoldState;
			}
			set
			{
				ToolModel.GenericModel.SensorData.IsHoldState = value;
				OnPropertyChanged("IsHoldState");
			}
		}

		#endregion Properties

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this class's event and then forwards the name to the base class.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
			base.OnPropertyChanged(propertyName, true);
		}

		public event EventHandler ExcitationSignalCheckedChanged;

		#endregion INotifyPropertyChanged implementation

		/// <summary>
		/// Only Auto is handled; every other property name is ignored.
		/// </summary>
		private void SensorCalibrationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Auto":
					SetAutomaticMode(SensorCalibrationModel.Auto);
					break;
			}
		}

		/// <summary>
		/// _isAutomaticMode is set before model.Auto. The model's Auto event then calls back here
		/// with an equal value, and the guard ends the loop.
		/// </summary>
		private void SetAutomaticMode(bool isAutomatic)
		{
			if (_isAutomaticMode != isAutomatic)
			{
				_isAutomaticMode = isAutomatic;
				SensorCalibrationModel.Auto = isAutomatic;
				OnPropertyChanged("IsAutomaticMode");
				IsDisplacementEnabled = isAutomatic;
				IsVelocityEnabled = isAutomatic;
				IsCurrentLevelEnabled = isAutomatic;
			}
		}

		/// <summary>
		/// If PL[1] ≥ CL[1] &gt; 0, the limit is PL/CL × 100; otherwise it is the MaxofCL setting.
		/// The result is capped at MaxofCL and floored to two decimals. For example, PL 5 and CL 3
		/// give 166.666, stored as 166.66 when the setting is higher. CurrentLevel is then lowered
		/// if it is above the new limit.
		/// </summary>
		public void CalculateMaxCurrentLevelLimit()
		{
			var clValue = ToolModel.GetBestParamValueAsDouble("CL[1]");
			var plValue = ToolModel.GetBestParamValueAsDouble("PL[1]");
			var maxCL = plValue >= clValue && clValue > 0 ? (plValue / clValue) * 100 : EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxofCL;

			MaxLevel = 0.01 * Math.Floor(100 * Math.Min(maxCL, EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxofCL));
			CurrentLevel = Math.Min(CurrentLevel, MaxLevel);
		}
	}
}
