using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.CurrentPageModel.Model;

namespace SyreLio.Tuner.ViewModel
{
	/// <summary>
	///   ProtectionsPage view model
	/// </summary>
	public class ProtectionsPageVM : TunerBaseVM
	{
		#region Fields

		#region Main - properties field

		/// <summary>
		/// Holds the data section of the protections page
		/// </summary>
		private ProtectionsPageModel model;

		/// <summary>
		///   Is position loop config
		/// </summary>
		private bool _positionEnabled;

		/// <summary>
		///   Is velocity loop config
		/// </summary>
		private bool _velocityEnabled;

		/// <summary>
		/// Holds the yaw parameters visibility tag
		/// </summary>
		private bool _yawEnabled;

		/// <summary>
		/// Holds the Step operation mode tag
		/// </summary>
		private bool _isStepperMode;

		#endregion Main - properties field

		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets or sets the model as ProtectionsPageModel
		/// </summary>
		public ProtectionsPageModel Model
		{
			get
			{
				return model;
			}
			set
			{
				// Events are moved only when the instance really changes. This keeps at most one
				// ParameterChanged subscription on the current model and none on the old one.
				if (model != value)
				{
					if (model != null)
					{
						UnRegisterModelEvents();
					}
					model = value;
					if (model != null)
					{
						RegisterModelEvents();
					}
				}
			}
		}

		/// <summary>
		///   Gets or sets the position enabled.
		/// </summary>
		public bool PositionEnabled
		{
			get { return _positionEnabled; }
			set
			{
				// The change notification is raised only on a real change, so repeated checks of
				// the configuration do not refresh bindings.
				if (_positionEnabled != value)
				{
					_positionEnabled = value;
					RaisePropertyChanged("PositionEnabled");
				}
			}
		}

