/*
 * Keeps a velocity/position controller design page in step with its design model, the drive
 * parameters and the progress of a running design. Model events (design done, scheduling changes,
 * margin changes) and plant-change overrides refresh the achieved performance figures and the
 * charts. Drive parameter updates come in through ParamUpdated or Model_ParameterChanged and are
 * routed by name through UpdateControllerByParam into the model's velocity and position
 * controllers. While the page itself writes parameters, ToolModel.ParamChangingByTool is held true
 * so those writes are not handled again as outside changes. The page's behaviour also depends on
 * IsGantryPage, the connection state and the firmware version.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AE;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.ViewModel
{
	/// <summary>
	/// Design page for the velocity and position loops; gantry pages skip the page ID, property
	/// list and scheduling list set up in the constructor.
	/// </summary>
	public class VelocityPositionDesignVM : VelocityPositionFiltersBaseVM
    {
        private VelocityPositionDesignModel _model;
        private ObservableCollection<VelocityDesignScheduling> _schedulingMethods;

        /// <summary>
        /// Shared by every command built by MakeDesign, so progress from any of them reaches this
        /// page's handlers.
        /// </summary>
        private AE6 _progressModel;
        private bool _designInProgress;
        private int _designPercent;

        /// <summary>
        /// Replacing the model detaches the handlers from the old model first, so it stops driving
        /// this page.
        /// </summary>
        public override VelocityPositionBaseModel Model
        {
            get { return _model; }

            set
            {
                if (_model != null)
                {
                    UnRegisterModelEvents();
                }

                // The `as` cast turns a model of any other type into null, and that null is also
                // passed to the base class.
                _model = value as VelocityPositionDesignModel;
                base.Model = _model;
                
                if (_model != null)
                {
                    RegisterModelEvents();
                }

                RaisePropertyChanged("Model");
            }
        }

        public ObservableCollection<VelocityDesignScheduling> SchedulingMethods
        {
            get { return _schedulingMethods; }
            set
            {
                _schedulingMethods = value;
                RaisePropertyChanged("SchedulingMethods");
            }
        }

        /// <summary>
        /// Progress handlers are attached here, once, for the lifetime of the page.
        /// </summary>
        public VelocityPositionDesignVM()
            : base()
        {
            _progressModel = new AE6() { AE6_P2 = 1 };
            ProgressModel.AE6_E2 += new EventHandler(ProgressModel_LSStartedEvent);
            ProgressModel.AE6_E1 += new EventHandler(ProgressModel_ProgressUpdatedEvent);
            ProgressModel.AE6_E3 += new EventHandler(ProgressModel_LSCompletedEvent);
            // IsGantryPage is read from the base class during construction, so it must already be
            // set by the base constructor.
            if (!IsGantryPage)
            {
                TunerPageID = TunerPageModelID.VelocityPositionDesign;
                PropertyNames = new List<string>() { 
                    "VelocityPhaseMargin", "VelocityGainMargin", "PositionPhaseMargin", "PositionGainMargin", 
                    "VelocityControllerGain", "VelocityControllerZero", "PositionControllerGain",
                    "FF1", "FF2", "VelocityAchievedBandwidth", "PositionAchievedBandwidth",
                    "VelocityAchievedPhaseMargin", "PositionAchievedPhaseMargin",
                    "VelocityAchievedGainMargin", "PositionAchievedGainMargin",
                    "FirstVelFilter", "SecondVelFilter", "ThirdVelFilter", "FourthVelFilter", "FirstFeedbackFilter", "SecondFeedbackFilter", "FirstPosFilter", "SecondPosFilter",
                    "FirstScheduledFilter", "SecondScheduledFilter", "PosGainScheduledFilter"
                };

                // Starts with every enum value in declaration order; FillSchedulingMethods later
                // removes or re-adds PDO and PhaseAdvanced to match the firmware.
                SchedulingMethods = new ObservableCollection<VelocityDesignScheduling>(Enum.GetValues(typeof(VelocityDesignScheduling)).OfType<VelocityDesignScheduling>());
            }
        }

        /// <summary>
        /// False only when scheduling is BySpeed and the second scheduling entry has index 0; any
        /// other combination enables tuning.
        /// </summary>
        public bool IsControllerTuningEnabled => ((Model.SelectedScheduling != VelocityDesignScheduling.BySpeed) || (Model.SelectedScheduling2.Index != 0));

        /// <summary>
        /// A new command is built on each read, but every one reports through this page's single
        /// ProgressModel.
        /// </summary>
        public ICommand MakeDesign
        {
            get
            {
                return new MakeVelocityDesignCommand()
                {
                    ProgressModel = this.ProgressModel
                };

            }
        }

        public AE6 ProgressModel { get { return _progressModel; } }

        /// <summary>
        /// Notifies only on a real change, so repeated start or completion signals do not raise
        /// PropertyChanged again.
        /// </summary>
        public bool DesignInProgress
        {
            get { return _designInProgress; }
            set
            {
                if (_designInProgress != value)
                {
                    _designInProgress = value;
                    RaisePropertyChanged("DesignInProgress");
                }
            }
        }

        public int DesignPercent
        {
            get { return _designPercent; }
            set
            {
                if (_designPercent != value)
                {
                    _designPercent = value;
                    RaisePropertyChanged("DesignPercent");
                }
            }
        }


        /// <summary>
        /// Both design-done events lead to the same follow-up in MakeDesignDone.
        /// </summary>
        private void MakeVelocityDesignDone(object sender, EventArgs e)
        {
            MakeDesignDone();
        }

        private void MakePositionDesignDone(object sender, EventArgs e)
        {
            MakeDesignDone();
        }

        /// <summary>
        /// After a design, the view is forced to the closed-loop step response (not Bode), the
        /// charts are redrawn, and the result is applied when a target is connected.
        /// </summary>
        private void MakeDesignDone()
        {
            // The plot is reset when the plot type differs or the Bode view is on, so both
            // conditions lead to the same step-response display.
            if (Model.PlotType != VelocityPositionPlotType.Closed_Loop_Step_Response || (Model.BodeChart))
            {
                Model.BodeChart = false;
                Model.PlotType = VelocityPositionPlotType.Closed_Loop_Step_Response;
                Model.OnPlotChanged();
            }

            RefreshCharts(false);
            IsIdle = false;

            // Apply is called only for a connected target; otherwise the design stays in the tool.
            if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
            {
                ToolModel.Apply();
            }
        }

        protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
        {
            // Only the end of the velocity and position design stage marks the page as clean.
            if (e.CurrentStage == AutoTuningStageEnum.VPDesign)
            {
                IsDirty = false;
                IsIdle = false;
            }
        }

        /// <summary>
        /// Must stay in step with UnRegisterModelEvents; removal works because delegates made from
        /// the same method on the same instance compare equal.
        /// </summary>
        private void RegisterModelEvents()
        {
            _model.MakeVelocityDesignDoneEvent += new EventHandler(MakeVelocityDesignDone);
            _model.MakePositionDesignDoneEvent += new EventHandler(MakePositionDesignDone);
            _model.SelectedSchedulingChangedEvent += new EventHandler(Model_SelectedSchedulingChangedEvent);
            _model.SelectedSchedulingIndexChangedEvent += new EventHandler(Model_SelectedSchedulingIndexChangedEvent);
            _model.MarginChanged += new EventHandler(Model_MarginChanged);
        }

        private void UnRegisterModelEvents()
        {
            _model.MakeVelocityDesignDoneEvent -= new EventHandler(MakeVelocityDesignDone);
            _model.MakePositionDesignDoneEvent -= new EventHandler(MakePositionDesignDone);
            _model.SelectedSchedulingChangedEvent -= new EventHandler(Model_SelectedSchedulingChangedEvent);
            _model.SelectedSchedulingIndexChangedEvent -= new EventHandler(Model_SelectedSchedulingIndexChangedEvent);
            _model.MarginChanged -= new EventHandler(Model_MarginChanged);
        }

        // Progress Events

        // Event's role is to notify the UC that the design has started
        private void ProgressModel_LSStartedEvent(object sender, EventArgs e)
        {
            DesignInProgress = true;
        }
        /// <summary>
        /// Copies AE6_P1 into DesignPercent, which notifies only if the value differs.
        /// </summary>
        private void ProgressModel_ProgressUpdatedEvent(object sender, EventArgs e)
        {
            DesignPercent = ProgressModel.AE6_P1;
        }
        /// <summary>
        /// Clears the in-progress flag set by the start handler.
        /// </summary>
        private void ProgressModel_LSCompletedEvent(object sender, EventArgs e)
        {
            DesignInProgress = false;
        }

        // Events
        private void Model_SelectedSchedulingChangedEvent(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsControllerTuningEnabled");
        }

        /// <summary>
        /// The achieved-performance refresh is skipped while updatingSchedulingMethod is set or
        /// scheduling is Off; the enabled state is re-announced either way.
        /// </summary>
        private void Model_SelectedSchedulingIndexChangedEvent(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsControllerTuningEnabled");

            if (!updatingSchedulingMethod && Model.SelectedScheduling != VelocityDesignScheduling.Off)
            {
                _model.RefreshAchievedVelocityPerformance();
                _model.RefreshAchievedPositionPerformance();
            }
        }
        
        private void Model_MarginChanged(object sender, EventArgs e)
        {
            RefreshCharts(true);
        }

        /// <summary>
        /// The plant rebuild writes parameters, so ParamChangingByTool is raised around it;
        /// ParamUpdated then ignores those writes, and the finally block clears the flag even if
        /// the rebuild throws.
        /// </summary>
        protected override void VelocityControllerAndPlantChanged(object sender, EventArgs e)
        {
            base.VelocityControllerAndPlantChanged(sender, e);

            ToolModel.ParamChangingByTool = true;
            try
            {
                _model.VelPosDesignData.PreparePositionPlants(TunerToolModel, IsGantryPage);
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }
        }

        /// <summary>
        /// Same rebuild as VelocityControllerAndPlantChanged; the achieved figures are then
        /// refreshed only when this page is showing.
        /// </summary>
        protected override void VelocityPlantChanged(object sender, EventArgs e)
        {
            base.VelocityPlantChanged(sender, e);
            ToolModel.ParamChangingByTool = true;
            try
            {
                _model.VelPosDesignData.PreparePositionPlants(TunerToolModel, IsGantryPage);
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            if (IsCurrentPage)
            {
                _model.RefreshAchievedVelocityPerformance();
                _model.RefreshAchievedPositionPerformance();
            }
        }

        /// <summary>
        /// On a gantry page with a connected drive whose firmware is below
        /// PhaseAdvancedFirmwareVersion, nothing is read at all, not even the base data.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            if (IsGantryPage && ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected && ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                // Phase advanced is not supported by this FW.
                return;
            }

            base.GetDriveData(source);

            if (IsCurrentPage)
            {
                _model.RefreshAchievedVelocityPerformance();
                _model.RefreshAchievedPositionPerformance();
            }

            // The scheduling list exists only on non-gantry pages, so it is refreshed only there.
            if (!IsGantryPage)
            {
                FillSchedulingMethods();
                RaisePropertyChanged("IsControllerTuningEnabled");
            }
            
            return;
        }

        /// <summary>
        /// Keeps PDO and PhaseAdvanced in or out of SchedulingMethods as a pair, checking only PDO
        /// to decide.
        /// </summary>
        private void FillSchedulingMethods()
        {
            var plant = ToolModel.SelectedTarget;
            SingleAxisTargetModel modelSyreLio = plant as SingleAxisTargetModel;

            // A target that is not a SingleAxisTargetModel, or has no firmware version, takes the
            // else branch and gets both entries.
            if (modelSyreLio != null && modelSyreLio.FirmwareMainVersion != null && modelSyreLio.FirmwareMainVersion < NotationConventions.PDOSchedulingMethodFirmwareVersion)
            {
                // Need to remove PDO
                if (SchedulingMethods.Contains(VelocityDesignScheduling.PDO))
                {
                    SchedulingMethods.Remove(VelocityDesignScheduling.PDO);
                    SchedulingMethods.Remove(VelocityDesignScheduling.PhaseAdvanced);
                }
            }
            else
            {
                // Need to add PDO
                if (!SchedulingMethods.Contains(VelocityDesignScheduling.PDO))
                {
                    // Re-added entries go to the end of the list, after the values kept from the
                    // constructor.
                    SchedulingMethods.Add(VelocityDesignScheduling.PDO);
                    SchedulingMethods.Add(VelocityDesignScheduling.PhaseAdvanced);
                }
            }
        }

        /// <summary>
        /// Handles drive parameter updates that did not come from this page.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Ignored when the page is not current, the tool is hidden, or the change was made by
            // the tool itself.
            if (!IsCurrentPage)
            {
                return;
            }

            if (!ToolModel.Visible)
            {
                return;
            }

            if (ToolModel.ParamChangingByTool)
            {
                return;
            }

            // Gantry pages always accept the update; other pages ask CheckParamUpdated.
            bool update = IsGantryPage;
            if (!IsGantryPage)
            {
                update = CheckParamUpdated(args);
            }

            // The name filter is applied after the accept check, so names outside ParamsNames are
            // dropped either way.
            if (!ParamsNames.Contains(args.FullName))
            {
                return;
            }

            if (update)
            {
                // fillKGParams is true here, so a KP/KI change also spreads into the scheduled
                // gain array (see the end of UpdateControllerByParam).
                UpdateControllerByParam(args.FullName, args.NewValue, true);

                _model.RefreshAchievedVelocityPerformance();
                _model.RefreshAchievedPositionPerformance();

                RefreshCharts(true);
            }
        }

        /// <summary>
        /// Changes made by the tool are only forwarded through SafelyUpdateParamByFullName; other
        /// changes update the controller and achieved figures before the base handler runs.
        /// </summary>
        protected override void Model_ParameterChanged(string ChangedParamName, object value)
        {
            if (!IsCurrentPage)
            {
                return;
            }

            if (ToolModel.ParamChangingByTool)
            {
                SafelyUpdateParamByFullName(ChangedParamName, value);
                return;
            }

            UpdateControllerByParam(ChangedParamName, value, true);

            _model.RefreshAchievedVelocityPerformance();
            _model.RefreshAchievedPositionPerformance();

            base.Model_ParameterChanged(ChangedParamName, value);
        }

        /// <summary>
        /// Maps a scheduled-filter category to its slot: velocity Filters[4] and [5], position
        /// Filters[2]. Any other ID does nothing.
        /// </summary>
        private void SetScheduledfilterStruct(string categoryID)
        {
            switch (categoryID)
            {
                case "FirstScheduledFilter":
                    // The slot is passed by ref so the helper can write the array element in
                    // place.
                    VelPosFilterUtils.SetSceduledFilterStruct(ref Model.VelocityController.Filters[4], Model.SchedulingFiltersList, categoryID);
                    break;

                case "SecondScheduledFilter":
                    VelPosFilterUtils.SetSceduledFilterStruct(ref Model.VelocityController.Filters[5], Model.SchedulingFiltersList, categoryID);
                    break;

                case "PosGainScheduledFilter":
                    VelPosFilterUtils.SetSceduledFilterStruct(ref Model.PositionController.Filters[2], Model.SchedulingFiltersList, categoryID);
                    break;
            }
        }

        /// <summary>
        /// Routes a changed parameter into the controllers by name. Names are matched as
        /// substrings, checked in order, and the first match returns, so "GS[2]" must be tested
        /// before the general "GS" branch.
        /// </summary>
        protected virtual void UpdateControllerByParam(string ChangedParamName, object value, bool fillKGParams = false)
        {
            if (ChangedParamName == "GS[2]")
            {
                // The scheduling mode is written as its integer value to both controllers.
                Model.VelocityController.Scheduling = (int)Model.SelectedScheduling;
                Model.PositionController.Scheduling = (int)Model.SelectedScheduling;

                // When the first scheduling is Off and a second entry is set, that entry's index
                // replaces the mode in both controllers.
                if (Model.SelectedScheduling == VelocityDesignScheduling.Off && Model.SelectedScheduling2 != null)
                {
                    Model.VelocityController.Scheduling = Model.SelectedScheduling2.Index;
                    Model.PositionController.Scheduling = Model.SelectedScheduling2.Index;
                }
                return;
            }

            if (ChangedParamName.Contains("GS"))
            {
                // Any other GS entry selects a scheduled filter through its index; an index with
                // no category is ignored.
                int index = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
                string filterID = FiltersHelper.CategoryIDByGSIndex(index);
                if (filterID != null)
                {
                    SetScheduledfilterStruct(filterID);
                }
                return;
            }

            // KG indices form six blocks: 1–63 velocity Ki schedule, 64–126 velocity Kp schedule,
            // 127–189 position Kp schedule, then three 252-wide blocks for the scheduled filters.
            if (ChangedParamName.Contains("KG"))
            {
                int index = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
                // The offset within a 63-entry gain block, e.g. KG[64] gives (64-1)%63 = 0 and
                // KG[126] gives 125%63 = 62; it is used only by the first three blocks.
                int gainIndex = (index - 1) % 63;
                if ((index >= 1) && (index <= 63))
                {
                    Model.VelocityController.KiScheduled[gainIndex] = Convert.ToSingle(value);
                }
                else if ((index >= 64) && (index <= 126))
                {
                    Model.VelocityController.KpScheduled[gainIndex] = Convert.ToSingle(value);
                }
                else if ((index >= 127) && (index <= 189))
                {
                    Model.PositionController.KpScheduled[gainIndex] = Convert.ToSingle(value);
                }
                else if ((index >= 190) && (index <= 441))
                {
                    SetScheduledfilterStruct("FirstScheduledFilter");
                }
                else if ((index >= 442) && (index <= 693))
                {
                    SetScheduledfilterStruct("SecondScheduledFilter");
                }
                else if ((index >= 694) && (index <= 945))
                {
                    SetScheduledfilterStruct("PosGainScheduledFilter");
                }

                return;
            }

            // KV entries map through CategoryIDByIndex to a filter category; an unknown index or a
            // missing filter list leaves the controllers unchanged.
            if (ChangedParamName.Contains("KV"))
            {
                int index = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
                string filterID = FiltersHelper.CategoryIDByIndex(index);
                if (String.IsNullOrEmpty(filterID))
                {
                    return;
                }

                var filterList = Model.GetFilterList(filterID);
                if (filterList == null) return;

                // Velocity filters fill slots 0–3, feedback filters 6–7, position filters 0–1;
                // slots 4, 5 and position 2 belong to the scheduled filters below.
                switch (filterID)
                {
                    case "FirstVelFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[0], filterList, filterID);
                       
                        break;

                    case "SecondVelFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[1], filterList, filterID);
                        break;

                    case "ThirdVelFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[2], filterList, filterID);
                        break;

                    case "FourthVelFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[3], filterList, filterID);
                        break;

                    case "FirstFeedbackFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[6], filterList, filterID);
                        break;

                    case "SecondFeedbackFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.VelocityController.Filters[7], filterList, filterID);
                        break;

                    case "FirstPosFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.PositionController.Filters[0], filterList, filterID);
                        break;

                    case "SecondPosFilter":
                        VelPosFilterUtils.SetFilterStruct(ref Model.PositionController.Filters[1], filterList, filterID);
                        break;

                    case "FirstScheduledFilter":
                    case "SecondScheduledFilter":
                    case "PosGainScheduledFilter":
                        SetScheduledfilterStruct(filterID);
                        break;
                }

                return;
            }

            // The base gain parameters set the controller gain and choose the scheduled array plus
            // its KG base index (1, 64 or 127), matching the KG blocks above.
            if (ChangedParamName == "KP[2]" || ChangedParamName == "KI[2]" || ChangedParamName == "KP[3]")
            {
                double KPIDVal = 0;
                // A value that does not parse as a double changes nothing.
                if (double.TryParse(value.ToString(), out KPIDVal))
                {
                    double[] velocityScheduledGain = null;
                    int baseIndex = 0;
                    switch (ChangedParamName)
                    {
                        case "KI[2]":
                            ((BaseExtendedController)Model.VelocityController).Ki = KPIDVal;
                            velocityScheduledGain = Model.VelocityController.KiScheduled;
                            baseIndex = 1;
                            break;

                        case "KP[2]":
                            ((BaseControllerClass)Model.VelocityController).Kp = KPIDVal;
                            velocityScheduledGain = Model.VelocityController.KpScheduled;
                            baseIndex = 64;
                            break;

                        case "KP[3]":
                            ((BaseControllerClass)Model.PositionController).Kp = KPIDVal;
                            velocityScheduledGain = Model.PositionController.KpScheduled;
                            baseIndex = 127;
                            break;
                    }

                    // Only in case we need to update the scheduling array.
                    if (fillKGParams && !_model.ParamChangingByController)
                    {
                        // The schedule is filled only with no second scheduling (index 0) and a
                        // first scheduling other than the enum's zero value.
                        if ((velocityScheduledGain != null) && _model.SelectedScheduling2.Index == 0 /*none*/ && _model.SelectedScheduling != default(VelocityDesignScheduling))
                        {
                            // Starting index is 0, unless the Velocity Vector Torque scheduling is selected:
                            // its values are at the end of the scheduling gain array, from index 60(dec).
                            int startingPoint = 0;
                            if (_model.SelectedScheduling == VelocityDesignScheduling.VelocityVector)
                            {
                                startingPoint = 60;
                            }

                            // Each entry from the starting point gets the new gain and its KG
                            // parameter; e.g. KP[2] with VelocityVector starts at i = 60 and
                            // writes KG[64 + 60] = KG[124] first.
                            for (int i = startingPoint; i < velocityScheduledGain.Length; i++)
                            {
                                velocityScheduledGain[i] = KPIDVal;
                                SafelyUpdateParamByFullName("KG[" + (baseIndex + i) + "]", value);
                            }
                        }
                    }
                }
            }
        }
    }
}
