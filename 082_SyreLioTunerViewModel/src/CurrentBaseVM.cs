/*
 * Base view model for current-loop tuner pages that draws plant, open-loop and closed-loop
 * frequency responses into a recorder with two charts: index 0 for magnitude or Nichols, index 1
 * for phase. RefreshCharts runs on the UI dispatcher. It picks the loop or controller drawing path
 * from Model.PlotType, then restores the cursor (rider) positions saved for that plot type. Rider
 * positions are kept per plot type in a dictionary. A RiderIndex change on either chart fills it,
 * and a change of selected target empties it. Derived pages supply the Nichols and controller
 * drawing through the virtual hooks.
 */
using SyreLio.Core.Base.Threading;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPageModel;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Workspace.Action;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Model;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using SyreLio.Workspace.Model;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents;
using SyreLio.Core.UI.WPF;
using SyreLio.Main.Model;

namespace SyreLio.Tuner.ViewModel
{
    public abstract class CurrentBaseVM : TunerBaseVM, IPageWithRecorder
    {
        #region Members

        /// <summary>
        /// Saved rider details keyed by plot type, so each plot type can bring back its own cursors
        /// when the page switches between them; it is emptied whenever the selected target changes.
        /// </summary>
        Dictionary<CurrentPlotType, List<ChartRiderDetails>> _chartsRiders = new Dictionary<CurrentPlotType, List<ChartRiderDetails>>();


        #endregion Members

        #region Properties

        /// <summary>
        /// Page model that holds the plot type, chart style, relevant plant types and the recorder
        /// that every drawing method here reads.
        /// </summary>
        public virtual CurrentBasePageModel Model
        {
            get;
            set;
        }

        #endregion Properties

        #region AxisProperties

        /// <summary>
        /// True only when the axis uses vector control and is identified as VPF; any other
        /// combination of the two settings gives false.
        /// </summary>
        public bool IsFlute
        {
            get
            {
                return (ConfigModel.AxisControlConfig == AxisControlEnum.VectorControl && ConfigModel.VPFAxisIdentity == VPFAxisIdentityEnum.VPF);
            }
        }

        #endregion AxisProperties

