/*
 * Backs the ECAM table configuration page. It reads table settings (EM and MM parameters) and ET
 * table values from the selected drive into EcamTableConfigurationPageModel, builds master/slave
 * rows in the model's EditTable from them, and plots those rows as a scatter chart through a
 * RecorderToolModel. Drive values come in through GetDriveData and ParamUpdated, which detach the
 * model's ParameterChanged handler while they copy values in. Edits made in the model or in a row
 * go back to the parameter store through Model_ParameterChanged. FillEditTable rebuilds the rows
 * when a setting that shapes the table changes, and a completed rebuild or any row edit redraws
 * the chart through SignalChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tuner.ViewModel;
using SyreLio.ApplicationTools.Model.ExternalReference;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Strings;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using SyreLio.Core.WPF;
using System.Windows.Media;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Target.Model;
using SyreLio.Recorder.Model;
using SyreLio.ApplicationTools.Model;
using SyreLio.ErrorProcessing;






namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    public class EcamTableConfigurationPageVM : ApplicationToolsBaseVM
    {
        #region Private Members
        private EcamTableConfigurationPageModel _model;       
        private RecorderToolModel _recorderToolModel;
        /// <summary>
        /// Set by GetDriveData when the connected drive's firmware main version is below the ECAM
        /// follower version; while true, nothing is read from the drive.
        /// </summary>
        private bool _ECAMNotSupported;
        /// <summary>
        /// True until the first table fill registers the ET parameter names, so that registration
        /// runs once per instance.
        /// </summary>
        private bool isFirstTableFill;        
        #endregion

        #region Ctors
        public EcamTableConfigurationPageVM()
        {
            _model = new EcamTableConfigurationPageModel();
            isFirstTableFill = true;
            ApplicationToolsPageID = SyreLio.ApplicationTools.Model.ApplicationToolsPageID.ExternalRefEcamTableConfiguration;
            PropertyNames = new List<string>()
			{
				"FirstIndex",
				"LastIndex",
                "StartingPosition",
                "MasterGap",
                "LastGapShortening"
			};
            _recorderToolModel = new RecorderToolModel();
            // Runs in the constructor, so the new RecorderToolModel must already provide at least
            // two entries in DispData.ChartDataList.
            SetChartData();
        }
        #endregion
        #region Public Members

        #region Public Properties

        public EcamTableConfigurationPageModel Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged(() => this.Model);
                }
            }
        }

        public virtual SyreLio.Recorder.Model.RecorderToolModel RecorderModel
        {
            get { return _recorderToolModel; }
        }

        public bool ECAMNotSupported
        {
            get { return _ECAMNotSupported; }
            set
            {
                if (_ECAMNotSupported != value)
                {
                    _ECAMNotSupported = value;
                    RaisePropertyChanged(() => this.ECAMNotSupported);
                }
            }
        }
        #endregion
        public override void GetDriveData(UpdateSource source)
        {           
            // Only a selected, connected drive with old firmware counts as unsupported; with no
            // drive or a disconnected one, the values are still read.
            ECAMNotSupported = ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected 
                && ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.ECAM_FollowerFirmwareVersion;

            if (ECAMNotSupported)
                return;
            
                                    
            // Detached while the drive values are copied in, so any ParameterChanged the model
            // raises for these assignments does not reach Model_ParameterChanged and is not
            // written back as a user edit.
            UnRegisterModelEvents();

            _model.TableType = (TableTypeEnum)ToolModel.GetBestParamValueAsInteger("MM[2]");
            _model.FirstIndex = ToolModel.GetBestParamValueAsInteger("EM[5]");
            _model.LastIndex = ToolModel.GetBestParamValueAsInteger("EM[2]");
            _model.StartingPosition = ToolModel.GetBestParamValueAsInteger("EM[3]");
            _model.MasterGap = ToolModel.GetBestParamValueAsInteger("EM[4]");
            _model.LastGapShortening = ToolModel.GetBestParamValueAsInteger("EM[7]");
            _model.InterpolationType = (InterpolationTypeEnum)ToolModel.GetBestParamValueAsInteger("MM[4]");
            _model.IndexSearchMode = (IndexSearchModeEnum)ToolModel.GetBestParamValueAsInteger("MM[5]");
                       
            RegisterModelEvents();
            
            // The rows are rebuilt only for a new target, a revert or a connection; for other
            // sources only the settings above are refreshed.
            if (source == UpdateSource.SelectedTargetChanged || source == UpdateSource.RevertCalled || 
                source == UpdateSource.TargetConnection)
            {
                FillEditTable();
            }
        }

        private void RegisterModelEvents()
        {
            _model.ParameterChanged += new ParameterChangedEventHandler(Model_ParameterChanged);            
        }

        private void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;            
        }

        /// <summary>
        /// Handles edits from the model and from every table row. The value is first pushed to the
        /// parameter store. The table is then rebuilt only for the parameters that change its
        /// shape: EM[5] first index, EM[2] last index, EM[4] master gap, EM[7] last gap shortening
        /// and MM[2] table type. EM[3] and ET values do not cause a rebuild.
        /// </summary>
        void Model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);

            if (ChangedParamName == "EM[5]" ||
                ChangedParamName == "EM[2]" ||                 
                ChangedParamName == "EM[4]" || 
                ChangedParamName == "EM[7]" ||
                ChangedParamName == "MM[2]")                                    
            {
                FillEditTable();
            }
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Skips updates when the page is hidden or inactive, and updates the tool itself is
            // writing, which have already been handled through Model_ParameterChanged.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
                return;

            // Handlers are detached so the assignments below count as drive values, not user
            // edits; because of this, EM changes here update the model without rebuilding the
            // table.
            UnRegisterModelEvents();
            switch (args.Name)
            {
                case "EM":
                    switch (args.Index)
                    {
                        case 2:
                            _model.LastIndex = (Int32)args.NewValue;
                            break;
                        case 3:
                            _model.StartingPosition = (Int32)args.NewValue;
                            break;
                        case 4:
                            _model.MasterGap = (Int32)args.NewValue;
                            break;
                        case 5:
                            _model.FirstIndex = (Int32)args.NewValue;
                            break;
                        case 7:
                            _model.LastGapShortening = (Int32)args.NewValue;
                            break;
                        // A change to EM[11] re-reads the three MM mode settings from the tool
                        // model instead of taking a value from args.
                        case 11:
                            _model.TableType = (TableTypeEnum)ToolModel.GetBestParamValueAsInteger("MM[2]");
                            _model.InterpolationType = (InterpolationTypeEnum)ToolModel.GetBestParamValueAsInteger("MM[4]");
                            _model.IndexSearchMode = (IndexSearchModeEnum)ToolModel.GetBestParamValueAsInteger("MM[5]");
                            break;
                    }
                    break;
                // Any ET change rebuilds the whole table, since rows hold values read when the
                // table was built.
                case "ET":                                        
                    FillEditTable();
                    break;                    
            }
            RegisterModelEvents();
        }

        void FillEditTable()
        {
            // Dispatcher.Invoke runs the rebuild on the UI thread and waits for it to finish,
            // because EditTable and the mouse cursor belong to the UI.
            Application.Current.Dispatcher.Invoke(new Action(delegate()
            {
                if (ToolModel == null || ToolModel.SelectedTarget == null)
                {
                    return;
                }
                // Handlers are removed from the old rows before they are cleared, so discarded
                // rows do not keep the page subscribed.
                foreach (TableRow row in _model.EditTable)
                {                    
                    row.ParameterChanged -= Model_ParameterChanged;
                    row.PropertyChanged -= row_PropertyChanged;
                }
                _model.EditTable.Clear();
                
                // An inverted range leaves the table empty and returns before the chart is
                // redrawn.
                if (_model.FirstIndex > _model.LastIndex)
                {
                    return;
                }
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    if (isFirstTableFill)
                    {
                        AddTableParamsName();
                        isFirstTableFill = false;
                    }
                    // Constant gap builds one row per index from FirstIndex to LastIndex.
                    // Otherwise the index range is split in half: the first half holds master
                    // positions and the second half holds slave positions. For example, 1..10
                    // gives half = 5.
                    if (_model.TableType == TableTypeEnum.ConstantMasterGap)
                    {
                        ConstantMasterGapFilling(0, _model.LastIndex - _model.FirstIndex);
                    }
                    else
                    {
                        int half = (_model.LastIndex - _model.FirstIndex + 1)/2;
                        NonConstantMasterGapFilling(0, half-1, half);
                    }
                }
               
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                
                // Handlers go on the new rows only after all rows exist, then the chart is redrawn
                // once for the whole table.
                foreach (TableRow row in _model.EditTable)
                {                    
                    row.ParameterChanged += new ParameterChangedEventHandler(Model_ParameterChanged);
                    row.PropertyChanged += new PropertyChangedEventHandler(row_PropertyChanged);
                }
                SignalChange();
            }));
        }

        void row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SignalChange();
        }

        /// <summary>
        /// Master positions are computed and only the slave values are read. For example, with
        /// FirstIndex 1, LastIndex 5, gap 100 and shortening 20, rows ET[1]..ET[4] get masters 0,
        /// 100, 200 and 300, and the last row ET[5] gets 4*100-20 = 380. With FirstIndex equal to
        /// LastIndex, only that last row is added, at master -shortening.
        /// </summary>
        void ConstantMasterGapFilling(int start, int end)
        {
            string paramName;
            for (int i = start; i < end; i++)
            {
                paramName = "ET[" + (_model.FirstIndex + i) + "]";
                _model.EditTable.Add(new TableRow { MasterPosition = i * _model.MasterGap,
                    SlavePosition = ToolModel.GetBestParamValueAsInteger(paramName),
                    N = _model.FirstIndex + i,
                    ParamNameSlave = paramName});
            }
            paramName = "ET[" + _model.LastIndex + "]";
            _model.EditTable.Add(new TableRow { MasterPosition = end * _model.MasterGap - _model.LastGapShortening,
                SlavePosition = ToolModel.GetBestParamValueAsInteger(paramName),
                N = _model.LastIndex,
                ParamNameSlave = paramName});      
        }

        /// <summary>
        /// Reads master and slave from two ET entries that are half apart. For 1..10, half = 5 and
        /// end = 4: the loop pairs ET[1..4] with ET[6..9] (N 6..9), and the final row pairs ET[5]
        /// with ET[10] (N = LastIndex). Only the first loop row gets IsFirst, so when half is 1 no
        /// row has it.
        /// </summary>
        void NonConstantMasterGapFilling(int start, int end, int half)
        {
            string paramNameMaster;
            string paramNameSlave;
            for (int i = start; i < end; i++)
            {
                paramNameMaster = "ET[" + (_model.FirstIndex + i) + "]";
                paramNameSlave = "ET[" + (half + _model.FirstIndex + i) + "]";
                _model.EditTable.Add(new TableRow{ MasterPosition = ToolModel.GetBestParamValueAsInteger(paramNameMaster),
                    SlavePosition = ToolModel.GetBestParamValueAsInteger(paramNameSlave), 
                    N = half + _model.FirstIndex + i,
                    ParamNameMaster = paramNameMaster,
                    ParamNameSlave = paramNameSlave,
                    IsFirst = i == start});
            }
            paramNameMaster = "ET[" + (_model.FirstIndex + end) + "]";
            paramNameSlave= "ET[" + _model.LastIndex + "]";
            _model.EditTable.Add(new TableRow{ MasterPosition = ToolModel.GetBestParamValueAsInteger(paramNameMaster),
                SlavePosition = ToolModel.GetBestParamValueAsInteger(paramNameSlave), 
                N = _model.LastIndex,
                ParamNameMaster = paramNameMaster,
                ParamNameSlave = paramNameSlave});
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);            
            // Keeps the recorder's target in step with the page's target.
            _recorderToolModel.SelectedTarget = eventArgs.NewTarget;
        }

        /// <summary>
        /// Sets chart 0 up as a master-versus-slave scatter plot and hides chart 1.
        /// </summary>
        void SetChartData()
        {
            ChartData chDataRef = RecorderModel.DispData.ChartDataList[0];
            chDataRef.ChartVolatile.Visible = true;
            chDataRef.ChartPersistent.XAxisName = "Master";
            chDataRef.ChartPersistent.YAxisName = "Slave";
            chDataRef.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;
            chDataRef.ChartPersistent.IsFrequencyChart = true;
            chDataRef.ChartVolatile.ShowSignalNames = false;
            chDataRef.ChartPersistent.ChartType = SyreLio.Recorder.Model.ChartType.Scatter;
            
            RecorderModel.DispData.ChartDataList[1].ChartVolatile.Visible = false;
        }

        /// <summary>
        /// Rebuilds both plotted signals from the current rows. Master and slave data are both
        /// keyed by each row's N, so the two series line up row by row.
        /// </summary>
        void SignalChange()
        {
            ChartData chDataRef = RecorderModel.DispData.ChartDataList[0];
            List<double> masterN = Model.EditTable.Select(v => (double)v.N).ToList();
            List<double> masterData = Model.EditTable.Select(v =>  (double)v.MasterPosition).ToList();
            List<double> slaveData = Model.EditTable.Select(v => (double)v.SlavePosition).ToList();

            SignalData signalData = new SignalData();
            signalData.DataCollection.SetData(masterN, masterData);                       
            signalData.Name = "Master";
            signalData.SignalMetaData = new SignalMetaData();
            signalData.SignalMetaData.Name = signalData.Name;

            chDataRef.ChartPersistent.XAxisSignal = signalData;

            SignalData slaveSigData = new SignalData();
            slaveSigData.DataCollection.SetData(masterN, slaveData);           
            slaveSigData.Name = "Slave";
            slaveSigData.SignalMetaData = new SignalMetaData();
            slaveSigData.SignalMetaData.Name = slaveSigData.Name;

            // The existing Slave entry is reused, so repeated redraws replace its data instead of
            // adding more Slave series.
            SignalDisplayDataEx slave = chDataRef.SignalDisplayDataList.FirstOrDefault(x => x.Name == "Slave");
            if (slave == null)
            {
                slave = new SignalDisplayDataEx();
                slave.Name = "Slave";
                slave.SignalData = slaveSigData;
                slave.LineColor = System.Drawing.Color.Blue;
                chDataRef.SignalDisplayDataList.Add(slave);
            }
            else
            {
                slave.SignalData = slaveSigData;
            }

            // If a SetChartDataLimitsAction is registered, it is run on the chart so the axis
            // limits fit the new data; otherwise the limits are left unchanged.
            var action = SyreLio.Controller.Action.ActionsRepository.GetInstance().GetIAction(typeof(SyreLio.Recorder.Action.RecorderToolAction.SetChartDataLimitsAction)) as SyreLio.Controller.Action.IActionBaseExt<ChartData>;
            if (action != null)
                action.Execute(chDataRef);           
            
        }
        #endregion
        /// <summary>
        /// Registers ET[1] to ET[2048] in the inherited ParamsNames list. FillEditTable calls it
        /// once, guarded by isFirstTableFill, so the names are not added twice.
        /// </summary>
        void AddTableParamsName()
        {
            for (int i = 1; i <= 2048; i++)
            {
                ParamsNames.Add("ET[" + i + "]");
            }            
        }

        public override bool ApplyChangedParams()
        {
            // If the tool model rejects the ECAM table, nothing is written and false is returned.
            if (!((ToolModel as ApplicationToolsToolModel).CanApplyEcamTable(false)))
            {
                return false;
            }
            bool isSuccess = base.ApplyChangedParams();
            string answer;
            DeviceErrorMessage errorMessage;
            if (isSuccess)
            {
                // After the base write succeeds, the EI command is sent to the drive. If it fails,
                // the drive's error is shown and the method returns false, even though the
                // parameters were already written.
                if (!ToolModel.SelectedDrive.SendCommandCheckErr("EI", out answer, out errorMessage, 500))
                {
                    isSuccess = false;
                    ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                }
            }
            return isSuccess;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // The recorder model is deactivated together with the page.
            RecorderModel.Deactivate();
        }

        private delegate void VoidDelegate();
    }
}
