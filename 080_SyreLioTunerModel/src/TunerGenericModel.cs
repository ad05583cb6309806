/*
 * Holds one shared set of tuning sub-models and controllers, covering the current loop, sensors,
 * commutation, velocity/position, the sine test and display units, and raises change notifications
 * for them. Field initializers create the controllers and display units, and the constructor
 * creates every other sub-model, so a new instance starts fully populated. Callers read and
 * replace parts through properties. They then call the On... methods to notify subscribers,
 * because assigning a property raises no event by itself. Reset and OnPlantsChanged chain these
 * notifications in a fixed order.
 */
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.Commutation;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Tuner.Model.SensorCalibration;
using SyreLio.Tuner.Model.Velocity_Position;
using System;

namespace SyreLio.Tuner.Model
{
	public class TunerGenericModel
	{
		public const int MAX_PLANTS = 64;

		/// <summary>
		/// Subscribers receive the stage that finished in StageEventArgs.CurrentStage; the event is
		/// raised only when a caller invokes OnStageEnded.
		/// </summary>
		public event EventHandler<StageEventArgs> StageEnded;
		/// <summary>
		/// Checks for subscribers first, so with none attached the call does nothing instead of
		/// throwing on a null delegate.
		/// </summary>
		public void OnStageEnded(AutoTuningStageEnum currentStage)
		{
			if (StageEnded != null)
				StageEnded(this, new StageEventArgs() { CurrentStage = currentStage });
		}

		private SineTestModel _sineTestModel;

		/// <summary>
		/// The current and all four velocity/position controllers start as fresh instances, so
		/// these properties are non-null until a caller assigns null. The identification, design,
		/// sensor, commutation and velocity members are created by the constructor.
		/// </summary>
		private CurrentControllerClass _controller = new CurrentControllerClass();

		public CurrentControllerClass Controller
		{
			get { return _controller; }
			set { _controller = value; }
		}

		private CurrentPlantClosedLoopIdentModel _closeLoopIdentModel;
		private CurrentPlantOpenLoopIdentModel _openLoopIdentModel;
		private CurrentIdentModel _identData;


		private CurrentDesignModel _currentDesignModel;

		private VelocityControllerClass _velocityController = new VelocityControllerClass();
		private PositionControllerClass _positionController = new PositionControllerClass();
		private VelocityControllerClass _gantryVelocityController = new VelocityControllerClass();
		private PositionControllerClass _gantryPositionController = new PositionControllerClass();

		public SineTestModel SineTestModel
		{
			get { return _sineTestModel; }
			set { _sineTestModel = value; }
		}

		public bool PlantsChangingByFileLoading { get; set; }

		/// <summary>
		/// Every sub-model whose field has no initializer is built here, so all getters return
		/// non-null objects right after construction.
		/// </summary>
		public TunerGenericModel()
		{
			_sineTestModel = new SineTestModel();
			_closeLoopIdentModel = new CurrentPlantClosedLoopIdentModel();
			_openLoopIdentModel = new CurrentPlantOpenLoopIdentModel();
			_identData = new CurrentIdentModel();
			_currentDesignModel = new CurrentDesignModel();
			_sensorCalibrationModel = new SensorCalibrationModel();
			_sensorModel = new SensorModel();
			_commutationModel = new CommutationModel();
			_commutationDataModel = new CommutationDataModel();
			_velocityGeneralData = new VelocityGeneralDataModel();
			_velocityIdData = new VelocityFastIdDataModel();
			_velocityFastIdModel = new VelocityFastIdModel();
			_velocityPositionData = new VelocityPositionModel();
			_velPosDesignDataModel = new VelPosDesignDataModel();
		}

		/// <summary>
		/// Replaces only the primary velocity and position controllers with fresh instances. The
		/// current controller, the gantry controllers and all data models keep their state. It then
		/// raises both change events so views rebuild from the new controllers.
		/// </summary>
		public void Reset()
		{
			_velocityController = new VelocityControllerClass();
			_positionController = new PositionControllerClass();

			OnPlantsChanged();
		}

		/// <summary>
		/// Raises the velocity event before the current event. A subscriber to the current event
		/// can therefore rely on velocity listeners having already run.
		/// </summary>
		public void OnPlantsChanged()
		{
			OnVelocityControllerAndPlantChanged();
			OnCurrentControllerAndPlantChanged();
		}

		#region CurrentController Section

		/// <summary>
		/// The identification models below use private setters, and no code in this class assigns
		/// them after construction, so they stay the constructor's instances for the object's
		/// lifetime.
		/// </summary>
		public CurrentPlantClosedLoopIdentModel CloseLoopIdentModel
		{
			get { return _closeLoopIdentModel; }
			private set { _closeLoopIdentModel = value; }
		}

		public CurrentPlantOpenLoopIdentModel OpenLoopIdentModel
		{
			get { return _openLoopIdentModel; }
			private set { _openLoopIdentModel = value; }
		}

		public CurrentIdentModel CurrentIdentData
		{
			get { return _identData; }
			private set { _identData = value; }
		}

