/*
 * Runs the tuner's velocity/position verification page: it edits controller and filter parameters
 * through the base filters view model, and owns a motion tool model with its business logic plus a
 * recorder tool model. Entering the page publishes a UI context, attaches both sub tools, and
 * launches or stops motion according to the drive's data-load flag. Leaving the page does the
 * reverse and stops the drive and the recorder. Axis configuration events decide whether the axis
 * is a gantry master, which loads gantry design data and limits the filter wizard tab. Model event
 * subscriptions are detached around gantry loads and drive reads, then reattached.
 */
using SyreLio.Controller.Command;
using SyreLio.Tools.Model;
using SyreLio.Tools.Command.Drive;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.A.AB;
using System.Collections.Generic;
using SyreLio.Tuner.Model.Velocity_Position;
using System;
using SyreLio.Tuner.Command;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Base.Prism;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Action;
using System.Windows;
using Path = System.IO.Path;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using FilterType = SyreLio.Tuner.A.AB.FilterType;

namespace SyreLio.Tuner.ViewModel
{
	public class VelocityPositionVerificationVM : VelocityPositionFiltersBaseVM
	{
		private VelocityPositionVerificationModel _model;
		private AxisMotionToolModelBL _businessLogic;
		private TunerAxisMotionToolModel _motionToolModel;
		private RecorderToolModel _recorderToolModel;
		private bool _filtersDisabled;
		private bool _isGantryMaster;
		private int _selectedTabIndex;


		#region Properties

		public override bool IsApplayToDrive
		{
			get { return true; }
		}

		/// <summary>
		/// The setter detaches the scheduling-change handler from the old model before swapping and
		/// reattaches it to the new one. A value that is not a VelocityPositionVerificationModel
		/// becomes null here and is also passed to the base as null.
		/// </summary>
		public override VelocityPositionBaseModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				if (_model != null)
				{
					UnRegisterModelEvents();
				}

				_model = value as VelocityPositionVerificationModel;

				base.Model = _model;

				RaisePropertyChanged(() => Model);

