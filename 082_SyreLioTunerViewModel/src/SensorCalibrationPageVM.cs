/*
 * Runs the sensor calibration page. It finds the commutation sensor from drive parameters
 * CA[41]..CA[44] and keeps ParametersList1 filled with the calibration parameters, shown in user
 * units. Edits made in that list are turned back into drive units and written to the drive. Drive
 * parameter updates, communication events and the tuner model's resolver-preprocessing and
 * calibration-done events all lead back to re-detecting the sensor, re-reading parameters or
 * redrawing charts. Most members read Model or ToolModel without a null check, so both must be set
 * before the page is used. GetPersonality must run for GetDescription to return text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command.SensorCalibration;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.SensorCalibration;
using SyreLio.Tuner.ViewModel.Properties;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Drive.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Communication.Base;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tuner.ViewModel
{
	public class SensorCalibrationPageVM : TunerBaseVM, IPageWithRecorder
	{
		/// <summary>
		/// Built once, on the first GetParameters call, from ParamsNames minus resolverParams, and
		/// not rebuilt afterwards.
		/// </summary>
		private List<string> calibrationParams;
		/// <summary>
		/// CA[33] and CA[34]. GetParameters shows them only while the sensor is SinCosAAG25 and
		/// removes them otherwise.
		/// </summary>
		private List<string> resolverParams;
		/// <summary>
		/// CA structure array from the current drive personality. GetDescription reads descriptions
		/// from it; it stays null until GetPersonality finds a personality.
		/// </summary>
		private DriveStructureArray CAArr;
		private DrivePersonalityModel per;
		private SingleAxisTargetModel target;
		
		#region Fields

		private SensorCalibrationPageModel _model;

		public SensorCalibrationPageModel Model
		{
			get 
			{ 
				return _model;  
			}
			set 
			{ 
				// Handlers are attached on every non-null assignment. SensorCalibrationTree reads
				// through the new model, so its SensorCalibrationModel must already exist.
				_model = value;
                if (_model != null)
                {
                    _model.PropertyChanged += _model_PropertyChanged;
                    _model.ExcitationSignalCheckedChanged += Model_ExcitationSignalCheckedChanged;
                    SensorCalibrationTree.CalibrationTreeChangedEvent += CalibrationTreeChanged;
                }
			}
		}

        /// <summary>
        /// Reads through Model with no null check, so it is only usable once Model is set.
        /// </summary>
        public SensorCalibrationTreeModel SensorCalibrationTree
        {
            get { return Model.SensorCalibrationModel.SensorCalibrationTree; }

        }

		private int _commutationSocketNum;

        /// <summary>
        /// Stored in the generic model's calibration data and copied into the page model, so both
        /// models always carry the sensor found by FindSensor.
        /// </summary>
        public SensorID CalibrationSensorID
        {
            get { return TunerToolModel.GenericModel.SensorCalibrationData.SensorID; }
			set 
			{ 
                TunerToolModel.GenericModel.SensorCalibrationData.SensorID = value;
				Model.SensorCalibrationModel.SensorID = value;
				RaisePropertyChanged("CalibrationSensorID");
			}
		}

		/// <summary>
		/// Socket index 1..4 found by FindSensor, copied to the model as SensorNum. This setter
		/// raises no property change.
		/// </summary>
		public int CommutationSocketNum
		{
			get
			{
				return _commutationSocketNum;
			}
			set
			{
				_commutationSocketNum = value;
				Model.SensorCalibrationModel.SensorNum = value;
			}
		}

		private bool _isCalibratioModeEnabled;
		/// <summary>
		/// Mirrors Model.IsAutomaticMode. The model is only written, and the change only raised,
		/// when the value actually differs.
		/// </summary>
		public bool IsCalibratioModeEnabled
		{
			get
			{
				return _isCalibratioModeEnabled;
			}
			set
			{
				if (_isCalibratioModeEnabled != value )
				{
					_isCalibratioModeEnabled = value;
					Model.IsAutomaticMode = value;
					RaisePropertyChanged("IsCalibratioModeEnabled");
				}
			}
		}

		private bool _isDriveParameterUnits;
		/// <summary>
		/// A units switch changes every conversion in ToUserUnits and ToParamVal and the units text
		/// in GetDescription. So the parameter list is re-read and the charts are updated before
		/// the change is announced.
		/// </summary>
		public bool IsDriveParameterUnits
		{
			get
			{
				return _isDriveParameterUnits;
			}
			set
			{
				if (_isDriveParameterUnits != value)
				{
					_isDriveParameterUnits = value;
					Model.SensorCalibrationModel.IsDriveParametersUnits = value;
					GetParameters();
					new UpdateChartsCommand().Execute(ToolModel);
					UpdateHasCharts();
					RaisePropertyChanged("IsDriveParameterUnits");
				}
			}
		}

		private bool _isDC;
		/// <summary>
		/// A DC motor turns calibration mode off through the IsCalibratioModeEnabled setter; that
		/// happens only when IsDC actually changes.
		/// </summary>
		public bool IsDC
		{
			get
			{
				return _isDC;
			}
			set
			{
				if (_isDC != value)
				{
					_isDC = value;
					IsCalibratioModeEnabled = !value;
					RaisePropertyChanged("IsDC");
				}
			}
		}

		/// <summary>
		/// Each read returns a new command instance.
		/// </summary>
		public ICommand CalibrateSensor
		{
			get { return new SensorCalibrationCommand(); }
		}

		public ICommand VerifySensorCalibration
		{
			get { return new SensorVerificationCommand(); }
		}

		/// <summary>
		/// Returns false while no model is set. Change notifications for this and the next two
		/// flags come from _model_PropertyChanged.
		/// </summary>
		public bool IsVelocityEnabled
		{
			get
			{
				if (Model == null)
					return false;
				
				return Model.IsVelocityEnabled;
			}

			set
			{
                if (Model != null)
					Model.IsVelocityEnabled = value;
			}
		}

		public bool IsDisplacementEnabled
		{
			get 
			{ 
				if (Model == null)
					return false;
				
				return Model.IsDisplacementEnabled;
			}
			
			set 
			{
                if (Model != null)
					Model.IsDisplacementEnabled = value;
			}
		}		

		public bool IsCurrentLevelEnabled
		{
			get 
			{
				if (Model == null)
					return false;

				return Model.IsCurrentLevelEnabled;
			}
			
			set 
			{
                if (Model != null)
					Model.IsCurrentLevelEnabled = value;
			}
		}		

		/// <summary>
		/// The motion commands are fetched once from CommandRepository in the constructor.
		/// </summary>
		private ICommand _moveUpCommand;
		public ICommand MoveUpCommand
		{
			get { return _moveUpCommand; } 
		}

		private ICommand _moveUpStoppedCommand;
		public ICommand MoveUpStoppedCommand
		{
			get { return _moveUpStoppedCommand; }
		}

		private ICommand _moveDownCommand;
		public ICommand MoveDownCommand
		{
			get { return _moveDownCommand; } 
		}

		private ICommand _moveDownStoppedCommand;
		public ICommand MoveDownStoppedCommand
		{
			get { return _moveDownStoppedCommand; }
		}

		private ICommand _changeHoldStateCommand;
		public ICommand ChangeHoldStateCommand
		{
			get 
            { 
                return _changeHoldStateCommand; 
            }
		}

		/// <summary>
		/// Not exposed; ChangeHoldStateExec picks one of these two depending on Model.IsHoldState.
		/// </summary>
		private ICommand _holdCommand;
		private ICommand _releaseCommand;

		#endregion


		public SensorCalibrationPageVM()
		{ 
            _moveUpCommand = CommandRepository.Instance.GetCommand(typeof(SensorMoveUpCommand));
            _moveUpStoppedCommand = CommandRepository.Instance.GetCommand(typeof(SensorMoveUpStoppedCommand));
            _moveDownCommand = CommandRepository.Instance.GetCommand(typeof(SensorMoveDownCommand));
            _moveDownStoppedCommand = CommandRepository.Instance.GetCommand(typeof(SensorMoveDownStoppedCommand));
            _holdCommand = CommandRepository.Instance.GetCommand(typeof(SensorHoldCommand));
            _releaseCommand = CommandRepository.Instance.GetCommand(typeof(SensorReleaseCommand));
            TunerPageID = TunerPageModelID.SensorCalibration;

            // The page stays disabled until CheckSensor finds a known sensor.
            Enabled = false;
            resolverParams = new List<string>();
            resolverParams.Add("CA[33]");
            resolverParams.Add("CA[34]");

            _changeHoldStateCommand = new RelayCommand(ChangeHoldStateExec);
            PropertyNames = new List<string>()
            {
                "CurrentLevel",
				"Displacement",
				"Velocity",
				"ParametersList1"
            };

            // Subscribed with ThreadOption.UIThread, so CommunicationEvent runs on the UI thread.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEvent, ThreadOption.UIThread);
        }

        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);

            // Charts are named by key 0, 1 and 2, so the recorder's chart list must already hold
            // those keys when the generic model changes.
            Model.GenericModel = newModel;
            _model.RecorderModel.DispData.ChartDataList[0].ChartPersistent.Name = "Sin / Cos";
            _model.RecorderModel.DispData.ChartDataList[1].ChartPersistent.Name = "Lissajous";
            _model.RecorderModel.DispData.ChartDataList[2].ChartPersistent.Name = "Resolver Reference Signal Amplitude";
            UpdateHasCharts();
        }

        protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
        {
            // Finishing the sensor calibration stage leaves nothing to apply and ends the idle wait.
            if (e.CurrentStage == AutoTuningStageEnum.SensorCalibration)
            {
                IsDirty = false;
                IsIdle = false;
            }
        }

        public override void OnPageEnter()
        {
            // The recorder is visible only while this page is the current page; it is switched on
            // before the base enter logic runs.
            Model.RecorderModel.Visible = true;
            base.OnPageEnter();
        }

        public override void OnPageExit()
        {
            Model.RecorderModel.Visible = false;
            base.OnPageExit();
        }

        /// <summary>
        /// When the page is waiting idle for an apply, calibration completion ends that wait and
        /// reports the apply as ended. Charts and parameters are then refreshed in every case.
        /// </summary>
        private void SensorCalibrationDone(object sender, EventArgs e)
        {
            if (IsIdle)
            {
                IsIdle = false;
                OnApplyEnded();
            }

            UpdateHasCharts();
            GetParameters();
        }

        private void CalibrationTreeChanged(object sender, EventArgs e)
        {
            new UpdateChartsCommand().Execute(ToolModel);
            UpdateHasCharts();
        }

        private void ResolverPreProcessingDone(object sender, EventArgs e)
        {
            new UpdateChartsCommand().Execute(ToolModel);
            UpdateHasCharts();
        }     

        void Model_ExcitationSignalCheckedChanged(object sender, EventArgs e)
        {
            UpdateCA33Enabled();
        }

        /// <summary>
        /// CA[33] is read-only while excitation-signal auto calibration is on. Nothing happens when
        /// the list is empty or holds no CA[33], as for sensors other than SinCosAAG25.
        /// </summary>
        private void UpdateCA33Enabled()
        {
            if (Model.ParametersList1 != null && Model.ParametersList1.Count > 0)
            {
                var ca33 = Model.ParametersList1.FirstOrDefault(property => String.Equals(property.Name, "CA[33]"));
                if (ca33 != null)
                    ca33.IsReadOnly = Model.ExcitationSignalAutoCalibration;
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            var tool = oldValue as TunerToolModel;
            if (tool != null)
            {
                tool.GenericModel.SensorData.ResolverPreProcessingDoneEvent -= ResolverPreProcessingDone;
                tool.GenericModel.SensorData.SensorCalibrationDoneEvent -= SensorCalibrationDone;
            }
            if (TunerToolModel != null)
            {
                Model.ToolModel = TunerToolModel;
                TunerToolModel.GenericModel.SensorData.ResolverPreProcessingDoneEvent += ResolverPreProcessingDone;
                TunerToolModel.GenericModel.SensorData.SensorCalibrationDoneEvent += SensorCalibrationDone;
            }
        }

        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);
			// CA[41]..CA[44] hold the sensor codes FindSensor reads, so a change there means the
			// sensor is re-detected.
			if (args != null && args.Name == "CA" && args.Index >= 41 && args.Index <= 44)
            {
                CheckSensor();
                return;
            }

            if (args != null)
            {
                if (args.FullName.Equals("CL[1]") || args.FullName.Equals("PL[1]"))
                {
                    var currentLimit = ToolModel.GetBestParamValueAsDouble("CL[1]");
                    var peakCurrentLimit = ToolModel.GetBestParamValueAsDouble("PL[1]");
                    // The maximum current level is recalculated only for a consistent pair. For
                    // example, CL[1]=5 and PL[1]=10 recalculates; CL[1]=0 or PL[1]=4 skips it.
                    if (peakCurrentLimit >= currentLimit && currentLimit > 0)
                    {
                        Model.CalculateMaxCurrentLevelLimit();
                    }
                }
            }
        }        

        private void CheckSensor()
        {
			// Detection is skipped while no drive is selected or feedback is in progress.
			// Otherwise Enabled follows whether a known sensor code was found.
			if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.FeedbackInProgress == false)
            {
                if (FindSensor())
                {
                    GetParameters();
                    Enabled = true;
                }
                else
                {
                    Enabled = false;
                }
            }
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);
            // The personality is reloaded only when the tool is enabled.
            if (ToolModel.IsEnabled)
            {
                GetPersonality();
            }
        }

		protected override void ResetCalled(object sender, EventArgs e)
		{
			ClearCharts();
		}

	    /// <summary>
	    /// Clears every recorder chart and resets the tree's three measured/simulated states. The
	    /// resets are wrapped in BlockChangedEvent and UnblockChangedEvent so they happen as one
	    /// batch with respect to the tree's change notification.
	    /// </summary>
	    public override void ClearCharts()
        {
            foreach (var chart in Model.RecorderModel.DispData.ChartDataList.Values)
            {
                ChartingHelper.ClearChart(chart);
            }
            HasCharts = false;
            SensorCalibrationTree.BlockChangedEvent();
            SensorCalibrationTree.SetStateMeasuredBeforeCalibration(false);
            SensorCalibrationTree.SetStateSimulatedAfterCalibration(false);
            SensorCalibrationTree.SetStateMeasuredAfterCalibration(false);
            SensorCalibrationTree.UnblockChangedEvent();
        }

        private void CommunicationEvent(CommunicationEventData data)
        {
            // Acts only while the tool is visible and this is the current page. Target
            // initialization, project load and download completion each reload the personality.
            if (data.TargetModel != null && ToolModel.Visible && IsCurrentPage)
            {
                if (data.CommunicationEventType == CommunicationEventType.TargetInitializationCompleted || data.CommunicationEventType == CommunicationEventType.ProjectLoaded || data.CommunicationEventType == CommunicationEventType.DownloadFinish)
                {
                    GetPersonality();
                }
            }
        }

        /// <summary>
        /// Scans CA[41] to CA[44] in order, and the first recognised code wins. For example,
        /// CA[41]=0 and CA[42]=17 give EncoderDigitalTTL on socket 2. Returns false when none of
        /// the four holds 3, 22, 17 or 28.
        /// </summary>
        private bool FindSensor()
        {
            for (var i = 1; i < 5; i++)
            {
				switch (ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]"))
                {
                    case 3:
                        CalibrationSensorID = SensorID.ResolverAAG25;
                        CommutationSocketNum = i;
                        return true;
                    case 22:
						// Auto calibration of the excitation signal is switched on only when the
						// sensor changes to SinCosAAG25. Re-detecting the same sensor leaves the
						// current setting alone.
						if (CalibrationSensorID != SensorID.SinCosAAG25)
						{
                            Model.ExcitationSignalAutoCalibration = true;
							CalibrationSensorID = SensorID.SinCosAAG25;
						}
						CommutationSocketNum = i;
                        return true;
                    case 17:
						CalibrationSensorID = SensorID.EncoderDigitalTTL;
                        CommutationSocketNum = i;
                        return true;
                    case 28:
						CalibrationSensorID=SensorID.EncoderDigitalRS422;
                        CommutationSocketNum = i;
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds ParametersList1 from current drive values. Every item's ValueChangedEvent is
        /// detached first because AddOrUpdate re-attaches it, so each item ends with exactly one
        /// subscription.
        /// </summary>
        private void GetParameters()
        {
            if (calibrationParams == null)
            {
                calibrationParams = new List<string>(ParamsNames.Except(resolverParams));
            }

            // Dropping the list's invalid marker also requires recomputing HasInvalidParam from
            // the remaining invalid properties.
            if (InvalidProperties.ContainsKey("ParametersList1"))
            {
                InvalidProperties.Remove("ParametersList1");
                HasInvalidParam = InvalidParamsCount() > 0;
            }

            Model.ParametersList1.ToList().ForEach(model => model.ValueChangedEvent -= model_ValueChangedEvent);            
            
            foreach (var param in calibrationParams)
            {
                AddOrUpdate(param);               
            }
            if (CalibrationSensorID == SensorID.SinCosAAG25)
            {
                AddResolverParams();
                return;
            }
            RemoveResolverParams();
        }

        private void AddResolverParams()
        {
            foreach (var param in resolverParams)
            {
                AddOrUpdate(param);
            }
            UpdateCA33Enabled();
        }

        private void RemoveResolverParams()
        {
            foreach (var param in resolverParams)
            {
                // A resolver parameter leaving the list is also unhooked, so edits to it no longer
                // reach the drive.
                var p = Model.ParametersList1.FirstOrDefault(prop => string.Equals(prop.Name, param));
                if (p != null)
                {
					p.ValueChangedEvent -= model_ValueChangedEvent;
                    Model.ParametersList1.Remove(p);
                }
            }
        }
		
		/// <summary>
		/// Reads the best known value and converts it to user units, which also yields the allowed
		/// range. It then updates the matching list item, or creates a PropItem whose generic type
		/// follows the converted value's runtime type. When no value can be read, an existing item
		/// keeps its old value but gets its handler back.
		/// </summary>
		private void AddOrUpdate(string cmd)
		{
            object paramVal;
            float? minValue, maxValue;
			if (ToolModel.GetBestParamValue(cmd, out paramVal))
			{
				var userUnitsValue = ToUserUnits(cmd, paramVal, out minValue, out maxValue);
                var item = Model.ParametersList1.FirstOrDefault(prop => string.Equals(prop.Name, cmd));
                if (item != null)
                {
                    item.SetValue(userUnitsValue);
                    // The cast follows the runtime type of the converted value, the same rule used
                    // below when the item was created.
                    if (userUnitsValue.GetType() == typeof(int))
                    {
                        ((PropItem<int>)item).MinValue = minValue;
                        ((PropItem<int>)item).MaxValue = maxValue;
                    }
                    else
                    {
                        ((PropItem<double>)item).MinValue = minValue;
                        ((PropItem<double>)item).MaxValue = maxValue;
                    }
					item.Description = GetDescription(cmd);
                    // Re-attached here because GetParameters detached every item's handler before
                    // calling this.
                    item.ValueChangedEvent += model_ValueChangedEvent;
                    return;
                }
                IPropItem prop;
				if (userUnitsValue.GetType() == typeof (int))
				{
                    prop = new PropItem<int> { MinValue = minValue, MaxValue = maxValue, AllowSetErrorText = true, AllowSetErrorValue = true };
				}
				else
				{
                    prop = new PropItem<double> { MinValue = minValue, MaxValue = maxValue, AllowSetErrorText = true, AllowSetErrorValue = true };
				}
                prop.SetValue(userUnitsValue);
                prop.Name = cmd;
                prop.DisplayName = cmd;
                prop.Type = EPropertyType.Int32;
                prop.Description = GetDescription(cmd);
                prop.IsDescriptionVisible = true;
                prop.ValueChangedEvent += model_ValueChangedEvent;
                Model.ParametersList1.Add(prop);
			}
			else
			{
				var existing = Model.ParametersList1.FirstOrDefault(prop => string.Equals(prop.Name, cmd));
				if (existing != null)
					existing.ValueChangedEvent += model_ValueChangedEvent;
			}
		}

        /// <summary>
        /// Turns the edited user-unit value back into drive units and writes it to the drive
        /// parameter with the item's name.
        /// </summary>
        void model_ValueChangedEvent(object sender, EventArgs e)
        {
            var property = sender as IPropItem;
            if (property != null)
            {
                var newValue = ToParamVal(property.Name, property.GetValue());
                SafelyUpdateParamByFullName(property.Name, newValue);
            }
        }

        /// <summary>
        /// A connected target uses the personality for its firmware version; otherwise the
        /// "Default" personality is used. The CA array and all list descriptions are then refreshed
        /// from it.
        /// </summary>
        private void GetPersonality()
        {
            target = ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (target != null)
            {
                if (target.Connected)
                {
                    per = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(DeviceType.Drive, target.FirmwareVersion);
                }
                else
                {
                    per = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(DeviceType.Drive, "Default");
                }
                if (per != null)
                {
                    CAArr = per.ParametersDictionary["CA"] as DriveStructureArray;
                    foreach (var model in Model.ParametersList1)
                    {
                        model.Description = GetDescription(model.Name);
                    }
                }
            }
        }


        /// <summary>
        /// Splits a name such as "CA[13]" into "CA" and "13" and takes the description at index 13
        /// of the CA array. In user-units mode it appends the resource string "CA_13_Units" when
        /// one exists. Names other than CA, or a missing personality, give an empty string.
        /// </summary>
        private string GetDescription(string cmd)
        {
            int i;
            var splitted = cmd.Replace("]", string.Empty).Split('[');
            var description = string.Empty;
            if (int.TryParse(splitted[1], out i) && per != null && CAArr != null && splitted[0].Equals("CA"))
            {
                description = CAArr.DriveParameters[i].Description;
                var unitsString = IsDriveParameterUnits ? "" : Resources.ResourceManager.GetString(string.Format("{0}_{1}_Units", splitted[0], splitted[1]));
                if (!string.IsNullOrWhiteSpace(unitsString))
                {
                    description = string.Format("{0} {1}", description, unitsString);
                }
            }
            return description;
        }
        
        private void UpdateHasCharts()
        {
            // Charts count only when a chart is visible and has at least one signal.
            HasCharts = Model.RecorderModel.DispData.ChartDataList.Values.Any(x => x.ChartVolatile.Visible && x.SignalDisplayDataList.Count > 0);
        }             

        /// <summary>
        /// Forwards the model's three enable flags as this view model's own property changes.
        /// </summary>
        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsCurrentLevelEnabled":
                    RaisePropertyChanged("IsCurrentLevelEnabled");
                    break;
                case "IsDisplacementEnabled":
                    RaisePropertyChanged("IsDisplacementEnabled");
                    break;
                case "IsVelocityEnabled":
                    RaisePropertyChanged("IsVelocityEnabled");
                    break;
            }
        }

		/// <summary>
		/// Turns a raw drive value into a user-unit value plus an allowed range; the range is left
		/// null where none applies. In drive-units mode the value is returned as a double, with
		/// drive-unit ranges for some parameters. Parameters not listed pass through as a double
		/// with no range.
		/// </summary>
		private object ToUserUnits(string paramFullName, object value, out float? minValue, out float? maxValue)
		{
			object result;
			// 2^15 = 32768 position counts, used as the full-scale value for CA[9] and CA[13].
			var sensorDigitalPostionCounts = Math.Pow(2, 15);
			const double resolverFactor = 4.431197931628843;
			minValue = null;
			maxValue = null;
            result = Convert.ToDouble(value);
            var intvalue = Convert.ToInt32(value);
            switch (paramFullName)
			{
                case "CA[9]":
                    if (!IsDriveParameterUnits)
                    {
                        // Angle from atan(value / 32768) in degrees. For example, 32768 gives 45
                        // and -32768 gives -45.
                        result = AdjustAngle(Math.Atan(intvalue / sensorDigitalPostionCounts) * 180 / Math.PI);
                    }
					break;
                case "CA[11]":
                case "CA[12]":
                    if (!IsDriveParameterUnits)
                    {
                        if (ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).IsResolverDrive)
                        {
                            minValue = Convert.ToSingle(resolverFactor * (0 - 2047.0) / 3085);
                            maxValue = Convert.ToSingle(resolverFactor * (4500 - 2047.0) / 3085);
                            result = resolverFactor * (intvalue - 2047.0) / 3085;
                        }
                        else
                        {
                            minValue = -0.6636f;
                            maxValue = Convert.ToSingle((4500 - 2047.0) / 3085);
                            // Offset 2047, scale 3085. For example, 2047 gives 0, 4500 gives about
                            // 0.795 and 0 gives about -0.6636, the minimum used here. Resolver
                            // drives multiply by resolverFactor.
                            result = (intvalue - 2047.0) / 3085;
                        }
                    }
                    else
                    {
                        minValue = 0;
                        maxValue = 4500;
                    }
					break;
				case "CA[13]":
					if (!IsDriveParameterUnits)
					{
						minValue = Convert.ToSingle(10000 / sensorDigitalPostionCounts);
						maxValue = Convert.ToSingle(62000 / sensorDigitalPostionCounts);
                        // For example, the range 10000..62000 counts becomes about 0.305..1.892.
                        result = intvalue/sensorDigitalPostionCounts;
                    }
                    else
                    {
                        minValue = 10000;
                        maxValue = 62000;
                    }
                    break;
				case "CA[33]":
					minValue = 0;
					if (!IsDriveParameterUnits)
					{
						// Scaled by the model's resolver clock; only a lower bound of 0 is set.
						result = intvalue/ Model.SensorCalibrationModel.ResolverClock;
					}
					break;
				case "CA[34]":
					// Range 0..4 applies in both unit modes, and the value itself is not scaled.
					minValue = 0;
					maxValue = 4;
					break;
				case "CA[48]":
					if (!IsDriveParameterUnits)
					{
                        if(ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).IsResolverDrive)
						{
                            minValue = Convert.ToSingle(resolverFactor * Math.Sqrt(1863225) / 1542.5);
                            maxValue = Convert.ToSingle(resolverFactor * Math.Sqrt(15669725) / 1542.5);
                            result = resolverFactor * Math.Sqrt(intvalue) / 1542.5;
                        }
                        else
                        {
                            minValue = Convert.ToSingle(Math.Sqrt(1863225) / 1542.5);
                            maxValue = Convert.ToSingle(Math.Sqrt(15669725) / 1542.5);
                            // Square root divided by 1542.5. For example, 1863225 gives 1365 /
                            // 1542.5, about 0.885, and 15669725 gives about 2.566. Resolver drives
                            // multiply by resolverFactor.
                            result = Math.Sqrt(intvalue) / 1542.5;
                        }
					}
					else
					{
                        minValue = 1863225;
                        maxValue = 15669725;
                    }
					break;
                case "CA[49]":
					if (!IsDriveParameterUnits)
					{
                        if(ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).IsResolverDrive)
                        {
                            minValue = Convert.ToSingle(resolverFactor * Math.Sqrt(18632) / 1542.5);
                            maxValue = Convert.ToSingle(resolverFactor * Math.Sqrt(1863225) / 1542.5);
                            result = resolverFactor * Math.Sqrt(intvalue) / 1542.5;
					    }
                        else
                        {
                            minValue = Convert.ToSingle(Math.Sqrt(18632) / 1542.5);
                            maxValue = Convert.ToSingle(Math.Sqrt(1863225) / 1542.5);
                            // Same scale as CA[48] over a lower range: 18632 gives about 0.0885
                            // and 1863225 gives about 0.885.
                            result = Math.Sqrt(intvalue) / 1542.5;
                        }
					}
					else
					{
                        minValue = 18632;
                        maxValue = 1863225;
					}
					break;
			}
			return result;
		}

        /// <summary>
        /// Inverse of ToUserUnits; it converts only in user-units mode and returns the value
        /// unchanged otherwise. The casts to double need the item to hold a boxed double.
        /// Convert.ToInt32 rounds to the nearest integer.
        /// </summary>
        private object ToParamVal(string paramFullName, object value)
        {
            object result;
            double sensorDigitalPostionCounts = Math.Pow(2, 15);
            const double resolverFactor = 4.431197931628843;
            paramFullName = paramFullName.ToUpper();
            result = value;
            if (!IsDriveParameterUnits)
            {
                switch (paramFullName)
                {
                    case "CA[9]":
                        double angle = (double)value;                        
                        // For example, 45 degrees gives tan = 1, which becomes 32768.
                        result = Convert.ToInt32(sensorDigitalPostionCounts * Math.Tan(angle*Math.PI/180));
                        break;

                    case "CA[11]":
                    case "CA[12]":
                        double alpha = (double)value;
                        if (ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).IsResolverDrive)
                        {
                            result = Convert.ToInt32(alpha * 3085 / resolverFactor + 2047);
                        }
                        else
                        {
                            // For example, 0.795 gives 0.795 * 3085 + 2047, about 4500.
                            result = Convert.ToInt32(alpha * 3085 + 2047);
                        }
                        break;

                    case "CA[13]":
                        double beta = (double)value;
                        result = Convert.ToInt32(beta * sensorDigitalPostionCounts);
                        break;

                    case "CA[33]":
                        double gamma = (double)value;
                        result = Convert.ToInt32(gamma * Model.SensorCalibrationModel.ResolverClock);
                        break;

                    case "CA[48]":
                    case "CA[49]":
                        double epsilon = (double)value;
                        if (ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel && (ToolModel.SelectedTarget as SingleAxisTargetModel).IsResolverDrive)
                        {
                            // (e * 1542.5)^2 written as e^2 / 4 * 3085^2, undoing the square root.
                            // For example, 0.885 gives about 1863225.
                            result = Convert.ToInt32(epsilon * epsilon / 4 * 3085 / resolverFactor * 3085 / resolverFactor);
                        }
                        else
                        {
                            result = Convert.ToInt32(epsilon * epsilon/4 * 3085 * 3085);
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Folds an angle into -90..90 in steps of 180. For example, 135 becomes -45.
        /// </summary>
        private double AdjustAngle(double angle)
        {
            while (angle > 90)
                angle = angle - 180;
            while(angle < -90)
                angle = angle+180;
            return angle;
        }

        /// <summary>
        /// Toggles between hold and release depending on the model's current hold state.
        /// </summary>
        private void ChangeHoldStateExec()
        {
            if (Model.IsHoldState)
            {
				_releaseCommand.Execute(Model);
            }
            else
            {
				_holdCommand.Execute(Model);
            }
		}

        public override void GetDriveData(UpdateSource source)
        {            
			CheckSensor();

			IsDC = MotorTypeHelper.IsDCMotor(ToolModel.GetBestParamValueAsInteger("CA[28]"));
            
			// The IsDC setter changes calibration mode only when IsDC itself changes. Setting it
			// here keeps the two consistent even when the motor type did not change.
			IsCalibratioModeEnabled = !IsDC;

			if (ToolModel != null && ToolModel.SelectedTarget != null)
			{
				// Hold is shown only for a connected target whose MO reads 1.
				Model.IsHoldState = ToolModel.SelectedTarget.Connected && ToolModel.GetBestParamValueAsInteger("MO") == 1; 
			}			
		}

        /// <summary>
        /// MO changes update the hold state. CA changes not made by this tool re-check the motor
        /// type (CA[28]), re-detect the sensor (CA[41]..CA[44]) or refresh matching list items in
        /// user units. CL[1] and PL[1] changes recalculate the current limit here without the range
        /// check used in ChangedParamUpdated.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (IsCurrentPage && args.FullName.Equals("MO"))
            {
                Model.IsHoldState = ToolModel.GetBestParamValueAsInteger("MO") == 1;
                return;
            }
            if (IsCurrentPage && !ToolModel.ParamChangingByTool && args.Name.Equals("CA"))
            {
				if (args.Index == 28)
                {
                    IsDC = MotorTypeHelper.IsDCMotor(ToolModel.GetBestParamValueAsInteger("CA[28]"));
					return;
                }
				if (args.Index >= 41 && args.Index <= 44)
                {
                    CheckSensor();
                    return;
                }
				var selector = Model.ParametersList1.Where(x => x.Name == args.FullName);
                if (selector.Count() > 0)
                {
                    float? min;
                    float? max;
                    foreach (var prop in selector)
                    {
                        // The range outputs are discarded here; only the displayed value is
                        // refreshed.
                        prop.SetValue(ToUserUnits(args.FullName, args.NewValue, out min, out max));
                    }
                }
            }
            else if (IsCurrentPage && !ToolModel.ParamChangingByTool)
            {
                if (args.FullName.Equals("CL[1]") || args.FullName.Equals("PL[1]"))
                {
                    Model.CalculateMaxCurrentLevelLimit();
                }
            }
        }

        /// <summary>
        /// Hands the page's recorder to IPageWithRecorder consumers.
        /// </summary>
        public SyreLio.Recorder.Model.RecorderToolModel GetRecorderToolModel()
        {
            return Model.RecorderModel;
        }
    }
}
