/*
 * Backs the current-loop controller design page by keeping a CurrentDesignPageModel,
 * GenericModel.Controller and the tool model's drive parameters in step for KP[1], KI[1], XP[5],
 * XP[6], US[1] and US[2]. Parameter edits arrive from the tool through ParamUpdated and from the
 * page model through model_ParameterChanged, and each is copied to the other side. When a design
 * finishes, MakeDesignDone refreshes the controller view and charts and then applies the result to
 * a connected target. Bulk updates detach the page-model events first and reattach them afterwards
 * so that loaded values are not echoed back as edits. Charts are drawn as Bode (magnitude and
 * phase against frequency) or Nichols (magnitude against phase).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Input;

using Common.Logging;

using SyreLio.Recorder.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AE;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.CurrentLoop;
using SyreLio.Tuner.Model.CurrentPageModel;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using SyreLio.Core;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tuner.ViewModel
{
    public class CurrentDesignPageVM : CurrentBaseVM
    {

        //Logger instance
        private static readonly ILog log = LogManager.GetLogger(typeof(CurrentDesignPageVM));

        // ***** [ const ] ***** //
        private readonly string RestrictedAreaPlantName;
        
        // ********************	[ fields ]	******************* //

        private CurrentDesignPageModel _model;
		/// <summary>
		/// Set by ControllerAndPlantChangedEvent; true only while at least one relevant current
		/// plant is selected, so zero selected plants disables the design.
		/// </summary>
		private bool _canMakeDesign;
		private ICommand _makeDesignCommand;
		/// <summary>
		/// Created in the constructor and handed to the design command, so the command's progress
		/// events reach this view model's handlers.
		/// </summary>
		private AE6 _progressModel;
		private bool _designInProgress;
		private int _designPercent;
		/// <summary>
		/// Cleared only once CalculatePhaseMargin succeeds on page entry, so each entry retries
		/// until it does.
		/// </summary>
		private bool firstTimeInPage;


		// -- [ construction ] -- //

		public CurrentDesignPageVM()
		{
		    // Used as the signal name of the restricted area drawn on the Nichols chart.
		    RestrictedAreaPlantName = Resources.RestrictedAreaPlantName;
			_makeDesignCommand = new MakeDesignCommand();

			firstTimeInPage = true;
            
			TunerPageID = TunerPageModelID.CurrentDesign;
			// The Model setter stores the value in _model, which the next line subscribes to, so
			// this assignment must come first.
			Model = new CurrentDesignPageModel();
			_model.ParameterChanged += model_ParameterChanged;
			
            _progressModel = new AE6();
			_progressModel.AE6_P2 = 1;
			ProgressModel.AE6_E2 += new EventHandler(ProgressModel_LSStartedEvent);
			ProgressModel.AE6_E1 += new EventHandler(ProgressModel_ProgressUpdatedEvent);
			ProgressModel.AE6_E3 += new EventHandler(ProgressModel_LSCompletedEvent);

		    // Only a MakeDesignCommand receives the progress model; any other ICommand gives null
		    // and is left alone.
		    var designCommand = MakeDesignCommand as MakeDesignCommand;
            if (designCommand != null) designCommand.ProgressModel = ProgressModel;

		    PropertyNames = new List<string>
		    {
                "Bandwidth",
                "PhaseMargin",
                "ControllerGain",
                "ControllerZero",
                "AchievedPerfomanceBandwidth",
                "AchievedPerfomancePhaseMargin",
                "PreFilter",
                "SlopeLimit"
		    };
		}

		// ********************	[ methods ]	******************* //

		public void ControllerAndPlantChangedEvent(object sender, EventArgs e)
		{
			// While plants load from a file the events stay attached; otherwise they are detached
			// so the refreshes below do not trigger Model_MarginChanged chart redraws or
			// model_ParameterChanged write-backs.
			if (!GenericModel.PlantsChangingByFileLoading)
				UnRegisterModelEvents();
			
			_model.RefreshControllerPresentation();
			_model.RefreshAchievedPerfomance();
			RefreshCharts(dataOnly: true);
			
			if (!GenericModel.PlantsChangingByFileLoading)
				RegisterModelEvents();
			
			CanMakeDesign = TunerToolModel.ParamsModel.GetSelectedCurrentPlantsNumber(Model.RelevantPlantTypes) > 0;
		}
 
		#region callback functions

        /// <summary>
        /// TS and XP[2] recalculate the phase margin on every page; the other parameters are
        /// mirrored only while this page is current and the tool is visible.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
		{
			if (args.FullName.Equals("TS") || args.FullName.Equals("XP[2]"))
			{
				_model.CalculatePhaseMargin();

				if (args.FullName.Equals("TS"))
					GenericModel.Controller.SampleTime = Convert.ToInt32(args.NewValue);
			}

			// KP[1], KI[1], XP[5] and XP[6] go into both the page model and
			// GenericModel.Controller; US[1] and US[2] go into the page model only.
			if (IsCurrentPage && ToolModel.Visible)
			{
				switch (args.FullName)
				{
					case "KP[1]":
						_model.ControllerGain = Convert.ToDouble(args.NewValue);
						GenericModel.Controller.Kp = _model.ControllerGain;
						break;
					case "KI[1]":
						_model.ControllerZero = Convert.ToDouble(args.NewValue);
						GenericModel.Controller.Ki = _model.ControllerZero;
						break;
					case "XP[5]":
						_model.SlopeLimit = Convert.ToInt32(args.NewValue);
						GenericModel.Controller.Xp5 = _model.SlopeLimit;
						break;
					case "XP[6]":
						_model.PreFilter = Convert.ToInt32(args.NewValue);
						GenericModel.Controller.Xp6 = _model.PreFilter;
						break;
					case "US[1]":
                        _model.PWMLimit = Convert.ToInt32(args.NewValue);
						break;
					case "US[2]":
						_model.IntegralLimit = Convert.ToInt32(args.NewValue);
						break;
				}
			}
		}		
		
		protected override void OnConnectedChanged()
		{
			base.OnConnectedChanged();

			_model.CalculatePhaseMargin();			
		}

		/// <summary>
		/// A reset returns to the open-loop Bode view; the setters refresh only on a real change,
		/// so OnPlotChanged is called to notify even when nothing changed.
		/// </summary>
		protected override void ResetCalled(object sender, EventArgs e)
		{
			PlotType = CurrentPlotType.OpenLoop;
			BodeChart = true;
			Model.OnPlotChanged();
		}
		
		private void ProgressModel_LSStartedEvent(object sender, EventArgs e)
		{
			DesignInProgress = true;
		}

		private void ProgressModel_ProgressUpdatedEvent(object sender, EventArgs e)
		{
			DesignPercent = ProgressModel.AE6_P1;
		}

		private void ProgressModel_LSCompletedEvent(object sender, EventArgs e)
		{
			DesignInProgress = false;
		}

		/// <summary>
		/// Detaches this page from the previous tool model's events and attaches it to the new one,
		/// so only one tool model drives it; a previous value that is not a TunerToolModel is not
		/// detached.
		/// </summary>
		protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
		{
			base.OnToolModelChange(oldValue);

			if (oldValue is TunerToolModel)
			{
				TunerToolModel model = oldValue as TunerToolModel;

				//remove from old model
				model.GenericModel.CurrentControllerAndPlantChangedEvent -= ControllerAndPlantChangedEvent;

				if (model != null)
					model.GenericModel.CurrentDesignData.MakeDesignDoneEvent -= MakeDesignDone;                
			}
			//add to new model
			TunerToolModel.GenericModel.CurrentControllerAndPlantChangedEvent += ControllerAndPlantChangedEvent;
			TunerToolModel.GenericModel.CurrentDesignData.MakeDesignDoneEvent += MakeDesignDone;

            Model.ToolModel = TunerToolModel;
            
            _model.RefreshAchievedPerfomance();

		}

		/// <summary>
		/// Runs on MakeDesignDoneEvent, or from OnPageEnter when a finished design is still
		/// pending. ParamChangingByTool stays true for the refresh and the finally block resets it
		/// even on the early return. A design that is unverified or not OK returns inside the try,
		/// so the idle flag and the apply step below are skipped.
		/// </summary>
		private void MakeDesignDone(object sender, EventArgs e)
		{
			CurrentDesignModel currentDesignData = GenericModel.CurrentDesignData;
			ToolModel.ParamChangingByTool = true;
			try
			{
				// Clearing the flag stops OnPageEnter from replaying this design on the next
				// entry.
				currentDesignData.DesignProcessDone = false;

				log.Debug("Current Design: Refresh Controller Presentation");
				_model.RefreshControllerPresentation();

				if (!currentDesignData.ControllerVerified || !currentDesignData.DesignProcessOK)
				{
					return;
				}

				PlotType = CurrentPlotType.OpenLoop;
				// Sets the model field directly, skipping the BodeChart setter's own refresh,
				// because a full chart refresh follows below.
				_model.BodeChart = false;

				log.Debug("Current Design: Refresh Achieved Perfomance");
				_model.RefreshAchievedPerfomance();
				Model.OnPlotChanged();

				log.Debug("Current Design: Refresh Charts");
				RefreshCharts(dataOnly: false);

			}
			finally
			{
				ToolModel.ParamChangingByTool = false;
			}

			IsIdle = false;

			if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
			{
				log.Debug("Current Design: Apply Changes");
				// On the visible page the whole tool applies; otherwise only this page's changed
				// parameters are written.
				if (ToolModel.CurrentPage == this)
				{
					ToolModel.Apply();
				}
				else
				{
					ApplyChangedParams();
				}
			}
		}

        #endregion // callback functions
		
		#region private functions
     
		/// <summary>
		/// Paired with UnRegisterModelEvents around bulk updates so that each handler is attached
		/// once at a time.
		/// </summary>
		private void RegisterModelEvents()
		{         
			_model.MarginChanged += Model_MarginChanged;
			_model.ParameterChanged += model_ParameterChanged;
		}
		
		private void UnRegisterModelEvents()
		{
            _model.MarginChanged -= Model_MarginChanged;
			_model.ParameterChanged -= model_ParameterChanged;
		}
		
		/// <summary>
		/// Draws magnitude on the upper chart and phase on the lower chart, both against frequency.
		/// Because the dictionary is sorted, Keys and Values come out in the same key order, so the
		/// n-th frequency pairs with the n-th response. A full refresh switches the recorder to
		/// Bode layout first.
		/// </summary>
		private void RefreshControllerBodeChart(int size, SortedDictionary<Freq, FrequencyResponse> freqRespDic, bool dataOnly)
		{
		    RecorderToolModel recorderModel = Model.RecorderModel;
		    ChartData chartData_Upper = recorderModel.DispData.ChartDataList[(int)BodeChartType.Upper];
		    ChartData chartData_Lower = recorderModel.DispData.ChartDataList[(int)BodeChartType.Lower];
			if (!dataOnly)
			{
				recorderModel.SetBodeCharting(false);
			}

		    // Frequencies are materialised once and copied into a fresh list for each chart.
		    var freql = (from x in freqRespDic.Keys select x.F).ToArray();
            ChartingHelper.AddSignalToChart(chartData_Upper, Resources.MagnitudePlantName, Color.Green,
                        new List<double>(freql),
                        (from x in freqRespDic.Values select x.Magnitude).ToList(),
                        dataOnly, false);
            ChartingHelper.AddSignalToChart(chartData_Lower, Resources.PhasePlantName, Color.Green, 
                        new List<double>(freql),
                        (from x in freqRespDic.Values select x.Phase).ToList(),
                        dataOnly, false);

            chartData_Upper.SetChartDataLimits(dataOnly, false);
            chartData_Lower.SetChartDataLimits(dataOnly, false);
		}

		/// <summary>
		/// Nichols form plots phase on the x axis and magnitude on the y axis, and the frequencies
		/// are not drawn.
		/// </summary>
		private void RefreshControllerNicholsChart(int size, SortedDictionary<Freq, FrequencyResponse> freqRespDic, bool dataOnly)
		{
		    RecorderToolModel recorderModel = Model.RecorderModel;
			if (!dataOnly)
			{
				recorderModel.SetNicholsCharting();
			}
			
			ChartData chartData = recorderModel.DispData.ChartDataList[(int)NichoslChartType.Curve];

            var _x = (from x in freqRespDic.Values select x.Phase).ToArray();
            ChartingHelper.AddSignalToChart(chartData, Resources.ControllerPlantName, Color.Green,
				                new List<double>(_x),
                                (from x in freqRespDic.Values select x.Magnitude).ToList(),
				                dataOnly, false);
            chartData.SetChartDataLimits(dataOnly, false);
		}

		private void Model_MarginChanged(object sender, EventArgs e)
		{
			RefreshCharts(true);
		}

		/// <summary>
		/// Only the end of the CurrentDesign stage clears the dirty and idle flags; other stages
		/// are ignored.
		/// </summary>
		protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
		{
			if (e.CurrentStage == AutoTuningStageEnum.CurrentDesign)
			{
				IsDirty = false;
				IsIdle = false;
			}
		}

		/// <summary>
		/// Values are parsed from their ToString text, so both strings and numbers are accepted. A
		/// failed parse or a null ToolModel leaves the controller unchanged, but the parameter is
		/// still verified and forwarded below.
		/// </summary>
		protected void model_ParameterChanged(string ChangedParamName, object value)
		{
			if (ToolModel != null)
			{
				//update the controller object first
				switch (ChangedParamName)
				{
					case "KI[1]":
						double ki;
						if (double.TryParse(value.ToString(), out ki))
							GenericModel.Controller.Ki = ki;
						break;

					case "KP[1]":
						double kp;
						if (double.TryParse(value.ToString(), out kp))
							GenericModel.Controller.Kp = kp;
						break;

					case "XP[5]":
						int xp5;
						if (int.TryParse(value.ToString(), out xp5))
							GenericModel.Controller.Xp5 = xp5;
						break;

					case "XP[6]":
						int xp6;
						if (int.TryParse(value.ToString(), out xp6))
							GenericModel.Controller.Xp6 = xp6;
						break;
				}
			}

			if (ChangedParamName == "KP[1]" || ChangedParamName == "KI[1]" ||
				ChangedParamName == "XP[5]" || ChangedParamName == "XP[6]" ||
				ChangedParamName == "US[1]" || ChangedParamName == "US[2]")
			{
				// Performance and charts are refreshed only for a valid controller, while the
				// parameter is forwarded in either case.
				if (_model.VerifyControllerPresentation())
				{
					_model.RefreshAchievedPerfomance();
					RefreshCharts(dataOnly: true);
				}

				SafelyUpdateParamByFullName(ChangedParamName, value);
			}
		}

		/// <summary>
		/// Draws each plant's response in Nichols form. plants and plantsData are walked in
		/// parallel by index, so plantsData needs at least plants.Count entries. In data-only mode,
		/// signals not in plants are removed first so deselected plants disappear without resetting
		/// the chart.
		/// </summary>
		protected override void RefreshCurrentLoopNicholsChart(List<CurrentPlantIdentWrapper> plants, List<CurrentPlantIdentClass> plantsData, bool restrictedArea, bool dataOnly)
		{
            RecorderToolModel recorderModel = Model.RecorderModel;
            ChartData chartData = recorderModel.DispData.ChartDataList[(int)NichoslChartType.Curve];
			if (!dataOnly)
			{
				recorderModel.SetNicholsCharting();
			}
			else
			{
				List<BasePlantWrapper> signalNamesList = plants.Select(x => (BasePlantWrapper)x).ToList();
				chartData.RemoveExtraSignalsFromChart(signalNamesList);
			}

            int index = 0;
            foreach (var plant in plants)
            {
                var _plant = plantsData[index];
                var _x = (from x in _plant.PlantResponse.Values select x.Resp.Phase).ToArray();
                chartData.AddSignalToChart(plant, new List<double>(_x),
                                            (from x in _plant.PlantResponse.Values select x.Resp.Magnitude).ToList(),
                                            (from x in _plant.PlantResponse.Keys select x.F).ToList(),
                                            dataOnly, false);
                index++;
            }

            // adding the restricted area
            if (restrictedArea && plants.Count > 0)
	        {
                
		        // len comes back by ref, and GetRange(0, len) keeps only the first len of the 1024
		        // entries; a len above 1024 would throw.
		        double[] newSensitivities = new double[2];
                double[] fi = new double[1024];
                double[] mag = new double[1024];
		        int len = 0;
                var _settings = EASApplicationContext.Instance.DefaultSettingsModel.
					 TuningWizardToolSettings.LoopShapingCurrentControllerMakerSettings;
                A29.A29_M1(newSensitivities, _model.PhaseMargin, _settings.ComplementarySensitivity, fi, mag, ref len);

                chartData.AddSignalToChart(RestrictedAreaPlantName,
											Color.FromArgb(242, 227, 38), 
											(from x in mag select x).ToList().GetRange(0, len),
                                            (from x in fi select x).ToList().GetRange(0, len),
                                            dataOnly, true);
	        }

	        chartData.SetChartDataLimits(dataOnly, false);
		}

        /// <summary>
        /// An invalid controller shows an error and leaves the charts unchanged. The frequency grid
        /// comes from the open-loop identification settings, and an exception while computing the
        /// response sets the status to -1, which reports an invalid plant and disables the charts.
        /// </summary>
        protected override void RefreshControllerPlot(CurrentControllerPlotType plotType, bool dataOnly)
		{
			if(!_model.VerifyControllerPresentation())
			{
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.INVALID_CURRENT_CONTROLLER, true, "ControllerParam", new string[0]);
				return;
			}

			int setChartStatus = 0;
		    CurrentControllerClass controller = GenericModel.Controller;
		    SortedDictionary<Freq, FrequencyResponse> freqrespDic = null;
		    var _settings = EASApplicationContext.Instance.DefaultSettingsModel.
					 TuningWizardToolSettings.CurrentOpenLoopIdSettings;
		    int freqCount = _settings.FrequencyArrayCapacity;
			double minFreq = _settings.MinFrequency;
			double maxFreq = _settings.MaxFrequency;
		    try
		    {
                A11.A11_M1(controller, (int)plotType, freqCount, (Freq)minFreq, (Freq)maxFreq, ref freqrespDic);
		    }
		    catch (Exception)
		    {
                setChartStatus = -1;
		    }
			
			if (setChartStatus != 0)
			{
				EASApplicationContext.Instance.StatusModel.Error(Resources.InvalidPlant);
				Model.RecorderModel.ChartsEnable = false;
				return;
			}
			
			// The page model's BodeChart flag chooses the layout for the computed response.
			if (Model.BodeChart)
			{
				RefreshControllerBodeChart(freqCount, freqrespDic, dataOnly);
			}
			else
			{
				RefreshControllerNicholsChart(freqCount, freqrespDic, dataOnly);
			}

			// Data-only refreshes keep the current chart title.
			if (dataOnly)
				return;

            RecorderToolModel recorderModel = Model.RecorderModel;
			ChartData chartData = recorderModel.DispData.ChartDataList[(int)NichoslChartType.Curve];
			
			// Plot types other than Controller and PreFilter leave the title as it is.
			switch(plotType)
			{
				case CurrentControllerPlotType.Controller:
					chartData.ChartPersistent.Name = Resources.CurrentControllerMagnitude;
					break;
				case CurrentControllerPlotType.PreFilter:
					chartData.ChartPersistent.Name = Resources.CurrentPreFilterMagnitude;
					break;
			}
		}

	    #endregion "// private functions
		
		#region == CURRENT_BASE_PAGE_VM_OVERRIDES ==

		/// <summary>
		/// A design that finished while another page was shown is completed now, before the
		/// phase-margin attempt.
		/// </summary>
		public override void OnPageEnter()
		{
            base.OnPageEnter();

			if (GenericModel.CurrentDesignData.DesignProcessDone)
			{
				MakeDesignDone(null, EventArgs.Empty);
			}
			
			if (firstTimeInPage)
			{
				if (_model.CalculatePhaseMargin())
					firstTimeInPage = false;
			}
		}

		/// <summary>
		/// Model events are detached while the six parameters are loaded, so their setters are not
		/// taken as user edits; they are reattached before any chart refresh.
		/// </summary>
		public override void GetDriveData(UpdateSource source)
        {
            UnRegisterModelEvents();
            
            GenericModel.Controller.SampleTime = TunerParamsModel.GetSampleTime(Loop.Current, ToolModel.SelectedDrive);			
			_model.ControllerGain = ToolModel.GetBestParamValueAsFloat("KP[1]");
            _model.ControllerZero = ToolModel.GetBestParamValueAsFloat("KI[1]");
			_model.SlopeLimit = ToolModel.GetBestParamValueAsInteger("XP[5]");
			_model.PreFilter = ToolModel.GetBestParamValueAsInteger("XP[6]");
			_model.PWMLimit = ToolModel.GetBestParamValueAsInteger("US[1]");
			_model.IntegralLimit = ToolModel.GetBestParamValueAsInteger("US[2]");
			_model.RefreshControllerData(false);
			
			if (_model.VerifyControllerPresentation())
				_model.RefreshAchievedPerfomance();			
			
			RegisterModelEvents();
			
			// Charts are redrawn only on the current page and only after a target connection, a
			// revert or a change of target.
			if (IsCurrentPage)
			{
				switch (source)
				{
					case UpdateSource.TargetConnection:
				    case UpdateSource.RevertCalled:
                    case UpdateSource.SelectedTargetChanged:
						RefreshCharts(dataOnly: true);
						break;
				}
			}
		}

        #endregion

        #region Properties

        /// <summary>
        /// Reads as true with no model; a real change triggers a full redraw, because the chart
        /// layout changes.
        /// </summary>
        public bool BodeChart
        {
            get { return _model == null ? true : _model.BodeChart; }
            set
            {
                if (_model != null && _model.BodeChart != value)
                {
                    _model.BodeChart = value;
                    RefreshCharts(false);
                }
            }
        }

        /// <summary>
        /// Reads as OpenLoop with no model; like BodeChart, it redraws fully only on a real change.
        /// </summary>
        public CurrentPlotType PlotType
        {
            get { return _model == null ? CurrentPlotType.OpenLoop : _model.PlotType; }
            set
            {
                if (_model != null && _model.PlotType != value)
                {
                    _model.PlotType = value;
                    RefreshCharts(false);
                }
            }
        }

		/// <summary>
		/// The as-cast makes any model that is not a CurrentDesignPageModel set _model to null.
		/// </summary>
		public override CurrentBasePageModel Model
		{
			get { return _model; }
			set { _model = value as CurrentDesignPageModel; }
		}

		/// <summary>
		/// Raises a notification on every set, even when the value is unchanged.
		/// </summary>
		public bool CanMakeDesign
		{
            get { return _canMakeDesign; }
            set
			{
				_canMakeDesign = value;
				RaisePropertyChanged("CanMakeDesign");
			}
		}
		public ICommand MakeDesignCommand { get { return _makeDesignCommand; } }

		public AE6 ProgressModel { get { return _progressModel; } }

		/// <summary>
		/// Toggled by the progress model's start and completion events.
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

		/// <summary>
		/// Copied from the progress model's AE6_P1 on each progress event; equal values raise no
		/// notification.
		/// </summary>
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

		#endregion
	}
}