        #region Event Handlers
        /// <summary>
        /// Passes the new generic model on to the page model after the base class has handled it,
        /// so the page model always points at the current one.
        /// </summary>
        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);
            Model.GenericModel = newModel;
        }

        /// <summary>
        /// Rider positions saved for one target do not apply to another, so all saved riders are
        /// dropped after the base class handles the selection change.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);
            _chartsRiders.Clear();
        }

        #endregion

        #region Public

        /// <summary>
        /// Saves the rider positions of whichever chart moved its rider. Only RiderIndex changes
        /// are handled here; other property changes are ignored.
        /// </summary>
        void OnChartVolatile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "RiderIndex":
                    int chartIndex = 0;
                    ChartData chartData;
                    // The sender is matched against chart 0's volatile data. Any other sender is
                    // treated as chart 1, the phase chart.
                    if (Model.RecorderModel.DispData.ChartDataList[0].ChartVolatile.Equals(sender as ChartVolatileData))
                    {
                        chartData = Model.RecorderModel.DispData.ChartDataList[0];
                    }
                    else
                    {
                        chartData = Model.RecorderModel.DispData.ChartDataList[1];
                        chartIndex = 1;                        
                    }
                    {
                        SaveRiders(chartData, chartIndex);
                    }
                    break;
                default:
                    break;
            }        
        }

        /// <summary>
        /// Shows the recorder before the base class runs its page-enter logic.
        /// </summary>
        public override void OnPageEnter()
        {
            Model.RecorderModel.Visible = true;
            base.OnPageEnter();
        }

        /// <summary>
        /// Hides the recorder before the base class runs its page-exit logic.
        /// </summary>
        public override void OnPageExit()
        {
            Model.RecorderModel.Visible = false;
            base.OnPageExit();
        }

        private delegate void RefreshChartsDelegate(bool dataOnly);
        /// <summary>
        /// Set on the first refresh and never reset, so only the very first RefreshCharts call is
        /// forced into a full chart setup.
        /// </summary>
        private bool _chartsUpdated = false;
        /// <summary>
        /// Redraws the charts on the dispatcher thread. With dataOnly true, only the signals are
        /// updated and titles, names and chart setup are left as they are. The first call ignores
        /// dataOnly and always does a full setup.
        /// </summary>
        public void RefreshCharts(bool dataOnly = false)
        {
            DispatchService.BeginInvoke(() =>
            {
                if (!_chartsUpdated)
                {
                    _chartsUpdated = true;
                    dataOnly = false;
                }


                // Charts are enabled before drawing; RefreshCurrentLoopPlot turns them off again
                // if the plant response is invalid.
                Model.RecorderModel.ChartsEnable = true;

                ChartData chartData1 = Model.RecorderModel.DispData.ChartDataList[0]; //0 - Index of current chart.
                ChartData chartData2 = Model.RecorderModel.DispData.ChartDataList[1]; // 1 - Index of phase chart.
                // Handlers are removed while redrawing and restoring cursors, so any RiderIndex
                // changes made along the way are not saved back over the stored riders.
                chartData1.ChartVolatile.PropertyChanged -= OnChartVolatile_PropertyChanged;
                chartData2.ChartVolatile.PropertyChanged -= OnChartVolatile_PropertyChanged;

                // Each loop plot type goes to the loop plot of the same name; the controller and
                // pre-filter plots go to the controller plot.
                switch (Model.PlotType)
                {
                    case CurrentPlotType.OpenLoop:
                        RefreshCurrentLoopPlot(CurrentLoopPlotType.OpenLoop, dataOnly);
                        break;
                    case CurrentPlotType.ClosedLoopWithPreFilter:
                        RefreshCurrentLoopPlot(CurrentLoopPlotType.ClosedLoopWithPreFilter, dataOnly);
                        break;
                    case CurrentPlotType.Plant:
                        RefreshCurrentLoopPlot(CurrentLoopPlotType.Plant, dataOnly);
                        break;
                    case CurrentPlotType.Controller:
                        RefreshControllerPlot(CurrentControllerPlotType.Controller, dataOnly);
                        break;
                    case CurrentPlotType.PreFilter:
                        RefreshControllerPlot(CurrentControllerPlotType.PreFilter, dataOnly);
                        break;
                }

                // Stays null when nothing has been saved for this plot type yet, and null is what
                // gets passed to RestoreCursors in that case.
                List<ChartRiderDetails> chartRiders = null;
                if (_chartsRiders.ContainsKey(Model.PlotType))
                {
                    chartRiders = _chartsRiders[Model.PlotType];
                }
                ChartingHelper.RestoreCursors(Model.RecorderModel, chartRiders);

                // Handlers are attached again only after the cursors are restored, so rider moves
                // made by the user from now on are saved.
                chartData1.ChartVolatile.PropertyChanged += OnChartVolatile_PropertyChanged;
                chartData2.ChartVolatile.PropertyChanged += OnChartVolatile_PropertyChanged;
            });
        }
        
        /// <summary>
        /// Gets working copies of the selected plants of the relevant types. For externally
        /// identified plants it also computes the loop response with the current controller, and
        /// then hands the plants to the Bode or Nichols drawing. On a full refresh it also names
        /// the two charts after the plot type.
        /// </summary>
        protected void RefreshCurrentLoopPlot(CurrentLoopPlotType plotType, bool dataOnly)
        {
            List<CurrentPlantIdentWrapper> clonedPlants;
            TunerToolModel.ParamsModel.CloneSelectedCurrentPlants(out clonedPlants, Model.RelevantPlantTypes);
            List<CurrentPlantIdentClass> clonedPlantsData = clonedPlants.AsEnumerable().Select(x => x.Data).ToList();
            List<CurrentPlantIdentClass> plants = clonedPlantsData.Where(x => x.IdentType == CurrentPlantIdentType.ExternalIdentification).ToList();
            // Loop calculation runs only when there is at least one externally identified plant
            // and the plot is not the plant plot.
            if (plants.Count > 0 && plotType != CurrentLoopPlotType.Plant) //No calculations for the plant plot (No controller).
            {
                int res = 0;
                try
                {
                    CurrentControllerClass clonedcntrllr = TunerToolModel.GenericModel.Controller;
                    A12Algorithm.CalculateOpenClosedLoopsAll(clonedcntrllr, plants, (int)plotType);
                }
                catch (Exception)
                {
                    res = -1;
                }
                // An exception in the calculation or a response that fails
                // VerifyPlantsBeforeDrawing shows an error in the status bar, disables the charts
                // and stops before anything is drawn.
                if (res != 0 || !VerifyPlantsBeforeDrawing(plants))
                {
                    EASApplicationContext.Instance.StatusModel.Error(Resources.InvalidPlant);
                    Model.RecorderModel.ChartsEnable = false;
                    
                    return;
                }
            }
            // Externally identified plants come first and the rest follow. The wrapper list is
            // reordered the same way on the next line, so wrapper i and data i describe the same
            // plant when the Bode chart pairs them by index.
            List<CurrentPlantIdentClass> plantsData = plants.Concat(clonedPlantsData.Where(x => x.IdentType != CurrentPlantIdentType.ExternalIdentification)).ToList();
            clonedPlants = clonedPlants.Where(x => x.Data.IdentType == CurrentPlantIdentType.ExternalIdentification).Concat(clonedPlants.Where(x => x.Data.IdentType != CurrentPlantIdentType.ExternalIdentification)).ToList();

            if (Model.BodeChart)
            {
                RefreshCurrentLoopBodeChart(clonedPlants, plantsData, dataOnly);
            }
            else
            {
                RefreshCurrentLoopNicholsChart(clonedPlants, plantsData, plotType == CurrentLoopPlotType.OpenLoop, dataOnly);
            }
            if (!dataOnly)
            {
                RecorderToolModel recorderModel = Model.RecorderModel;
                ChartData chartData1 = recorderModel.DispData.ChartDataList[0]; //0 - Index of current chart.
                ChartData chartData2 = recorderModel.DispData.ChartDataList[1]; // 1 - Index of phase chart.

                switch (plotType)
                {
                    case CurrentLoopPlotType.ClosedLoop:
                        chartData1.ChartPersistent.Name = Resources.CurrentBodeClosedLoopMagnitude;
                        chartData2.ChartPersistent.Name = Resources.CurrentBodeClosedLoopPhase;
                        break;
                    case CurrentLoopPlotType.ClosedLoopWithPreFilter:
                        chartData1.ChartPersistent.Name = Resources.CurrentBodeClosedLoopMagnitude;
                        chartData2.ChartPersistent.Name = Resources.CurrentBodeClosedLoopPhase;
                        break;
                    case CurrentLoopPlotType.OpenLoop:
                        // A Nichols plot uses only the first chart, so only that chart gets a
                        // name; the phase chart name is set only in Bode mode.
                        if (Model.BodeChart)
                        {
                            chartData1.ChartPersistent.Name = Resources.CurrentBodeOpenLoopMagnitude;
                            chartData2.ChartPersistent.Name = Resources.CurrentBodeOpenLoopPhase;
                        }
                        else
                        {
                            chartData1.ChartPersistent.Name = Resources.CurrentBodeOpenLoopNichols;
                        }
                        break;
                    case CurrentLoopPlotType.Plant:
                        chartData1.ChartPersistent.Name = Resources.CurrentBodePlantMagnitude;
                        chartData2.ChartPersistent.Name = Resources.CurrentBodePlantPhase;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds one magnitude signal to chart 0 and one phase signal to chart 1 for each plant,
        /// with the frequencies taken from the keys of the plant response.
        /// </summary>
        private void RefreshCurrentLoopBodeChart(List<CurrentPlantIdentWrapper> plants, List<CurrentPlantIdentClass> plantsData, bool dataOnly)
        {
            RecorderToolModel recorderModel = Model.RecorderModel;
            ChartData chartData1 = recorderModel.DispData.ChartDataList[0]; //0 - Index of current chart.
            ChartData chartData2 = recorderModel.DispData.ChartDataList[1]; // 1 - Index of phase chart.

            if (!dataOnly)
            {
                // A full refresh switches the recorder to Bode charting and sets both titles from
                // the plot-type name plus the unit resource.
                ChartingHelper.SetBodeCharting(recorderModel, false);

                OnChartTitleChanged(0, GetPlantName() + " " + Resources.MagnitudedB);
                OnChartTitleChanged(1, GetPlantName() + " " + Resources.PhaseDeg);
            }
            else
            {
                // A data-only refresh keeps existing signals, but first removes any signal whose
                // plant is no longer in the list.
                List<BasePlantWrapper> availableExternalPlants = plants.Select<CurrentPlantIdentWrapper, BasePlantWrapper>(x => x).ToList();
                ChartingHelper.RemoveExtraSignalsFromChart(chartData1, availableExternalPlants);
                ChartingHelper.RemoveExtraSignalsFromChart(chartData2, availableExternalPlants);
            }

            int currentPlantIdx = 0;
            foreach (CurrentPlantIdentWrapper currentPlant in plants)
            {
                CurrentPlantIdentClass data = plantsData[currentPlantIdx];
                bool readOnly = false;
                // On the verification page, signals for externally identified plants are added as
                // read-only; on every other page all signals can be edited.
                if (this is CurrentBodeVerificationPageVM && data.IdentType == CurrentPlantIdentType.ExternalIdentification)
                {
                    readOnly = true;
                }

                //Add current signal to chart.
                double[] freqX = new double[data.PlantSize];

                freqX = data.PlantResponse.Keys.Select(x => x.F).ToArray();
                ChartingHelper.AddSignalToChart(chartData1, currentPlant, new List<double>(freqX), data.PlantResponse.Values.Select(x => x.Resp.Magnitude).ToList(), dataOnly, readOnly);
                ChartingHelper.AddSignalToChart(chartData2, currentPlant, new List<double>(freqX), data.PlantResponse.Values.Select(x => x.Resp.Phase).ToList(), dataOnly, readOnly);
                currentPlantIdx++;
            }

            {
                // Chart limits are set after all signals are added, so they can take every plant
                // into account; the verification flag is passed on as well.
                bool verification = this is CurrentBodeVerificationPageVM;
                DisplayData dispData = Model.RecorderModel.DispData;
                ChartingHelper.SetChartDataLimits(chartData1, dataOnly, verification, dispData);
                ChartingHelper.SetChartDataLimits(chartData2, dataOnly, verification, dispData);
            }
        }

        /// <summary>
        /// Saves the rider details of one chart under the current plot type. A list is created and
        /// stored only when the chart has a rider index and none exists yet. With no rider and no
        /// list, null is passed on.
        /// </summary>
        private void SaveRiders(ChartData chartData, int chartIndex)
        {
            List<ChartRiderDetails> chartRiders = null;
            if (_chartsRiders.ContainsKey(Model.PlotType))
            {
                chartRiders = _chartsRiders[Model.PlotType];
            }

            if (chartData.ChartVolatile.RiderIndex.HasValue && chartRiders == null)
            {
                chartRiders = new List<ChartRiderDetails>();
                _chartsRiders.Add(Model.PlotType, chartRiders);
            }

            ChartingHelper.SaveRiders(chartRiders, chartData, chartIndex);
        }

        /// <summary>
        /// Empty here; derived pages that support Nichols charts override it. restrictedArea is
        /// true only for the open-loop plot.
        /// </summary>
        protected virtual void RefreshCurrentLoopNicholsChart(List<CurrentPlantIdentWrapper> plants, List<CurrentPlantIdentClass> plantsData, bool restrictedArea, bool dataOnly)
        {
        }

        /// <summary>
        /// Empty here; derived pages override it to draw the controller or pre-filter response.
        /// </summary>
        protected virtual void RefreshControllerPlot(CurrentControllerPlotType plotType, bool dataOnly)
        {
        }
        #endregion

        #region Helpers
        /// <summary>
        /// To avoid Out-of-Range chart exceptions.
        /// </summary>
        public static bool VerifyPlantsBeforeDrawing(List<CurrentPlantIdentClass> plants)
        {
            // Rejects a plant if its lowest frequency is negative, for example -1, or its highest
            // is positive infinity. A magnitude or phase whose extremes are infinite is also
            // rejected. An empty list passes, and a plant with an empty response makes Min throw.
            foreach (var plant in plants)
            {
                double freqMin = plant.PlantResponse.Keys.Min(x => x.F);
                double freqMax = plant.PlantResponse.Keys.Max(x => x.F);
                if (freqMin < 0 || Double.IsPositiveInfinity(freqMax))
                {
                    return false;
                }

                freqMin = plant.PlantResponse.Values.Min(x => x.Resp.Magnitude);
                freqMax = plant.PlantResponse.Values.Max(x => x.Resp.Magnitude);
                if (Double.IsNegativeInfinity(freqMin) || Double.IsPositiveInfinity(freqMax))
                {
                    return false;
                }

                freqMin = plant.PlantResponse.Values.Min(x => x.Resp.Phase);
                freqMax = plant.PlantResponse.Values.Max(x => x.Resp.Phase);
                if (Double.IsNegativeInfinity(freqMin) || Double.IsPositiveInfinity(freqMax))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the resource key from the simple enum type name and the value name, for example
        /// CurrentPlotType_OpenLoop, and returns the matching resource string. If no resource has
        /// that key, GetString returns null.
        /// </summary>
        private string GetPlantName()
        {

            CurrentPlotType enumVal = Model.PlotType;
            string longName = enumVal.GetType().FullName;
            string enumType = longName.Substring(longName.LastIndexOf('.') + 1);
            string enumName = Enum.GetName(enumVal.GetType(),enumVal);
            string resString = string.Format("{0}_{1}", enumType, enumName);
            string value = Properties.Resources.ResourceManager.GetString(resString);
            return value;
        }
        #endregion

        /// <summary>
        /// Gives IPageWithRecorder callers the recorder of the page model.
        /// </summary>
        public RecorderToolModel GetRecorderToolModel()
        {
            return Model.RecorderModel;
        }
    }
}
