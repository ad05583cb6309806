using System;
using System.Collections.Generic;
using Common.Logging;
using SyreLio.Activity.Model.Toolset;

namespace SyreLio.Activity.Model
{
	/// <summary>
	/// Base of the application's activities: a set of toolsets (filled from the object
	/// definitions) of which one is current, and the activation state.
	/// </summary>
	public abstract class ActivityModel : IActivityModel
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ActivityModel));

		private bool _active;
		private IToolsetModel _currentToolset;
		private IList<IToolsetModel> _toolsetModels = new List<IToolsetModel>();
		private readonly ActivityType _activityType;
		private readonly GMASDriveMode _gmasDriveMode;

		protected ActivityModel(ActivityType activityType, GMASDriveMode gmasDriveMode)
		{
			_activityType = activityType;
			_gmasDriveMode = gmasDriveMode;
			ReadyForDeactivation = true;
		}

		public event BeforeActivationHandler BeforeActivationEvent;
		public event ActivationHandler ActivationEvent;
		public event CurrentToolsetChangeHandler CurrentToolsetChangeEvent;

		/// <summary>
		/// BeforeActivationEvent is raised before the flag changes and ActivationEvent after it;
		/// setting the current value again raises nothing.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set
			{
				if (_active == value)
					return;
				try
				{
					if (BeforeActivationEvent != null)
						BeforeActivationEvent(value);
				}
				catch (Exception ex)
				{
					log.Error("Exception when throwing BeforeActivationEvent", ex);
				}
				_active = value;
				try
				{
					if (ActivationEvent != null)
						ActivationEvent(value);
				}
				catch (Exception ex)
				{
					log.Error("Exception when throwing ActivationEvent", ex);
				}
			}
		}

		public bool ReadyForDeactivation { get; set; }

		public GMASDriveMode MyGMASDriveMode
		{
			get { return _gmasDriveMode; }
		}

		public ActivityType MyActivityType
		{
			get { return _activityType; }
		}

		/// <summary>
		/// Handlers get the toolset left first and the new one second.
		/// </summary>
		public IToolsetModel CurrentToolset
		{
			get { return _currentToolset; }
			set
			{
				if (_currentToolset == value)
					return;
				IToolsetModel oldToolset = _currentToolset;
				_currentToolset = value;
				try
				{
					if (CurrentToolsetChangeEvent != null)
						CurrentToolsetChangeEvent(oldToolset, _currentToolset);
				}
				catch (Exception ex)
				{
					log.Error("Exception when throwing CurrentToolsetChangeEvent", ex);
				}
			}
		}

		/// <summary>
		/// The toolsets of this activity, in the order the object definitions list them; null
		/// is kept out as an empty list.
		/// </summary>
		public IList<IToolsetModel> ToolsetModels
		{
			get { return _toolsetModels; }
			set { _toolsetModels = value ?? new List<IToolsetModel>(); }
		}

		public IList<IToolsetModel> GetToolsets()
		{
			return _toolsetModels;
		}
	}

	/// <summary>
	/// Setting up the whole system: controllers, drives and networks.
	/// </summary>
	public class SystemConfigActivityModel : ActivityModel
	{
		public SystemConfigActivityModel()
			: base(ActivityType.SystemConfiguration, GMASDriveMode.GMAS)
		{
		}
	}

	/// <summary>
	/// Setting up and moving the axes of a controller.
	/// </summary>
	public class GmasSetupAndMotionActivityModel : ActivityModel
	{
		public GmasSetupAndMotionActivityModel()
			: base(ActivityType.GmasSetupAndMotion, GMASDriveMode.GMAS)
		{
		}
	}

	/// <summary>
	/// Writing programs for a controller.
	/// </summary>
	public class GmasProgrammingActivityModel : ActivityModel
	{
		public GmasProgrammingActivityModel()
			: base(ActivityType.GmasProgramming, GMASDriveMode.GMAS)
		{
		}
	}

	/// <summary>
	/// Writing programs for a drive.
	/// </summary>
	public class DriveProgrammingActivityModel : ActivityModel
	{
		public DriveProgrammingActivityModel()
			: base(ActivityType.DriveProgramming, GMASDriveMode.Drive)
		{
		}
	}

	/// <summary>
	/// Setting up, tuning and moving a drive.
	/// </summary>
	public class DriveSetupAndMotionActivityModel : ActivityModel
	{
		public DriveSetupAndMotionActivityModel()
			: base(ActivityType.DriveSetupAndMotion, GMASDriveMode.Drive)
		{
		}
	}
}