		/// <summary>
		/// Unlike the identification models, the design model has a public setter. A caller may
		/// swap it, or set it to null, without any event being raised.
		/// </summary>
		public CurrentDesignModel CurrentDesignData
		{
			get { return _currentDesignModel; }
			set { _currentDesignModel = value; }
		}

		public event EventHandler CurrentControllerAndPlantChangedEvent;
		public void OnCurrentControllerAndPlantChanged()
		{
			if (CurrentControllerAndPlantChangedEvent != null)
				CurrentControllerAndPlantChangedEvent(this, EventArgs.Empty);
		}

		#endregion CurrentController Section

		#region Sensors Section

		private SensorCalibrationModel _sensorCalibrationModel;
		private SensorModel _sensorModel;

		public SensorCalibrationModel SensorCalibrationData
		{
			get { return _sensorCalibrationModel; }
			set { _sensorCalibrationModel = value; }
		}

		public SensorModel SensorData
		{
			get { return _sensorModel; }
			set { _sensorModel = value; }
		}

		#endregion Sensors Section

		#region Commutation Section

		private CommutationModel _commutationModel;
		private CommutationDataModel _commutationDataModel;

		public CommutationModel CommutationModel
		{
			get { return _commutationModel; }
			set { _commutationModel = value; }
		}

		public CommutationDataModel CommutationData
		{
			get { return _commutationDataModel; }
			set { _commutationDataModel = value; }
		}

		#endregion Commutation Section

		#region Velocity Section

		private VelocityGeneralDataModel _velocityGeneralData;
		private VelocityFastIdDataModel _velocityIdData;
		private VelocityFastIdModel _velocityFastIdModel;

		/// <summary>
		/// These velocity models also keep private setters, so outside code can change their
		/// contents but cannot replace the instances.
		/// </summary>
		public VelocityGeneralDataModel VelocityGeneralData
		{
			get { return _velocityGeneralData; }
			private set { _velocityGeneralData = value; }
		}

		public VelocityFastIdDataModel VelocityIdData
		{
			get { return _velocityIdData; }
			private set { _velocityIdData = value; }
		}

		public VelocityFastIdModel VelocityFastIdModel
		{
			get { return _velocityFastIdModel; }
			private set { _velocityFastIdModel = value; }
		}

		/// <summary>
		/// Occurs whenever the velocity controller or the velocity plants tables are changed.
		/// </summary>
		public event EventHandler VelocityControllerAndPlantChangedEvent;
		/// <summary>
		/// These four controller setters accept any value, including null, and raise no event.
		/// Callers must call OnVelocityControllerAndPlantChanged themselves after assigning one.
		/// </summary>
		public VelocityControllerClass VelocityController
		{
			get { return _velocityController; }
			set { _velocityController = value; }
		}

		public SyreLio.Tuner.A.AF.PositionControllerClass PositionController
		{
			get { return _positionController; }
			set { _positionController = value; }
		}

		/// <summary>
		/// The gantry pair is separate from the primary pair and is not touched by Reset.
		/// </summary>
		public VelocityControllerClass GantryVelocityController
		{
			get { return _gantryVelocityController; }
			set { _gantryVelocityController = value; }
		}

		public SyreLio.Tuner.A.AF.PositionControllerClass GantryPositionController
		{
			get { return _gantryPositionController; }
			set { _gantryPositionController = value; }
		}

		/// <summary>
		/// Fires the VelocityControllerAndPlantChanged event
		/// </summary>
		public void OnVelocityControllerAndPlantChanged()
		{
			if (VelocityControllerAndPlantChangedEvent != null)
				VelocityControllerAndPlantChangedEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fires the VelocityPlantChangedEvent
		/// </summary>
		public void OnVelocityPlantChanged()
		{
			// Forwards the notification to the velocity general data model. It does not raise this
			// class's VelocityControllerAndPlantChangedEvent, so subscribers of that event are not
			// told.
			VelocityGeneralData.OnVelocityPlantChanged();
		}

		#endregion Velocity Section

		#region Velocity Section

		private VelocityPositionModel _velocityPositionData;

		public VelocityPositionModel VelocityPositionData
		{
			get { return _velocityPositionData; }
			private set { _velocityPositionData = value; }
		}

		private VelPosDesignDataModel _velPosDesignDataModel;

		public VelPosDesignDataModel VelPosDesignData
		{
			get { return _velPosDesignDataModel; }
			private set { _velPosDesignDataModel = value; }
		}

		#endregion

		#region UserUnitsSection

		/// <summary>
		/// Created by its field initializer rather than in the constructor, so it exists before the
		/// constructor body runs.
		/// </summary>
		SyreLio.Target.Model.UserUnits.DriveDisplayUnitsModel _displayUnitsModel = new SyreLio.Target.Model.UserUnits.DriveDisplayUnitsModel();

		public SyreLio.Target.Model.UserUnits.DriveDisplayUnitsModel DisplayUnitsModel
		{
			get { return _displayUnitsModel; }
			set { _displayUnitsModel = value; }
		}

		#endregion
	}

	/// <summary>
	/// Carries the finished auto-tuning stage from OnStageEnded to StageEnded subscribers.
	/// </summary>
	public class StageEventArgs : EventArgs
	{
		public AutoTuningStageEnum CurrentStage { get; set; }
	}
}
