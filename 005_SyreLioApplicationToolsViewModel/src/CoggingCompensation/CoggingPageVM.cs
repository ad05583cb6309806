/*
 * Backs the cogging compensation page. It keeps a 256-row table of compensation values in user
 * units and converts them to and from drive counts through Tcmd2Bits. Each value is also copied
 * into the tool model's CoggingDisplay array, which the chart uses. Values come in from the drive
 * through GetDriveData, UpdateCoggingTable and ParamUpdated. They go out when a row is edited,
 * when Tcmd2Bits changes or when UpdateDriveAndCoggingModelTable is called. While the page writes
 * rows itself, it raises the shared ParamChangingByTool flag so the row and parameter handlers
 * skip those writes instead of echoing them back; NF[3] decides whether cogging counts as enabled.
 */
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.Core.Base.Utils;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
using DraleLix.Common.EASComponents.Recording;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ApplicationToolsResources = SyreLio.ApplicationTools.ViewModel.Properties.Resources;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class CoggingPageVM : ApplicationToolsBaseVM, IPageWithRecorder
    {
        #region Declarations

        private CoggingPageModel _model;
        /// <summary>
        /// Drive counts per user unit: a table value in the drive is Param times this, so with the
        /// default 1386.84 a Param of 0.5 is sent as 693.42.
        /// </summary>
        private double _tcmd2Bits;
        private bool _hasCharts;
        private List<object> _selectedItems;
        private ObservableCollection<TableRow> _coggingTable;
        private ICommand _changeCoggingEnabledStateCommand;
        /// <summary>
        /// Cleared on the first OnPageEnter while connected, so that entry is the only one that
        /// reads the movement values from the drive.
        /// </summary>
        private bool firstTimeInPage;

        /// <summary>
        /// Raised through OnHasChartsChanged, and only when HasCharts actually changes value.
        /// </summary>
        public event EventHandler HasChartsChangedEvent;

        #endregion

        #region Properties

        public CoggingPageModel Model
        {
            get
            {
                return _model;
            }
            // Handlers are removed from the previous model before the swap so its events no longer
            // reach this page, then attached to the new model; a null value leaves nothing
            // attached.
            set
            {
                if (_model != null)
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                    _model.CoggingCompleted -= Model_CoggingCompleted;
                    _model.RecordedData -= _model_RecordedData;
                }
                _model = value;

                RaisePropertyChanged("Model");
                if (_model != null)
                {
                    _model.CoggingCompleted += Model_CoggingCompleted;
                    _model.RecordedData += _model_RecordedData;
                    _model.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        public double Tcmd2Bits
        {
            get
            {
                return _tcmd2Bits;
            }
            // A changed value rewrites every table row to the drive with the new scale;
            // GetDriveData assigns the field directly, so reading WS[22] does not trigger that
            // write.
            set
            {
                if (_tcmd2Bits != value)
                {
                    _tcmd2Bits = value;
                    UpdateTableToDrive();
                }
            }
        }

        public bool HasCharts
        {
            get
            {
                return this._hasCharts;
            }
            set
            {
                if (this._hasCharts != value)
                {
                    this._hasCharts = value;
                    this.OnHasChartsChanged();
                }
            }
        }
         
        public bool ParamUpdatedByWorker { get; set; }

        /// <summary>
        /// A new command object is built on each read; VerifyCogging does the same.
        /// </summary>
        public ICommand CalibrateCogging
        {
            get
            {
                return new CalibrateCoggingCommand();
            }
        }

        public ICommand VerifyCogging
        {
            get
            {
                return new VerifyCoggingCommand();
            }
        }

        public List<object> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
            }
        }

        public ObservableCollection<TableRow> CoggingTable
        {
            get
            {
                return _coggingTable;
            }
            set
            {
                _coggingTable = value;
                RaisePropertyChanged("CoggingTable");
            }
        }

        /// <summary>
        /// Created once in the constructor; it flips IsCoggingEnabled on the model.
        /// </summary>
        public ICommand ChangeCoggingEnabledStateCommand
        {
            get
            {
                return _changeCoggingEnabledStateCommand;
            }
        }

        #endregion

        public CoggingPageVM()
        {
            // Default scale used until GetDriveData reads WS[22] from a connected drive.
            _tcmd2Bits = 1386.84;
            _selectedItems = new List<object>();
            _coggingTable = new ObservableCollection<TableRow>();
            firstTimeInPage = true;

            this.ApplicationToolsPageID = ApplicationToolsPageID.CoggingCompensation;

            Model = new CoggingPageModel();
            this.PropertyNames = new List<string> { "AccDec", "MaxMovement", "MaxTime", "MinMovement", "MinTime", "Movement", "MoveTime" };

            _changeCoggingEnabledStateCommand = new RelayCommand(ChangeCoggingStateExec);


            // One row per table entry, RowIndex 1 to 256; UpdateCoggingModelTable stores row i at
            // CoggingDisplay[i - 1].
            for (int i = 1; i <= 256; i++)
            {
                TableRow tr = new TableRow() { RowIndex = i };
                // Edits to any row go through Model_ParameterChanged, which writes them to the
                // drive.
                tr.ParameterChanged += Model_ParameterChanged;
                CoggingTable.Add(tr);
            }
        }

        #region Public methods

        public SyreLio.Recorder.Model.RecorderToolModel GetRecorderToolModel()
        {
            return (ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel;
        }

        /// <summary>
        /// Movement and acceleration are re-read only on a target connection or a page change,
        /// while WS[22], NF[3] and the table are refreshed on every call. NF[3] counts as enabled
        /// when it is within 0.0001 of 6.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            if (source == UpdateSource.TargetConnection || source == UpdateSource.CurrentPageChanged)
            {
                if (IsConnected)
                {
                    GetMovementValues();
                }
            }
            if (IsConnected)
            {
                var ws22 = ToolModel.SelectedDrive.GetBestValueOfParamByFullName("WS[22]");
                _tcmd2Bits = Convert.ToDouble(ws22);
            }
            float nf3 = ToolModel.GetBestParamValueAsFloat("NF[3]");
            Model.IsCoggingEnabled = MathUtils.AlmostEqual(nf3, 6, 0.0001f);
            UpdateCoggingTable();
            RefreshChart();
        }

        private void UpdateCoggingTable()
        {
            if (ToolModel != null && ToolModel.SelectedDrive != null)
            {
                // Raised so that the Param assignments below do not make Model_ParameterChanged
                // write the values straight back to the drive.
                ToolModel.ParamChangingByTool = true;
                foreach (var row in CoggingTable)
                {
                    object val = ToolModel.SelectedDrive.GetBestValueOfParamByFullName(row.ParamCommand);
                    if (val != null)
                    {
                        // Drive counts divided by Tcmd2Bits give user units, so 1386.84 counts at
                        // the default scale become 1.0; a missing value becomes 0.
                        row.Param = (float)val / Tcmd2Bits;
                    }
                    else
                    {
                        row.Param = 0;
                    }
                    UpdateCoggingModelTable(row.RowIndex, row.Param);
                }
                ToolModel.ParamChangingByTool = false;
                RefreshChart();
            }
        }

        #endregion

        #region Private methods

        private void ChangeCoggingStateExec()
        {
            // When the model reports this change, Model_PropertyChanged passes it on to
            // OnIsCoggingEnabledChanged, which writes NF[3].
            Model.IsCoggingEnabled = !Model.IsCoggingEnabled;
        }

        /// <summary>
        /// Writes all 256 rows, each scaled by the current Tcmd2Bits.
        /// </summary>
        private void UpdateTableToDrive()
        {
            foreach (var row in CoggingTable)
            {
                SafelyUpdateParamByFullName(row.ParamCommand, row.Param * Tcmd2Bits);
            }
        }

        private void GetMovementValues()
        {
            UpdateModelMovement();
            UpdateModelAccDec();
        }

        private void UpdateModelAccDec()
        {
            object acc = ToolModel.SelectedDrive.GetBestValueOfParamByFullName("AC");
            if (acc != null)
            {
                Model.AccDec = Convert.ToInt32(acc);
            }
        }

        /// <summary>
        /// Movement is CA[18] when CA[19] is above 1 and twice CA[18] otherwise, with limits at
        /// plus and minus twice CA[18]. For example, CA[18] = 1000 and CA[19] = 1 give Movement
        /// 2000, MinMovement -2000 and MaxMovement 2000. A null CA[19] converts to 0 and so takes
        /// the doubling; a null CA[18] leaves the model unchanged.
        /// </summary>
        private void UpdateModelMovement()
        {
            object ca19Value = ToolModel.SelectedDrive.GetBestValueOfParamByFullName("CA[19]");
            int ca19 = Convert.ToInt32(ca19Value);

            object ca18Value = ToolModel.SelectedDrive.GetBestValueOfParamByFullName("CA[18]");
            if (ca18Value != null)
            {
                Model.Movement = Convert.ToInt32(ca18Value) * (ca19 > 1 ? 1 : 2);

                Model.MinMovement = -2 * Convert.ToInt32(ca18Value);
                Model.MaxMovement = 2 * Convert.ToInt32(ca18Value);
            }
        }

        /// <summary>
        /// Movement values are fetched only on the first connected entry, and later changes arrive
        /// through ParamUpdated. The recorder is shown and the chart redrawn on every entry.
        /// </summary>
        public override void OnPageEnter()
        {
            if (firstTimeInPage && IsConnected)
            {
                firstTimeInPage = false;

                GetMovementValues();
            }

            (ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel.Visible = true;
            RefreshChart();
            base.OnPageEnter();
        }

        /// <summary>
        /// Hides the recorder so it is only visible while this page is shown.
        /// </summary>
        public override void OnPageExit()
        {
            (ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel.Visible = false;
            base.OnPageExit();
        }

        protected override void ResetCalled(object sender, EventArgs e)
        {
            ClearCharts();
        }

        /// <summary>
        /// Changes are ignored unless this page is current and the page itself did not cause them.
        /// NT[i] updates row i, AC updates the acceleration, CA[18] the movement values and NF[3]
        /// the enabled state.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage || ToolModel.ParamChangingByTool)
            {
                return;
            }

            switch (args.Name)
            {
                case "NT":
                    {
                        // The flag keeps the row assignment from re-sending a value that just came
                        // from the drive.
                        ToolModel.ParamChangingByTool = true;
                        TableRow tr = CoggingTable.FirstOrDefault(x => { return x.RowIndex == args.Index; });
                        tr.Param = ToolModel.GetBestParamValueAsDouble(args.FullName) / Tcmd2Bits;
                        ToolModel.ParamChangingByTool = false;
                        UpdateCoggingModelTable(args.Index, tr.Param);
                    }
                    break;
                case "AC":
                    UpdateModelAccDec();
                    break;
                case "CA":
                    if (args.Index == 18)
                    {
                        UpdateModelMovement();
                    }
                    break;
                case "NF":
                    if (args.Index == 3)
                    {
                        Model.IsCoggingEnabled = MathUtils.AlmostEqual(ToolModel.GetBestParamValueAsFloat(args.FullName), 6, 0.0001f);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Allocates the 256-entry display array on first use and takes a 1-based index, so index 1
        /// lands in slot 0.
        /// </summary>
        private void UpdateCoggingModelTable(int index, double val)
        {
            if (ToolModel != null)
            {
                CoggingModel table = (ToolModel as ApplicationToolsToolModel).CoggingModel;
                if (table.CoggingDisplay == null)
                {
                    table.CoggingDisplay = new double[256];
                }
                table.CoggingDisplay[index - 1] = val;
            }
        }

        /// <summary>
        /// Pushes every row both to the display array and to the drive, whereas UpdateTableToDrive
        /// only writes the drive.
        /// </summary>
        public void UpdateDriveAndCoggingModelTable()
        {
            if (ToolModel != null)
            {
                CoggingModel table = (ToolModel as ApplicationToolsToolModel).CoggingModel;
                if (table.CoggingDisplay == null)
                {
                    table.CoggingDisplay = new double[256];
                }

                foreach (var tr in CoggingTable)
                {
                    table.CoggingDisplay[tr.RowIndex - 1] = tr.Param;
                    SafelyUpdateParamByFullName(tr.ParamCommand, tr.Param * Tcmd2Bits);
                }
            }
        }

        /// <summary>
        /// Redraws for the new state, then writes NF[3] as 6 when enabled or 0 when disabled.
        /// </summary>
        private void OnIsCoggingEnabledChanged()
        {
            RefreshChart();
            ToolModel.SafelyUpdateParamByFullName("NF[3]", Model.IsCoggingEnabled ? 6 : 0, true);
        }


        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            // Points the page model at the same tool model as this page, so VerifyCoggingCommand
            // can reach the target through AppToolModel.
            Model.AppToolModel = ToolModel as ApplicationToolsToolModel;
            base.OnToolModelChange(oldValue);
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsCoggingEnabled":
                    OnIsCoggingEnabledChanged();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On completion the table is re-read from the drive; if IsIdle was set, it is cleared and
        /// OnApplyEnded is signalled.
        /// </summary>
        private void Model_CoggingCompleted(object sender, EventArgs e)
        {
            UpdateCoggingTable();
            if (IsIdle)
            {
                IsIdle = false;
                this.OnApplyEnded();
            }
        }

        /// <summary>
        /// Recorded data marks the page as having charts; HasChartsChangedEvent fires only on the
        /// change, until ClearCharts sets HasCharts back to false.
        /// </summary>
        private void _model_RecordedData(object sender, EventArgs e)
        {
            this.HasCharts = true;
        }

        /// <summary>
        /// A row edit in user units is sent to the drive multiplied by Tcmd2Bits, so 0.5 becomes
        /// 693.42 at the default scale. The value is then copied into the display array at the
        /// index parsed from the parameter name, and the chart is redrawn.
        /// </summary>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            if (!IsCurrentPage || ToolModel.ParamChangingByTool)
            {
                return;
            }
            SafelyUpdateParamByFullName(ChangedParamName, (double)value * Tcmd2Bits);
            int paramIndex = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
            UpdateCoggingModelTable(paramIndex, (double)value);
            RefreshChart();
        }

        /// <summary>
        /// The compensation chart is drawn only while cogging is enabled and hidden otherwise.
        /// </summary>
        public void RefreshChart()
        {
            if (Model.IsCoggingEnabled)
            {
                (new UpdateCoggingChartCommand()).Execute(this.ToolModel);
            }
            else
            {
                (new HideCoggingChartCommand()).Execute(this.ToolModel);
            }
        }

        /// <summary>
        /// Clears every recorder chart except the one named by the CoggingCompensation resource,
        /// plus the verification data, so the compensation table stays on screen while HasCharts
        /// drops to false.
        /// </summary>
        public void ClearCharts()
        {
            foreach (var chart in(ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel.DispData.ChartDataList.Values)
            {
                if (chart.ChartPersistent.Name != ApplicationToolsResources.CoggingCompensation)
                {
                    ChartingHelper.ClearChart(chart);
                }
            }
            (ToolModel as ApplicationToolsToolModel).CoggingModel.VerifyDisplay = null;

            this.RefreshChart();
            HasCharts = false;
        }

        private void OnHasChartsChanged()
        {
            if (this.HasChartsChangedEvent != null)
            {
                this.HasChartsChangedEvent(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// The recorder model is deactivated after the base page.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            (ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel.Deactivate();
        }
        #endregion
    }
}