		/// <summary>
		///   Gets or sets the velocity enabled.
		/// </summary>
		public bool VelocityEnabled
		{
			get { return _velocityEnabled; }
			set
			{
				if (_velocityEnabled != value)
				{
					_velocityEnabled = value;
					RaisePropertyChanged("VelocityEnabled");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the yaw parameters are visible or not
		/// </summary>
		public bool YawEnabled
		{
			get
			{
				return _yawEnabled;
			}
			set
			{
				if (_yawEnabled != value)
				{
					_yawEnabled = value;
					RaisePropertyChanged("YawEnabled");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether Step operation mode
		/// </summary>
		public bool IsStepperMode
		{
			get
			{
				return _isStepperMode;
			}
			set
			{
				if (_isStepperMode != value)
				{
					_isStepperMode = value;
					RaisePropertyChanged("IsStepperMode");
				}
			}
		}
		#endregion Properties

		#region Construction and Initiation

		/// <summary>
		///   Initializes a new instance of the <see cref = "ProtectionsPageVM" /> class.
		/// </summary>
		public ProtectionsPageVM()
		{
			TunerPageID = TunerPageModelID.Protections;
			// The model property names this page handles, listed in the same order as the
			// parameters read in GetDriveData.
			PropertyNames = new List<string>
			                    {
			                      "PositionErrorWindow",
			                      "VelocityErrorWindow",
			                      "YawPositionError",
			                      "CurrentLimit",
			                      "VelocityLimit",
			                      "TimeDuration",
			                      "OvervoltageThreshold",
			                      "UndervoltageThreshold"
			                    };
		}

		/// <summary>
		/// Handles the specific events that need to be registered for the section
		/// </summary>
		/// <param name="configModel">The config model.</param>
		public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
		{
			base.RegisterConfigModelEvents(configModel);
			configModel.AxisControlConfigChangedEvent += ConfigChanged;
			configModel.OperationModeConfigChangedEvent += ConfigChanged;
			// InitEnded also recomputes the enable flags, so the page matches the configuration
			// once initialization finishes.
			configModel.InitEndedEvent += ConfigChanged;
		}

		/// <summary>
		/// Handles the specific events that need to be Unregistered for the section
		/// </summary>
		/// <param name="configModel">The config model.</param>
		public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
		{
			base.UnregisterConfigModelEvents(configModel);
			// These must mirror the registrations above, or the old config model would keep
			// calling this page.
			configModel.AxisControlConfigChangedEvent -= ConfigChanged;
			configModel.OperationModeConfigChangedEvent -= ConfigChanged;
			configModel.InitEndedEvent -= ConfigChanged;
		}

		/// <summary>
		///   Handles the Changed event of the Config control.
		/// </summary>
		/// <param name = "sender">The source of the event.</param>
		/// <param name = "args">The <see cref = "System.EventArgs" /> instance containing the event data.</param>
		private void ConfigChanged(object sender, EventArgs args)
		{
			CheckOperationModeAndControlConfig();
		}
		#endregion Construction and Initiation

		#region Methods

		/// <summary>
		///   the function gets the necessary data from the drive.
		/// </summary>
		public override void GetDriveData(UpdateSource source)
		{
			// first we gotta unhook from the event so we wont raise it when initializing
			UnRegisterModelEvents();
			// This runs while the model events are unhooked, so the flags reflect the current
			// configuration before any field is filled. The assignments below then do not echo
			// back to the drive through Model_ParameterChanged.
			CheckOperationModeAndControlConfig();
			//Init the view with the data from the drive.
			model.PositionErrorWindow = ToolModel.GetBestParamValueAsInteger("ER[3]");
			model.VelocityErrorWindow = ToolModel.GetBestParamValueAsInteger("ER[2]");
			// The yaw error is read from ER[5] when no drive is selected, the drive is offline, or
			// its firmware main version is at least PhaseAdvancedFirmwareVersion. A connected
			// drive with older firmware gets 0 instead of a read.
			if (ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion )
			{
				model.YawPositionError = ToolModel.GetBestParamValueAsInteger("ER[5]");
			}
			else
			{
				model.YawPositionError = 0;
			}
			model.CurrentLimit = ToolModel.GetBestParamValueAsFloat("CL[2]");
			model.VelocityLimit = ToolModel.GetBestParamValueAsFloat("CL[3]") ;
			model.TimeDuration = ToolModel.GetBestParamValueAsFloat("CL[4]");
			
			model.OvervoltageThreshold = ToolModel.GetBestParamValueAsInteger("XP[1]");
			model.UndervoltageThreshold = ToolModel.GetBestParamValueAsInteger("XP[13]");
			// Hook the model again only after every field is loaded, so only later user edits are
			// written to the drive.
			RegisterModelEvents();
		}

		/// <summary>
		/// Checks the operation mode and configuration.
		/// </summary>
		private void CheckOperationModeAndControlConfig()
		{
			bool isTorqueConfig = ConfigModel.OperationModeConfig == OperationModeEnum.Torque;
			bool isCustomConfig = ConfigModel.OperationModeConfig == OperationModeEnum.Custom;
			IsStepperMode = ConfigModel.OperationModeConfig == OperationModeEnum.Stepper;
			// Position fields are off for Custom, Torque and Steppers. Custom still keeps velocity
			// enabled, as the next line shows.
			PositionEnabled = !isCustomConfig && !isTorqueConfig && !IsStepperMode;
			VelocityEnabled = !isTorqueConfig && !IsStepperMode;
			bool isConfigSuitableForYawProperties = (ConfigModel.AxisControlConfig == AxisControlEnum.DualLoop && ConfigModel.AxisIdentity == AxisIdentityEnum.Yaw) ||
				(ConfigModel.AxisControlConfig == AxisControlEnum.Planar && ConfigModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.Yaw);
			// Stepper mode always shows the yaw fields. Other modes show them only for a Yaw axis
			// under double-loop control or a Yaw planar axis.
			YawEnabled = IsStepperMode ? true : isConfigSuitableForYawProperties;
			// The whole page is disabled when the axis control config is MainAxisTuning or None.
			Enabled = ConfigModel.AxisControlConfig != AxisControlEnum.MainAxisTuning && ConfigModel.AxisControlConfig != AxisControlEnum.None;
		}

		/// <summary>
		/// Registers the model events.
		/// </summary>
		private void RegisterModelEvents()
		{
			model.ParameterChanged += Model_ParameterChanged;
		}

		/// <summary>
		/// Unregisters the model events.
		/// </summary>
		private void UnRegisterModelEvents()
		{
			model.ParameterChanged -= Model_ParameterChanged;
		}

		/// <summary>
		/// Updates parameters that was changed by user
		/// </summary>
		/// <param name="ChangedParamName">Name of the changed parameter.</param>
		/// <param name="value">The value.</param>
		private void Model_ParameterChanged(string ChangedParamName, object value)
		{
			// Each user edit in the model is written to the drive parameter named by the full
			// parameter name.
			SafelyUpdateParamByFullName(ChangedParamName, value);
		}

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

			// The page model follows the tool model, so it always works against the current tool.
			Model.ToolModel = TunerToolModel;
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
		{
			// Drive updates are ignored unless this page is current and visible. They are also
			// ignored when the change came from the tool itself, so a value written by this page
			// does not return into the model.
			if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
			{
				return;
			}
			switch (args.Name)
			{
				case "ER":
					switch (args.Index)
					{
						case 2:
							// A direct cast unboxes, so NewValue must be boxed as exactly int
							// here, and exactly float in the CL cases. The XP cases use
							// Convert.ToInt32, which also accepts other numeric types.
							model.VelocityErrorWindow = (int)args.NewValue;
							break;

						case 3:
							model.PositionErrorWindow = (int)args.NewValue;
							break;
						// Index 5 is applied whatever the firmware version, unlike the guarded
						// read in GetDriveData.
						case 5:
							model.YawPositionError = (int)args.NewValue;
							break;
					}
					break;

				case "CL":
					switch (args.Index)
					{
						case 2:
							model.CurrentLimit = (float)args.NewValue;
							break;

						case 3:
							model.VelocityLimit = (float)args.NewValue;
							break;

						case 4:
							model.TimeDuration = (float)args.NewValue;
							break;
					}
					break;

				case "XP":
					switch (args.Index)
					{
						case 1:
							model.OvervoltageThreshold = Convert.ToInt32(args.NewValue);
							break;

						case 13:
							model.UndervoltageThreshold = Convert.ToInt32(args.NewValue);
							break;
					}
					break;
			}
		}
		#endregion Methods
	}
}
