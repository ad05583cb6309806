/*
 * Backs the velocity and position tuning pages of the tuner: it sends changed drive parameters,
 * writes controller data back to drive parameters when plants are loaded from a file, and redraws
 * two recorder charts for the selected plot type. Redraws start from property setters, from
 * `GetDriveData` and from the generic model's plant and controller events, and all of them end in
 * `RefreshCharts`. That method runs on the dispatcher and hands the drawing to
 * `VelocityPositionChartHelper`. Rider (cursor) positions are kept per plot type in
 * `_chartsRiders`, saved whenever a chart's `RiderIndex` changes, restored after each redraw and
 * dropped when the selected target changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Threading;
using SyreLio.Core;
using SyreLio.Target.Model;
using SyreLio.Recorder.Action;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.A;
using SyreLio.Recorder.Model;
using SyreLio.View.Model;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Base for the velocity/position page view models; several behaviours branch on the runtime
    /// subclass type.
    /// </summary>
    public class VelocityPositionBaseVM : TunerBaseVM, IPageWithRecorder
    {
        /// <summary>
        /// Set once in the constructor from the runtime type. It chooses the gantry sample time for
        /// both controllers and is passed to the chart helpers.
        /// </summary>
        public bool IsGantryPage { get; set; }

        public virtual VelocityPositionBaseModel Model { get; set; }

        private bool _showAmplitude;
        private bool _chartsUpdated;

        /// <summary>
        /// The value lives in `Model`. The setter reads the base field `_genericModel` as the old
        /// value before it writes `Model.GenericModel`, then reads the model back as the new value
        /// for the change notification.
        /// </summary>
        public override TunerGenericModel GenericModel
        {
            get { return Model.GenericModel; }
            set
            {
                var oldValue = _genericModel;
                Model.GenericModel = value;
                OnGenericModelChanged(oldValue, Model.GenericModel);
            }
        }

        public bool BodeChart
        {
            // Reads true while `Model` is null. The setter does nothing when `Model` is null or
            // the value is unchanged; otherwise it triggers a full (not data-only) redraw.
            get { return Model == null || Model.BodeChart; }
            set
            {
                if (Model != null && value != Model.BodeChart)
                {
                    Model.BodeChart = value;
                    RefreshCharts();
                }
            }
        }

        public VelocityPositionPlotType PlotType
        {
            // Falls back to `VelocityPlant` while `Model` is null. A real change triggers a full
            // redraw.
            get { return Model != null ? Model.PlotType : VelocityPositionPlotType.VelocityPlant; }
            set
            {
                if (Model != null && value != Model.PlotType)
                {
                    Model.PlotType = value;
                    RefreshCharts();
                }
            }
        }

        /// <summary>
        /// Write-only. A change triggers a data-only redraw, and only the `VelocityPlant` case of
        /// `RefreshCharts` uses the stored value.
        /// </summary>
        protected bool ShowAmplitude
        {
            set
            {
                if (_showAmplitude != value)
                {
                    _showAmplitude = value;
                    RefreshCharts(true);
                }
            }
        }

        /// <summary>
        /// Saved rider details keyed by plot type. A key is added lazily in `SaveRiders` only when
        /// a rider index exists, and the whole map is cleared when the selected target changes.
        /// </summary>
        private Dictionary<VelocityPositionPlotType, List<ChartRiderDetails>> _chartsRiders = new Dictionary<VelocityPositionPlotType, List<ChartRiderDetails>>();
        /// <summary>
        /// KV indices collected by `ApplyChangedParams`; the list is reused and cleared at the
        /// start of each call.
        /// </summary>
        private List<int> kv5ToSend = new List<int>();

        public VelocityPositionBaseVM()
        {
            // The type test sees the runtime type even inside the base constructor, so gantry
            // subclasses get true before their own constructors run.
            IsGantryPage = this is GantryIdentificationVM || this is GantryDesignVM;
        }

        /// <summary>
        /// Sends changed parameters in two passes. First each changed parameter is mapped to the KV
        /// filter index it affects, then the base class sends all changed parameters, then the
        /// collected KV entries are forced out in ascending order. Example: changes to two
        /// parameters that both map to KV index 4 queue 4 once. If ("KV", 4) is itself among the
        /// changes, nothing is queued, because the base pass already sends it.
        /// </summary>
        public override bool ApplyChangedParams()
        {
            kv5ToSend.Clear();
            int kvIndex;

            //Run on all parameters that were changed
            foreach (KeyValuePair<string, int> param in ToolModel.ChangedParams.Params.Keys)
            {
                // A result of zero or below means the parameter is linked to no filter.
                kvIndex = FiltersHelper.GetKvIndexToUpdateByChangedParam(param.Key, param.Value, ToolModel);
                if (kvIndex > 0)
                {
                    // Skips duplicates, and skips indices whose KV entry is already in the changed
                    // set, so no KV is sent twice.
                    if (!kv5ToSend.Contains(kvIndex) && !ToolModel.ChangedParams.Params.Keys.Contains(new KeyValuePair<string, int>("KV", kvIndex)))
                        kv5ToSend.Add(kvIndex);
                }
            }

            //Base updates all other parameters
            var res = base.ApplyChangedParams();

            //Checks for other filters that need update because of linked parameters
            kv5ToSend.Sort();
            // Runs after the base pass so that each forced KV entry goes out after the linked
            // parameters have been written.
            foreach (var kvInd in kv5ToSend)
            {
                ForceUpdateParam("KV[" + kvInd + "]");
            }

            return res;
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);
            // Rider positions saved for the previous target no longer match the new target's data,
            // so all plot types start with no saved riders.
            _chartsRiders.Clear();
        }

        /// <summary>
        /// Both the operation mode change and the end of initialization go to the same virtual
        /// hook. The unregister method removes exactly these handlers, so the pair must stay
        /// symmetric or handlers accumulate.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            configModel.OperationModeConfigChangedEvent += OperationModeConfigChanged;
            configModel.InitEndedEvent += OperationModeConfigChanged;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.OperationModeConfigChangedEvent -= OperationModeConfigChanged;
            configModel.InitEndedEvent -= OperationModeConfigChanged;
        }

        /// <summary>
        /// Empty hook for subclasses that react to operation mode configuration.
        /// </summary>
        protected virtual void OperationModeConfigChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each setter redraws only when its value actually changes, so `OnPlotChanged` is called
        /// unconditionally to notify even when both were already at their defaults.
        /// </summary>
        protected override void ResetCalled(object sender, EventArgs e)
        {
            PlotType = VelocityPositionPlotType.VelocityPlant;
            BodeChart = true;
            Model.OnPlotChanged();
        }

        public override void OnPageEnter()
        {
            // The recorder is shown before the base page-enter logic runs.
            Model.RecorderModel.Visible = true;
            base.OnPageEnter();
        }

        public override void OnPageExit()
        {
            // The recorder is hidden before the base page-exit logic runs.
            Model.RecorderModel.Visible = false;
            base.OnPageExit();
        }

        /// <summary>
        /// Moves the plant and controller event subscriptions from the old tool model to the new
        /// one, so events reach only the current model's handlers.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            if (oldValue != null)
            {
                (oldValue as TunerToolModel).GenericModel.VelocityControllerAndPlantChangedEvent -= VelocityControllerAndPlantChanged;
                (oldValue as TunerToolModel).GenericModel.VelocityGeneralData.VelocityPlantChangedEvent -= VelocityPlantChanged;
            }

            if (TunerToolModel != null)
            {
                TunerToolModel.GenericModel.VelocityControllerAndPlantChangedEvent += VelocityControllerAndPlantChanged;
                TunerToolModel.GenericModel.VelocityGeneralData.VelocityPlantChangedEvent += VelocityPlantChanged;
            }
        }

        /// <summary>
        /// Gantry pages use the gantry loop sample time for both controllers; other pages use
        /// separate velocity and position loop times.
        /// </summary>
        private void UpdateControllersSampleTime()
        {
            if (IsGantryPage)
            {
                Model.VelocityController.SampleTime = TunerToolModel.GetSampleTime(Loop.Gantry);
                Model.PositionController.SampleTime = TunerToolModel.GetSampleTime(Loop.Gantry);
            }
            else
            {
                Model.VelocityController.SampleTime = TunerToolModel.GetSampleTime(Loop.Velocity);
                Model.PositionController.SampleTime = TunerToolModel.GetSampleTime(Loop.Position);
            }
        }

        /// <summary>
        /// Sample times are updated on every call. A data-only redraw follows only when this page
        /// is current, and the verification page skips it when the update comes from the velocity
        /// phase compensation page or from an override.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            UpdateControllersSampleTime();

            if (IsCurrentPage)
            {
                if (!(this is VelocityPositionVerificationVM && (source == UpdateSource.VelocityPhaseCompensationPage || source == UpdateSource.Override)))
                    RefreshCharts(true);
            }
        }

        /// <summary>
        /// Writes 63 consecutive KG entries starting at `kgStartIndex`; for example, a start of 64
        /// writes KG[64] through KG[126] from `scheduledParams[0]` through `scheduledParams[62]`.
        /// The array must hold at least 63 values.
        /// </summary>
        private void UpdateScheduledParams(double[] scheduledParams, int kgStartIndex)
        {
            for (int i = 0; i < 63; i++)
            {
                this.SafelyUpdateParamByFullName(string.Format("KG[{0}]", i + kgStartIndex), scheduledParams[i]);
            }
        }

        /// <summary>
        /// Copies the generic model's controllers into drive parameters. The velocity controller
        /// goes to GS[2], KP[2] and KI[2], and the position controller to KP[3]. The three
        /// scheduled tables fill KG[1..63], KG[64..126] and KG[127..189]. The gantry gains go to
        /// KP[4], KI[4] and KP[5], cast to float.
        /// </summary>
        private void UpdateDriveByControllerData()
        {
            VelocityControllerClass velocityController = GenericModel.VelocityController;
            PositionControllerClass positionController = GenericModel.PositionController;

            this.SafelyUpdateParamByFullName("GS[2]", velocityController.Scheduling);
            this.SafelyUpdateParamByFullName("KP[2]", velocityController.Kp);
            this.SafelyUpdateParamByFullName("KI[2]", velocityController.Ki);
            this.SafelyUpdateParamByFullName("KP[3]", positionController.Kp);

            UpdateScheduledParams(velocityController.KiScheduled, 1);
            UpdateScheduledParams(velocityController.KpScheduled, 64);
            UpdateScheduledParams(positionController.KpScheduled, 127);

            string catId;
            // Filter arrays are indexed in step with the category ID arrays, so position `i` of
            // each must describe the same filter.
            for (int i = 0; i < FiltersHelper.VelocityControllerCategoryIDs.Length; i++)
            {
                catId = FiltersHelper.VelocityControllerCategoryIDs[i];
                // The two scheduled filter categories are not saved from the velocity controller's
                // filters here.
                if (catId != "FirstScheduledFilter" && catId != "SecondScheduledFilter")
                    FiltersHelper.SaveFilterStruct(velocityController.Filters[i], catId, ToolModel);
            }
            for (int i = 0; i < Model._positionCategoryIDs.Length; i++)
            {
                FiltersHelper.SaveFilterStruct(positionController.Filters[i], Model._positionCategoryIDs[i], ToolModel);
            }

            VelocityControllerClass gantryVelocityController = GenericModel.GantryVelocityController;
            PositionControllerClass gantryPositionController = GenericModel.GantryPositionController;

            this.SafelyUpdateParamByFullName("KP[4]", (float)gantryVelocityController.Kp);
            this.SafelyUpdateParamByFullName("KI[4]", (float)gantryVelocityController.Ki);
            this.SafelyUpdateParamByFullName("KP[5]", (float)gantryPositionController.Kp);

            // Only the gantry velocity controller's filters are saved here; the gantry position
            // controller contributes its gain alone.
            for (int i = 0; i < FiltersHelper.GantryCategoryIDs.Length; i++)
            {
                FiltersHelper.SaveFilterStruct(gantryVelocityController.Filters[i], FiltersHelper.GantryCategoryIDs[i], ToolModel);
            }
        }

        public virtual RecorderToolModel GetRecorderToolModel()
        {
            return Model.RecorderModel;
        }

        /// <summary>
        /// Acts only on the current page. When plants are being changed by loading a file,
        /// controller data is first pushed to the drive and then read back through `GetDriveData`,
        /// which may itself queue a data-only redraw; a second data-only redraw is always queued
        /// afterwards.
        /// </summary>
        protected virtual void VelocityControllerAndPlantChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
            {
                if (GenericModel.PlantsChangingByFileLoading)
                {
                    UpdateDriveByControllerData();
                    GetDriveData(UpdateSource.Unknown);
                }

                RefreshCharts(true);
            }
        }

        /// <summary>
        /// Redraws data only, and only while this page is current.
        /// </summary>
        protected virtual void VelocityPlantChanged(object sender, EventArgs e)
        {
            if (IsCurrentPage)
            {
                RefreshCharts(true);
            }
        }

        /// <summary>
        /// Returns false as soon as any plant has a negative lowest frequency, an infinite highest
        /// frequency, or a magnitude or phase with a negative-infinite minimum or positive-infinite
        /// maximum. An empty plant list returns true. A plant with an empty response makes LINQ
        /// `Min` throw `InvalidOperationException`.
        /// </summary>
        protected bool VerifyPlantsBeforeDrawing(List<VelocityPlantIdentClass> plants, bool isPosition)
        {
            double min;
            double max;
            foreach (VelocityPlantIdentClass plant in plants)
            {
                min = plant.PlantResponse.Keys.Min(x => x.F);
                max = plant.PlantResponse.Keys.Max(x => x.F);
                if (min < 0 || double.IsPositiveInfinity(max))
                    return false;

                min = plant.PlantResponse.Values.Min(x => x.Resp.Magnitude);
                max = plant.PlantResponse.Values.Max(x => x.Resp.Magnitude);
                if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                    return false;

                min = plant.PlantResponse.Values.Min(x => x.Resp.Phase);
                max = plant.PlantResponse.Values.Max(x => x.Resp.Phase);
                if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                    return false;



                // Position checks also look at `RespPosition` on each response, read through the
                // `VelPlantFreqResponse` type.
                if (isPosition)
                {

                    min = plant.PlantResponse.Values.Min(x => (x as VelPlantFreqResponse).RespPosition.Magnitude);
                    max = plant.PlantResponse.Values.Max(x => (x as VelPlantFreqResponse).RespPosition.Magnitude);
                    if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                        return false;

                    min = plant.PlantResponse.Values.Min(x => (x as VelPlantFreqResponse).RespPosition.Phase);
                    max = plant.PlantResponse.Values.Max(x => (x as VelPlantFreqResponse).RespPosition.Phase);
                    if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Queues the redraw on the dispatcher, so callers return before drawing happens. The
        /// `dataOnly` value captured by the lambda is overridden to false on the first run, which
        /// forces one full redraw before any data-only updates.
        /// </summary>
        public void RefreshCharts(bool dataOnly = false)
        {
            DispatchService.BeginInvoke(new Action(() =>
            {
                if (!_chartsUpdated)
                {
                    // `_chartsUpdated` is never reset in the code shown, so only the first queued
                    // redraw is forced to be full.
                    _chartsUpdated = true;
                    dataOnly = false;
                }

                ChartData chart1 = Model.RecorderModel.DispData.ChartDataList[0];
                ChartData chart2 = Model.RecorderModel.DispData.ChartDataList[1];

                // Handlers are detached while redrawing so that rider moves caused by the redraw
                // itself are not saved as user positions. Detaching before reattaching also keeps
                // exactly one subscription per chart across repeated calls.
                chart1.ChartVolatile.PropertyChanged -= OnChartVolatile_PropertyChanged;
                chart2.ChartVolatile.PropertyChanged -= OnChartVolatile_PropertyChanged;

                // Any exception from a chart helper is discarded, so handlers are always
                // reattached and riders restored afterwards.
                try
                {
                    switch (Model.PlotType)
                    {
                        case VelocityPositionPlotType.VelocityPlant:
                            // Only the velocity plant plot uses the amplitude flag; the position
                            // plant plot below always passes false.
                            RefreshVelocityPlantsChart(true, dataOnly, _showAmplitude);
                            break;
                        case VelocityPositionPlotType.VelocityOpenLoop:
                        case VelocityPositionPlotType.VelocityClosedLoop:
                            RefreshVelocityLoopChart(dataOnly);
                            break;
                        case VelocityPositionPlotType.VelocityControllerAndFilters:
                        case VelocityPositionPlotType.VelocityController:
                        case VelocityPositionPlotType.VelocityFilters:
                        case VelocityPositionPlotType.VelocityFeedbackFilters:
                        case VelocityPositionPlotType.VelocityFilter1:
                        case VelocityPositionPlotType.VelocityFilter2:
                        case VelocityPositionPlotType.VelocityFilter3:
                        case VelocityPositionPlotType.VelocityFilter4:
                        case VelocityPositionPlotType.VelocityScheduledFilter1:
                        case VelocityPositionPlotType.VelocityScheduledFilter2:
                        case VelocityPositionPlotType.VelocityFeedbackFilter1:
                        case VelocityPositionPlotType.VelocityFeedbackFilter2:
                            RefreshVelocityControllerOrFilterChart(dataOnly);
                            break;
                        case VelocityPositionPlotType.PositionPlant:
                            RefreshPositionPlantsChart(false, dataOnly, false);
                            break;
                        case VelocityPositionPlotType.PositionOpenLoop:
                        case VelocityPositionPlotType.PositionClosedLoop:
                            RefreshPositionLoopChart(dataOnly);
                            break;
                        case VelocityPositionPlotType.PositionControllerAndFilters:
                        case VelocityPositionPlotType.PositionFilters:
                        case VelocityPositionPlotType.PositionFilter1:
                        case VelocityPositionPlotType.PositionFilter2:
                        case VelocityPositionPlotType.PositionScheduledFilter1:
                            RefreshPositionControllerOrFilterChart(dataOnly);
                            break;
                        case VelocityPositionPlotType.VelPosPlant:
                        case VelocityPositionPlotType.VelPosVelMotorPlant:
                        case VelocityPositionPlotType.VelPosICmdPlant:
                            RefreshVelPosChart();
                            break;
                        case VelocityPositionPlotType.PosOpenLoopPIDEquivalent:
                        case VelocityPositionPlotType.PosClosedLoopPIDEquivalent:
                            RefreshPositionPIDEquivalentChart(dataOnly);
                            break;
                        case VelocityPositionPlotType.PosPIDEquivalentController:
                        case VelocityPositionPlotType.PosPIDEquivalentControllerAndFilters:
                            RefreshPositionPIDEquivalentControllerChart(dataOnly);
                            break;
                        // Unlisted plot types draw nothing, but saved riders are still restored.
                        default:
                            break;
                    }
                }
                catch
                {}

                chart1.ChartVolatile.PropertyChanged += OnChartVolatile_PropertyChanged;
                chart2.ChartVolatile.PropertyChanged += OnChartVolatile_PropertyChanged;

                List<ChartRiderDetails> chartRidersDets = null;
                if (_chartsRiders.ContainsKey(Model.PlotType))
                {
                    chartRidersDets = _chartsRiders[Model.PlotType];
                }
                // Passes null when nothing was saved for the current plot type.
                ChartingHelper.RestoreCursors(Model.RecorderModel, chartRidersDets);
            }));
        }

        /// <summary>
        /// Only `RiderIndex` changes are handled. The sender is compared with the first chart's
        /// volatile data; anything else is treated as the second chart.
        /// </summary>
        private void OnChartVolatile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RiderIndex")
            {
                ChartData chartData;
                int chartIndex;
                if (Model.RecorderModel.DispData.ChartDataList[0].ChartVolatile.Equals(sender as ChartVolatileData))
                {
                    chartIndex = 0;
                    chartData = Model.RecorderModel.DispData.ChartDataList[0];
                }
                else
                {
                    chartIndex = 1;
                    chartData = Model.RecorderModel.DispData.ChartDataList[1];
                }

                SaveRiders(chartData, chartIndex);
            }
        }

        /// <summary>
        /// Creates and stores a list for the current plot type only when the chart has a rider
        /// index. Otherwise `ChartingHelper.SaveRiders` receives the existing list, or null when
        /// none exists yet.
        /// </summary>
        protected void SaveRiders(ChartData chartData, int chartIndex)
        {
            List<ChartRiderDetails> ridersDetails = null;
            if (_chartsRiders.ContainsKey(Model.PlotType))
            {
                ridersDetails = _chartsRiders[Model.PlotType];
            }
            if (chartData.ChartVolatile.RiderIndex.HasValue && ridersDetails == null)
            {
                ridersDetails = new List<ChartRiderDetails>();
                _chartsRiders.Add(Model.PlotType, ridersDetails);
            }

            ChartingHelper.SaveRiders(ridersDetails, chartData, chartIndex);
        }

        /// <summary>
        /// Reads the selected plants with `GetSelectedVelocityPlants`, filtered by
        /// `Model.RelevantPlantTypes`, whereas the loop and PID-equivalent charts use
        /// `CloneSelectedVelocityPlants`.
        /// </summary>
        protected void RefreshVelocityPlantsChart(bool isVelocity, bool dataOnly, bool showAmplitude = false)
        {
            List<VelocityPlantIdentWrapper> plants;
            TunerToolModel.ParamsModel.GetSelectedVelocityPlants(out plants, Model.RelevantPlantTypes);

            // The final flag is fixed to false for this page.
            VelocityPositionChartHelper.RefreshVelocityPlantsChart(Model.RecorderModel,
                                                      plants,
                                                      Model.BodeChart,
                                                      isVelocity,
                                                      dataOnly,
                                                      showAmplitude,
                                                      IsGantryPage,
                                                      false);
        }

        /// <summary>
        /// This helper and the other helpers that take `this` read what they need from the view
        /// model itself.
        /// </summary>
        protected void RefreshPositionPlantsChart(bool isVelocity, bool dataOnly, bool showAmplitude = false)
        {
            VelocityPositionChartHelper.RefreshPositionPlantsChart(this, isVelocity, dataOnly, showAmplitude);
        }

        protected void RefreshVelocityControllerOrFilterChart(bool dataOnly)
        {
            VelocityPositionChartHelper.RefreshVelocityControllerOrFilterChart(this, dataOnly);
        }

        /// <summary>
        /// Passes the velocity gain and phase margins. The verification flag is true only on the
        /// Bode verification page.
        /// </summary>
        protected void RefreshVelocityLoopChart(bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants;
            TunerToolModel.ParamsModel.CloneSelectedVelocityPlants(out plants, Model.RelevantPlantTypes);

            VelocityPositionChartHelper.RefreshVelocityLoopChart(Model.RecorderModel,
                                                    plants,
                                                    Model.BodeChart,
                                                    Model.PlotType,
                                                    Model.VelocityController,
                                                    Model.PositionController,
                                                    Model.GetSchedulingIndex(),
                                                    Model.VelocityGainMargin,
                                                    Model.VelocityPhaseMargin,
                                                    this is VelocityPositionBodeVerificationVM,
                                                    IsGantryPage,
                                                    dataOnly);
        }

        /// <summary>
        /// Same argument set as the velocity loop chart but with the position margins, plus a final
        /// flag fixed to false.
        /// </summary>
        protected void RefreshPositionLoopChart(bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants;
            TunerToolModel.ParamsModel.CloneSelectedVelocityPlants(out plants, Model.RelevantPlantTypes);

            VelocityPositionChartHelper.RefreshPositionLoopChart(Model.RecorderModel,
                                                    plants,
                                                    Model.BodeChart,
                                                    Model.PlotType,
                                                    Model.VelocityController,
                                                    Model.PositionController,
                                                    Model.GetSchedulingIndex(),
                                                    Model.PositionGainMargin,
                                                    Model.PositionPhaseMargin,
                                                    this is VelocityPositionBodeVerificationVM,
                                                    IsGantryPage,
                                                    dataOnly,
                                                    false);
        }

        protected void RefreshPositionControllerOrFilterChart(bool dataOnly)
        {
            VelocityPositionChartHelper.RefreshPositionControllerOrFilterChart(this, dataOnly);
        }

        /// <summary>
        /// Draws without a data-only mode; the gantry flag is the only option passed.
        /// </summary>
        protected void RefreshVelPosChart()
        {
            VelocityPositionChartHelper.RefreshVelPosChart(this, IsGantryPage);
        }

        /// <summary>
        /// Takes the same arguments as the position loop chart, including the position margins, but
        /// draws the PID-equivalent open or closed loop chosen by `PlotType`.
        /// </summary>
        protected void RefreshPositionPIDEquivalentChart(bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants;
            TunerToolModel.ParamsModel.CloneSelectedVelocityPlants(out plants, Model.RelevantPlantTypes);

            VelocityPositionChartHelper.RefreshPositionPIDEquivalentChart(Model.RecorderModel,
                                                    plants,
                                                    Model.BodeChart,
                                                    Model.PlotType,
                                                    Model.VelocityController,
                                                    Model.PositionController,
                                                    Model.GetSchedulingIndex(),
                                                    Model.PositionGainMargin,
                                                    Model.PositionPhaseMargin,
                                                    this is VelocityPositionBodeVerificationVM,
                                                    IsGantryPage,
                                                    dataOnly,
                                                    false);
        }

        /// <summary>
        /// Covers both the PID-equivalent controller plot and the controller-with-filters plot; the
        /// helper picks between them from the view model.
        /// </summary>
        protected void RefreshPositionPIDEquivalentControllerChart(bool dataOnly)
        {
            VelocityPositionChartHelper.RefreshPositionPIDEquivalentControllerChart(this, dataOnly);
        }
    }
}