				if (_model != null)
				{
					RegisterModelEvents();
				}
			}
		}

		public TunerAxisMotionToolModel MotionToolModel
		{
			get
			{
				return _motionToolModel;
			}
			// Replacing the motion model stops the current business logic and moves the
			// DataLoadOnChanged subscription. A new AxisMotionToolModelBL is built only for a
			// non-null value; a null value leaves the previous, already stopped instance in place.
			set
			{
				if (_motionToolModel != value)
                {
                    if (_businessLogic != null)
                    {
                        _businessLogic.Stop();
                    }

                    if (_motionToolModel != null)
                    {
                        _motionToolModel.DataLoadOnChanged -= MotionToolModel_DataLoadOnChanged;
                    }

                    _motionToolModel = value;

                    if (_motionToolModel != null)
                    {   
                        _businessLogic = new AxisMotionToolModelBL(_motionToolModel);
                        _motionToolModel.DataLoadOnChanged += MotionToolModel_DataLoadOnChanged;
                    }

                    RaisePropertyChanged(() => MotionToolModel);
				}
			}
		}

		public RecorderToolModel RecorderToolModel
		{
			get
			{
				return _recorderToolModel;
			}
			set
			{
				if (_recorderToolModel != value)
				{
					if (_recorderToolModel != null)
					{
						_recorderToolModel.ExtraInfoTooltipChanged -= RecorderToolModel_ExtraInfoTooltipChanged;						
					}

					_recorderToolModel = value;

					if (_recorderToolModel != null)
					{
                        // Tags the recorder with its runtime type name as ID and marks it as a
                        // tuner recorder before hooking the tooltip event.
                        _recorderToolModel.ID = _recorderToolModel.GetType().Name;
                        _recorderToolModel.IsTuner = true;
						_recorderToolModel.ExtraInfoTooltipChanged += RecorderToolModel_ExtraInfoTooltipChanged;						
					}
				}
			}
		}

		public bool FiltersDisabled
		{
            get { return _filtersDisabled; }
			set
			{
                _filtersDisabled = value;
                RaisePropertyChanged(() => FiltersDisabled);
			}
		}

		public bool IsGantryMaster
		{
			get
			{
				return _isGantryMaster;
			}
			// Pushes the flag to the motion model. Becoming master on the current page reloads
			// gantry design data with model events detached. Losing master status moves the
			// selection off the filter wizard tab onto the velocity/position tab.
			set
			{
				if (_isGantryMaster != value)
				{
					_isGantryMaster = value;
					
					if (MotionToolModel != null)
					{
						MotionToolModel.IsGantryMaster = _isGantryMaster;
					}

					if (_isGantryMaster)
					{
						if (IsCurrentPage)
						{
							UnRegisterModelEvents();
							LoadGantryDesignData();
							RegisterModelEvents();
						}
					}
					else
					{
						if (SelectedTabIndex == (int) VelocityPositionVerificationModel.Tabs.FilterWizard)
						{
							SelectedTabIndex = (int) VelocityPositionVerificationModel.Tabs.VelocityPosition;
						}
					}

					RaisePropertyChanged(() => IsGantryMaster);
				}
			}
		}

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                RaisePropertyChanged(() => SelectedTabIndex);
            }
        }

		#endregion

		#region Constructors

		/// <summary>
		/// The motion and recorder models are assigned through their setters, so the business logic
		/// and event subscriptions are created here. PropertyNames lists the parameter names this
		/// page works with.
		/// </summary>
		public VelocityPositionVerificationVM()
		{
		    TunerPageID = TunerPageModelID.VelocityPositionVerification;

		    MotionToolModel = new TunerAxisMotionToolModel();
			RecorderToolModel = new RecorderToolModel();
            PropertyNames = new List<string>() { "VelocityControllerGain", "VelocityControllerZero", "PositionControllerGain", "FirstVelFilter", "SecondVelFilter", "ThirdVelFilter", "FourthVelFilter", "FirstFeedbackFilter", "SecondFeedbackFilter", "FirstPosFilter", "SecondPosFilter", "SecondScheduledFilter", "PosGainScheduledFilter", "PosGainScheduledFilter", "FF1", "FF2", "GantryVelocityControllerGain", "GantryVelocityControllerZero", "GantryPositionControllerGain", "FirstGantryFilter", "SecondGantryFilter" };
		}

		/// <summary>
		/// Recomputes the tool's extra info whenever the recorder's tooltip changes.
		/// </summary>
		private void RecorderToolModel_ExtraInfoTooltipChanged(object sender, EventArgs e)
		{
			ToolModel.ExtraInfo = ToolModel.GetExtraInfo();
		}

		#endregion

		/// <summary>
		/// Uses the recorder's extra-info tooltip as the file name, or an empty string when there
		/// is no recorder.
		/// </summary>
		public override string GetFileName()
		{
			return _recorderToolModel != null ? _recorderToolModel.ExtraInfoTooltip : String.Empty;
		}

		public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
		{
			base.RegisterConfigModelEvents(configModel);

			// All four configuration events share one handler, which recomputes gantry master
			// status from the current config.
			configModel.AxisControlConfigChangedEvent += AxisIdentityChanged;
			configModel.AxisIdentityChangedEvent += AxisIdentityChanged;
			configModel.PlanarAxisIdentityChangedEvent += AxisIdentityChanged;
			configModel.InitEndedEvent += AxisIdentityChanged;
		}

		public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
		{
			base.UnregisterConfigModelEvents(configModel);

			configModel.AxisControlConfigChangedEvent -= AxisIdentityChanged;
			configModel.AxisIdentityChangedEvent -= AxisIdentityChanged;
			configModel.PlanarAxisIdentityChangedEvent -= AxisIdentityChanged;
			configModel.InitEndedEvent -= AxisIdentityChanged;
		}

		/// <summary>
		/// Master status holds only when axis control is XYZ and the axis identity is Master; any
		/// other combination clears it.
		/// </summary>
		protected void AxisIdentityChanged(object sender, EventArgs e)
		{
			IsGantryMaster = _configModel.AxisControlConfig == AxisControlEnum.XYZ && _configModel.AxisIdentity == AxisIdentityEnum.Master;
		}

		/// <summary>
		/// Acts only while this page is shown. The changed value is applied first; a change that
		/// came from another tool stops there. For an indexed name such as "AB[3]", Trim(']') gives
		/// "AB[3", Split('[') gives "AB" and "3", and the helper maps that pair to a KV index.
		/// KV[n] is forced to refresh only when n is positive. A "[" at position 0 is not treated
		/// as indexed.
		/// </summary>
		protected override void Model_ParameterChanged(string changedParamName, object value)
		{
			if (IsCurrentPage)
			{
				SafelyUpdateParamByFullName(changedParamName, value);

				//in case where this src paras have been changed by other tool, there is no need to update manually  
				//just the param got a new val in the param Vm
				//so to avoid endless loop - we skip over in case there is a match
				if (ToolModel.ParamChangingByTool)
					return;

                if (changedParamName.IndexOf("[") > 0)
                {
                    var tmp = changedParamName.Trim(']');
                    var subs = tmp.Split('[');
                    var kvInd = FiltersHelper.GetKvIndexToUpdateByChangedParam(subs[0], int.Parse(subs[1]), ToolModel);
                    if (kvInd > 0)
                        ForceUpdateParam($"KV[{kvInd}]");
                }
			}
		}

	    /// <summary>
	    /// True only when connected and either the first scheduling selection is 0 or the second
	    /// selection's Index is non-zero.
	    /// </summary>
	    public bool IsControllerTuningEnabled
        {
            get
            {
                return IsConnected && (Model.SelectedScheduling == 0 || Model.SelectedScheduling2.Index != 0);
            }
        }

	    private void RegisterModelEvents()
	    {
            _model.SelectedSchedulingIndexChangedEvent += _model_SelectedSchedulingIndexChangedEvent;
	    }

        private void UnRegisterModelEvents()
        {
            _model.SelectedSchedulingIndexChangedEvent -= _model_SelectedSchedulingIndexChangedEvent;
        }
	    
	    /// <summary>
	    /// Scheduling selection changes can flip IsControllerTuningEnabled, so the binding is
	    /// refreshed.
	    /// </summary>
	    private void _model_SelectedSchedulingIndexChangedEvent(object sender, EventArgs e)
	    {
	        RaisePropertyChanged(() => IsControllerTuningEnabled);
	    }

		/// <summary>
		/// After the base reads drive data, tuning enablement and the filter-disabled state are
		/// refreshed. The gantry design data is then reloaded with model events detached, so the
		/// load does not raise scheduling notifications.
		/// </summary>
		public override void GetDriveData(UpdateSource source)
		{
			base.GetDriveData(source);

            RaisePropertyChanged(() => IsControllerTuningEnabled);
			UpdateFiltersDisabled();

            UnRegisterModelEvents();

			if (IsGantryMaster)
			{
				LoadGantryDesignData();
			}

            RegisterModelEvents();
		}

		/// <summary>
		/// Order of teardown: publish UI context off, stop the drive with the motion model,
		/// deactivate motion, stop any recording and reset its progress to 100 with an empty
		/// status, hide the recorder, stop the business logic, and finally detach both sub tools.
		/// </summary>
		public override void OnPageExit()
		{
			base.OnPageExit();

			Messenger.Instance.GetEvent<UIContextChange>().Publish(new UIContextChangeData() { ToolModel = ToolModel, ContextName = "VelocityPositionVerification", On = false });

			var command = CommandRepository.Instance.GetCommand(typeof(DriveStopCommand));
			command.Execute(MotionToolModel);

			MotionToolModel.Deactivate();

			// Stop recorder
			if (RecorderToolModel.RecorderBL != null)
			{
                RecorderToolModel.RecorderBL.StopRecording();
			    RecorderToolModel.CurrentDegre = 100;
			    RecorderToolModel.StatusLabelName = "";
			}

			RecorderToolModel.Visible = false;

            _businessLogic.Stop();

			ToolModel.RemoveSubToolModel(MotionToolModel);
			ToolModel.RemoveSubToolModel(RecorderToolModel);
		}

		/// <summary>
		/// Motion is launched or stopped only when business logic exists and a drive is selected.
		/// Both sub tools are then attached, motion is activated, and the recorder is shown.
		/// </summary>
		public override void OnPageEnter()
		{
            base.OnPageEnter();
                     
            Messenger.Instance.GetEvent<UIContextChange>().Publish(new UIContextChangeData() { ToolModel = ToolModel, ContextName = "VelocityPositionVerification", On = true });

            if (_businessLogic != null && ToolModel.SelectedDrive != null)
		    {
                ActivateMotion();
		    }

			ToolModel.AddSubToolModel(MotionToolModel);
			MotionToolModel.Activate();

			ToolModel.AddSubToolModel(RecorderToolModel);
			RecorderToolModel.Visible = true;
		}   

        /// <summary>
        /// Reacts to data-load toggles only while this page is current.
        /// </summary>
        private void MotionToolModel_DataLoadOnChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
            {
                ActivateMotion();
            }
        }

        /// <summary>
        /// A drive that is in data-load mode stops the motion business logic; otherwise the logic
        /// is launched. ToolModel.SelectedDrive must be non-null here.
        /// </summary>
        private void ActivateMotion()
        {
            if (ToolModel.SelectedDrive.DataLoadOn)
            {
                _businessLogic.Stop();
            }
            else
            {
                _businessLogic.Launch();
            }
        }

		/// <summary>
		/// While the page is shown and visible, a target switch first stops the drive and any
		/// recording. The new target then reaches the motion model, business logic and recorder in
		/// every case. The business logic receives null if the target is not a
		/// SingleAxisTargetModel.
		/// </summary>
		protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
		{
			base.ToolModel_SelectedTargetChanged(sender, eventArgs);

			if (IsCurrentPage && ToolModel.Visible)
			{
				var command = CommandRepository.Instance.GetCommand(typeof(DriveStopCommand));
				command.Execute(MotionToolModel);
                
                // Stop recorder
                if (RecorderToolModel.RecorderBL != null)
                {
                    RecorderToolModel.RecorderBL.StopRecording();
                    RecorderToolModel.CurrentDegre = 100;
                    RecorderToolModel.StatusLabelName = "";
                }
			}

			MotionToolModel.SelectedTarget = ToolModel.SelectedTarget;

            _businessLogic.SetTarget(eventArgs.NewTarget as SingleAxisTargetModel);

			RecorderToolModel.SelectedTarget = ToolModel.SelectedTarget;
		}

		/// <summary>
		/// A change to "MO" on the current page re-evaluates whether filters are disabled. Every
		/// update is then passed to CheckParamUpdated.
		/// </summary>
		protected override void ParamUpdated(ParameterChangedEventArgs args)
		{
			if (IsCurrentPage && args.Name == "MO")
			{
				UpdateFiltersDisabled();
			}

			CheckParamUpdated(args);
		}

		/// <summary>
		/// StopRecording is called only when the recorder has business logic attached.
		/// </summary>
		public override void StopRecording()
		{
            //only if Recorder is running
            if (RecorderToolModel.RecorderBL != null)
		    {
                RecorderToolModel.RecorderBL.StopRecording();
            }
        }

		private void UpdateFiltersDisabled()
		{
			FiltersDisabled = ParametersVMHelper.GetFiltersDisabled(ToolModel);
		}

		/// <summary>
		/// The gantry filter names are dropped from the invalid set before HasInvalidParam is
		/// recomputed, then the helper builds the gantry data wired to this class's change
		/// handlers.
		/// </summary>
		private void LoadGantryDesignData()
		{		
			if (InvalidProperties.Count > 0)
			{
				InvalidProperties.Remove("FirstGantryFilter");			
				InvalidProperties.Remove("SecondGantryFilter");
			}

            HasInvalidParam = InvalidParamsCount() > 0;

			ParametersVMHelper.LoadGantryDesignData(_model, ToolModel, FilterTypeChanged, PropItem_ValueChangedEvent, FilterType_IsParentExpandedChanged);
		}

		/// <summary>
		/// Ignores senders that are not PropItem&lt;FilterType&gt; and forwards the rest with the
		/// gantry filter list.
		/// </summary>
		private void FilterTypeChanged(object sender, EventArgs e)
		{
			if (sender == null || !(sender is PropItem<FilterType>))
				return;

			FilterTypeChanged(sender as PropItem<FilterType>, _model.GantryFiltersList);
		}

		public override RecorderToolModel GetRecorderToolModel()
		{
			return RecorderToolModel;
		}
	}
}

/// <summary>
/// Callback signature carrying a chart index and that chart's new title.
/// </summary>
public delegate void ChartTitleChangedHandler(int chartIndx, string chartTitle);
