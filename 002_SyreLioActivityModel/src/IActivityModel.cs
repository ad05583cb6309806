using System;
using System.Collections.Generic;
using SyreLio.Activity.Model.Toolset;


namespace SyreLio.Activity.Model
{
	/// <summary>
	/// Activity types
	/// </summary>
	public enum ActivityType
	{
		/// <summary>
		/// Kinds of activity page the application can show.
		/// </summary>
		UpdatesAndNews,
		SystemConfiguration,
		DriveSetupAndMotion,
		DriveProgramming,
		GmasSetupAndMotion,
		GmasProgramming,
		Tools,
        ApplicationManager,
        SystemConfigurationEtherCAT
	}

	/// <summary>
	/// Selects whether an activity works with a GMAS or a drive.
	/// </summary>
	public enum GMASDriveMode { GMAS, Drive }

	/// <summary>
	/// This delegate represents a method that is called when activity is about to be activated or deactivated
	/// </summary>
	/// <param name="active">Activate this activity</param>
	public delegate void BeforeActivationHandler(bool active);

	/// <summary>
	/// This delegate represents a method that is called when a current layout of the selected tool is changed
	/// </summary>
	/// <param name="newLayout">New layout</param>
	public delegate void CurrentLayoutChangeHandler(Core.UI.ToolContainer.ToolLayout newLayout);

	/// <summary>
	/// This delegate represents a method that is called when the selected toolset is changed
	/// </summary>
	/// <param name="oldModel">Old model</param>
	/// <param name="newModel">New model</param>
	public delegate void CurrentToolsetChangeHandler(IToolsetModel oldModel, IToolsetModel newModel);

	/// <summary>
	/// This delegate represents a method that is called when activity activation/deactivation is performed
	/// </summary>
	/// <param name="active">Activate this activity</param>
	public delegate void ActivationHandler(bool active);


	/// <summary>
	/// Interface for activity inplementation
	/// </summary>
	public interface IActivityModel
	{
		/// <summary>
		/// Flag: is this activity active
		/// </summary>
		bool Active { get; set; }

		/// <summary>
		/// Set by the activity to tell whether it may be deactivated now.
		/// </summary>
		bool ReadyForDeactivation { get; set; }

		GMASDriveMode MyGMASDriveMode { get; }

		/// <summary>
		/// Selected toolset model
		/// </summary>
		IToolsetModel CurrentToolset { get; set; }

		/// <summary>
		/// Type of the activity
		/// </summary>
		ActivityType MyActivityType { get; }
		/// <summary>
		/// Returns a collection of toolset models in this activity
		/// </summary>
		IList<IToolsetModel> ToolsetModels { get; }

		/// <summary>
		/// Returns the toolsets of this activity.
		/// </summary>
		IList<IToolsetModel> GetToolsets();

		/// <summary>
		/// This event is triggered when activity is being activated or deactivated
		/// </summary>
		event BeforeActivationHandler BeforeActivationEvent;

		/// <summary>
		/// This event is triggered when activity activation or deactivation is performed
		/// </summary>
		event ActivationHandler ActivationEvent;

		/// <summary>
		/// This event is triggered when the selected toolset is changed
		/// </summary>
		event CurrentToolsetChangeHandler CurrentToolsetChangeEvent;
	}
}
