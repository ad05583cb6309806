/*
 * Drives the velocity/position identification tuning page. It ties a
 * VelocityPositionIdentificationModel to the frequency editor, the sine-sweep command and the
 * carrier-wave test commands. When a model is assigned, the ER2 and ER3 error limits are loaded
 * from an XML file, the model's events are hooked and the valid frequency range is set. Later
 * model events save those limits back and forward parameter edits to the drive. Drive reads
 * refresh the controller values with model events detached and change handling muted by _onLoad.
 * Config events decide whether the page is enabled and whether the axis is a gantry master.
 * Virtual members let GantryIdentificationVM replace the parameter indices, file path and
 * error-parameter type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Gantry;
using SyreLio.Tuner.Model.Velocity_Position;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Strings;
using System.Windows.Input;
using SyreLio.Main.Model;
using Common.Logging;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.AutoTuning;


namespace SyreLio.Tuner.ViewModel
{
    public class VelocityPositionIdentificationVM : VelocityPositionBaseVM, IHelpService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VelocityPositionIdentificationVM));
        /// <summary>
        /// File that the error limits are read from and written to. Subclasses redirect this
        /// through GetPath.
        /// </summary>
        private string Path;
        private TunerFrequencyEditorVM _frequencyEditorVM;
        private VelocityPositionIdentificationModel _model;
        private VelocitySineSweepExperimentCommand _sineSweepExperimentCommand;
        private RelayCommand _runSineSweepExperimentCommand;

        private RelayCommand _clearControllerCommand;
        private RelayCommand _loadControllerCommand;
        private RelayCommand _showCommand;

        /// <summary>
        /// 0 is fast identification, 1 is sine sweep and 2 is the frequency editor, as HelpKey maps
        /// them.
        /// </summary>
        private int _selectedTabIndex;
        private ICommand _startCarrierWaveTest;
        private ICommand _stopCarrierWaveTest;
        private bool _isGantryMaster;
        /// <summary>
        /// Holds the error limits between model values and the XML file. It is reached through the
        /// virtual ErrorParams property so that subclasses can substitute their own type.
        /// </summary>
        private Params _errorParams;

        /// <summary>
        /// True if this page is onLoad Mode
        /// </summary>
        private bool _onLoad;

        /// <summary>
        /// True if this page is on Advanced Mode
        /// </summary>
        private bool _onAdvanced;



        public TunerFrequencyEditorVM FrequencyEditorVM
        {
            get { return _frequencyEditorVM; }
        }

        public override VelocityPositionBaseModel Model
        {
            get { return _model; }
            // The old model's handlers are detached before the field changes. OnModelChanged then
            // attaches handlers to the new one, so only one model is wired at a time.
            set
            {
                if (_model != value)
                {
                    if (_model != null)
                        // depended on the Model property assignment set the events only when the next model isn't null
                        UnRegisterModelEvents();

                    _model = value as VelocityPositionIdentificationModel;
                    OnModelChanged();
                    RaisePropertyChanged("Model");
                }
            }
        }

        public ICommand RunFastIdExperiment
        {
            // Each read returns a new command instance.
            get { return new VelocityLoopFastIdCommand(); }
        }

        public VelocitySineSweepExperimentCommand SineSweepExperimentCommand
        {
            get { return _sineSweepExperimentCommand; }
        }

        public RelayCommand RunSineSweepExperiment
        {
            get { return _runSineSweepExperimentCommand; }
        }

        public RelayCommand ClearControllerCommand
        {
            get { return _clearControllerCommand; }
            set
            {
                _clearControllerCommand = value;
                RaisePropertyChanged("ClearControllerCommand");
            }
        }

        public RelayCommand LoadControllerCommand
        {
            get { return _loadControllerCommand; }
            set
            {
                _loadControllerCommand = value;
                RaisePropertyChanged("LoadControllerCommand");
            }
        }

        public RelayCommand ShowCommand
        {
            get { return _showCommand; }
            set
            {
                _showCommand = value;
                RaisePropertyChanged("ShowCommand");
            }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            // ShowAmplitude is true only on tab 2 while the editor shows the current-command plot.
            // FrequencyEditor_PropertyChanged applies the same rule from the other side, so both
            // places must stay in agreement.
            set
            {
                if (_selectedTabIndex != value)
                {
                    _selectedTabIndex = value;
                    ShowAmplitude = (_selectedTabIndex == 2)
                        && FrequencyEditorVM.ShowCurrentCommandPlot;
                    RaisePropertyChanged("SelectedTabIndex");
                }
            }
        }

        public ICommand StartCarrierWaveTest
        {
            get { return _startCarrierWaveTest; }
            set
            {
                _startCarrierWaveTest = value;
                RaisePropertyChanged("StartCarrierWaveTest");
            }
        }

        public ICommand StopCarrierWaveTest
        {
            get { return _stopCarrierWaveTest; }
            set
            {
                _stopCarrierWaveTest = value;
                RaisePropertyChanged("StopCarrierWaveTest");
            }
        }

        public bool IsGantryMaster
        {
            get { return _isGantryMaster; }
            set
            {
                if (_isGantryMaster != value)
                {
                    _isGantryMaster = value;
                    RaisePropertyChanged("IsGantryMaster");
                }
            }
        }
       
        protected virtual Params ErrorParams
        {
            get { return _errorParams; }
            set { _errorParams = value; }
        }
        
        public string HelpKey
        {
            // Returns the tool model's key when another page is current. In advanced mode it
            // returns a tab-specific key for tabs 0–2. Any other tab index, or normal mode, falls
            // through to the general page key.
            get
            {
                // For controls support.
                if (TunerToolModel != null && TunerToolModel.CurrentTunerPage != this)
                    return TunerToolModel.HelpKey;

                // Advanced mode, return page key.
                if (_onAdvanced)
                {
                    switch (SelectedTabIndex)
                    {
                        case 0:
                            return "ExpertTuningToolModel_VelocityPositionIdentificationFastIdentification";

                        //Sine sweep
                        case 1:
                            return "ExpertTuningToolModel_VelocityPositionIdentificationSineSweepIdentification";

                        //Identification Frequencies Editor
                        case 2:
                            return "ExpertTuningToolModel_VelocityPositionIdentificationFreqEditorIdentification";
                    }

                }

                // Otherwise, return default key.
                return "ExpertTuningToolModel_VelocityPositionIdentification";
            }
        }
        
        /// <summary>
        /// The derived-type checks let GantryIdentificationVM set its own page ID and property list
        /// after this constructor returns. They also tell the frequency editor which kind of page
        /// it serves.
        /// </summary>
        public VelocityPositionIdentificationVM()
        {
            // the path were the error params will be saved
            Path = System.IO.Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "\\Targets\\Params.xml";

            _sineSweepExperimentCommand = new VelocitySineSweepExperimentCommand();
            _errorParams = new Params();

            // Commands are created before any model is assigned. Their handlers read _model only
            // when executed, so a model must be set before they run.
            ClearControllerCommand = new RelayCommand(ClearController);
            LoadControllerCommand = new RelayCommand(LoadController);
            ShowCommand = new RelayCommand(ShowCommandExec);
            _runSineSweepExperimentCommand = new RelayCommand(RunSineSweepNewPlantMode);

            _frequencyEditorVM = new TunerFrequencyEditorVM(SineSweepExperimentCommand, this is GantryIdentificationVM);
            FrequencyEditorVM.PropertyChanged += FrequencyEditor_PropertyChanged;
            FrequencyEditorVM.RefreshChartsEvent += FrequencyEditor_RefreshCharts;
            
            if (!(this is GantryIdentificationVM))
            {
                TunerPageID = TunerPageModelID.VelocityPositionIdentification;
                PropertyNames = new List<string>
                {
                    "FastCurrentLevel",
                    "ER2",
                    "MaxPositionErrorER3",
                    "CurrentLevel",
                    "Velocity",
                    "Displacement",
                    "VelocityControllerGain",
                    "VelocityControllerZero",
					"PositionControllerGain",
                    "CarrierLevel",
                    "CarrierFrequency",
                    "OffsetLevel",
                    "StartFrequency",
                    "EndFrequency",
                    "NumberOfPoints",
                    "LpfFrequency"
                };
            }
        }

        /// <summary>
        /// The end of the VPIdentification auto-tuning stage marks the page as neither dirty nor
        /// idle. Other stages are ignored.
        /// </summary>
        protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
        {
            if (e.CurrentStage == AutoTuningStageEnum.VPIdentification)
            {
                IsDirty = false;
                IsIdle = false;
            }
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            // All three axis-related events, plus the end of initialisation, funnel into
            // AxisIdentityChanged so that the master flag and page enablement are recomputed from
            // the final configuration.
            configModel.AxisControlConfigChangedEvent += AxisIdentityChanged;
            configModel.AxisIdentityChangedEvent += AxisIdentityChanged;
            configModel.PlanarAxisIdentityChangedEvent += AxisIdentityChanged;

            configModel.InitEndedEvent += AxisIdentityChanged;

            // The end of initialisation also refreshes ShowPositionQualityFactor, covering a
            // feedback setup that was loaded before the page subscribed.
            configModel.FeedbackConfigChangedEvent += FeedbackConfigChangedEvent;
            configModel.InitEndedEvent += FeedbackConfigChangedEvent;
        }

        /// <summary>
        /// Must mirror RegisterConfigModelEvents handler for handler; a handler left attached would
        /// keep reacting to the config model after the page is unregistered.
        /// </summary>
        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.AxisControlConfigChangedEvent -= AxisIdentityChanged;
            configModel.AxisIdentityChangedEvent -= AxisIdentityChanged;
            configModel.PlanarAxisIdentityChangedEvent -= AxisIdentityChanged;

            configModel.InitEndedEvent -= AxisIdentityChanged;

            configModel.FeedbackConfigChangedEvent -= FeedbackConfigChangedEvent;
            configModel.InitEndedEvent -= FeedbackConfigChangedEvent;
        }


        /// <summary>
        /// True only when control is Planar and AxisIdentity is Master. PlanarAxisIdentity does not
        /// affect this flag.
        /// </summary>
        protected virtual void AxisIdentityChanged(object sender, EventArgs e)
        {
            IsGantryMaster = _configModel.AxisControlConfig == AxisControlEnum.Planar &&
                             _configModel.AxisIdentity == AxisIdentityEnum.Master;
        }

        protected override void OperationModeConfigChanged(object sender, EventArgs e)
        {
            base.OperationModeConfigChanged(sender, e);
            // Only the non-gantry page manages the "VelocityPosition" page. It is disabled in
            // Gantry or Selective operation mode and enabled otherwise, including when there is no
            // config model.
            if (!IsGantryPage)
            {
                TunerPageModel pageModel = ToolModel.GetPageModel("VelocityPosition") as TunerPageModel;
                if (_configModel != null)
                {
                    if (_configModel.OperationModeConfig == OperationModeEnum.Gantry ||
                        _configModel.OperationModeConfig == OperationModeEnum.Selective)
                    {
                        pageModel.Enabled = false;
                        return;
                    }
                }

                pageModel.Enabled = true;
            }
        }

        private void FeedbackConfigChangedEvent(object sender, EventArgs e)
        {
            // Only asks the editor to re-query ShowPositionQualityFactor; no model data changes
            // here.
            FrequencyEditorVM.OnPropertyChanged("ShowPositionQualityFactor");
        }

        private void OnModelChanged()
        {
            if (_model != null)
            {
                // The limits are loaded before the model's handlers are attached, so any events
                // raised by these assignments are not handled by this page.
                DeserializeParams();
                RegisterModelEvents();

                SetMinValidFrequency();
                SetMaxValidFrequency();

                SineSweepExperimentCommand.PageModel = _model;
                FrequencyEditorVM.Model = _model.SineSweepData;
                FrequencyEditorVM.RecorderModel = _model.RecorderModel;
                // A single config instance is shared by the start and stop commands, so both
                // carrier-wave commands work on the same experiment configuration.
                VelocityExperimentConfigModel experimentConfigModel = new VelocityExperimentConfigModel();

                StartCarrierWaveTest = new StartCarrierWaveTest(_model.VelocitySineSweepModel, _model.SineSweepData, experimentConfigModel);
                StopCarrierWaveTest =  new StopCarrierWaveTest(_model.VelocitySineSweepModel, experimentConfigModel);
            }
        }

        protected override void OnConnectedChanged()
        {
            (this.Model as VelocityPositionIdentificationModel).UpdateExcitationInDrive();
        }
        
        private void RunSineSweepNewPlantMode()
        {
            // The mode is forced to NewPlant before every run of this command, whatever the editor
            // last selected.
            _model.SineSweepData.SineSweepIdentificationMode = SineSweepIdentificationMode.NewPlant;
            SineSweepExperimentCommand.Execute(Model);
        }
        
        private void ShowCommandExec()
        {
            SelectedTabIndex = 0;//Fast Identification
            // Each press returns to the fast identification tab and toggles advanced mode, which
            // changes the key that HelpKey returns.
            _onAdvanced = !_onAdvanced;
        }

        private void FrequencyEditor_RefreshCharts(object sender, EventArgs e)
        {
            RefreshCharts(true);
        }

        private void FrequencyEditor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ShowCurrentCommandPlot":
                    ShowAmplitude = (SelectedTabIndex == 2)
                        && FrequencyEditorVM.ShowCurrentCommandPlot;
                    break;
            }
        }

        private void Model_CancelFrequencyLimitChanged(object sender, EventArgs e)
        {
            // The limit is recomputed only while this page is shown. GetDriveData and
            // OnModelChanged recompute it otherwise.
            if (IsCurrentPage)
                SetMaxValidFrequency();
        }

        private void Model_SerializeParamsChangedEvent(object sender, EventArgs e)
        {
            SerializeParams();
        }

        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // Model edits reach the drive only while this page is current.
            if (IsCurrentPage)
                SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldModel)
        {
            base.OnToolModelChange(oldModel);

            // Requires Model to be set already. The new tool model is handed to the model and to
            // the editor, together with the generic model's velocity data.
            Model.ToolModel = TunerToolModel;
            FrequencyEditorVM.ToolModel = TunerToolModel;
            FrequencyEditorVM.GeneralModel = TunerToolModel.GenericModel.VelocityGeneralData;
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Don't get drive data for old drives for gantry page.
            if (IsGantryPage && ToolModel.SelectedDrive != null
                && ToolModel.SelectedDrive.Connected
                && ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                return;
            }

            // We don't want to handle change events while data update process.
            _onLoad = true;

            // Reading general params from the drive.
            base.GetDriveData(source);

            // Updating other type of params.
            UnRegisterModelEvents();
            LoadFineTuningParams();
            RegisterModelEvents();
            SetMinValidFrequency();
            SetMaxValidFrequency();

            FrequencyEditorVM.SetAmplitudeRange();
            FrequencyEditorVM.LoadPlantItems();
            FrequencyEditorVM.OnPropertyChanged("IsConnected");

            // Cleared only at the end, so ParamUpdated ignores every notification caused by the
            // refresh above.
            _onLoad = false;
            
        }
        protected override void VelocityPlantChanged(object sender, EventArgs e)
        {
            base.VelocityPlantChanged(sender, e);

            OnPlantsChanged();
        }
        
        protected override void VelocityControllerAndPlantChanged(object sender, EventArgs e)
        {
            base.VelocityControllerAndPlantChanged(sender, e);

            OnPlantsChanged();
        }

        private void OnPlantsChanged()
        {
            // After plants are loaded from file, an idle page with at least one selected relevant
            // velocity plant is marked not idle and treated as if an apply had ended.
            if (GenericModel.PlantsChangingByFileLoading && IsIdle
                && TunerToolModel.ParamsModel.GetSelectedVelocityPlantsNumber(Model.RelevantPlantTypes) > 0)
            {
                IsIdle = false;
                OnApplyEnded();
            }

            if (IsCurrentPage)
                FrequencyEditorVM.LoadPlantItems();
        }

        protected virtual void LoadFineTuningParams()
        {
            // Reads the controller values from ZF[10], ZF[11], ZF[12] and ZF[16].
            // GantryIdentificationVM overrides this with other indices.
            _model.VelocityControllerGain = ToolModel.GetBestParamValueAsFloat("ZF[10]");
            _model.VelocityControllerZero = ToolModel.GetBestParamValueAsFloat("ZF[11]");
            _model.PositionControllerGain = ToolModel.GetBestParamValueAsFloat("ZF[12]");
            _model.LpfFrequency = ToolModel.GetBestParamValueAsFloat("ZF[16]");
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Ignored when the page is not current, the tool is hidden, or GetDriveData is in
            // progress.
            if (!IsCurrentPage || !ToolModel.Visible || _onLoad)
                return;

            if (args.FullName.Equals(_model.VelocitySineSweepModel.CycleTimeParameter))
                SetMaxValidFrequency();
            else if (args.Name == "ZF" && args.Index >= 10 && args.Index <= 17)
                LoadFineTuningParams();

            else if (args.FullName == "CL[1]")
                FrequencyEditorVM.SetAmplitudeRange();
        }


        private void SetMinValidFrequency()
        {
            // The default minimum is 0.1. A connected drive whose firmware is below
            // LowFrequenciesVersion raises it to 1. With no drive, or a disconnected one, the
            // default stays.
            double value = 0.1;

            // Set low frequencies limitation for old firmware.
            if (ToolModel != null && ToolModel.SelectedDrive != null
                && ToolModel.SelectedDrive.Connected
                && ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.LowFrequenciesVersion)
            {
                value = 1;
            }

            if (_model.MinValidFrequency != value)
                _model.MinValidFrequency = value;
        }

        private void SetMaxValidFrequency()
        {
            // Gantry pages use the position-loop sample time and other pages the velocity loop. A
            // null tool model passes a null drive.
            int sampleTime = TunerParamsModel.GetSampleTime(IsGantryPage ? Loop.Position : Loop.Velocity, 
                ToolModel == null ? null : ToolModel.SelectedDrive);

            bool cancelFreqLimitation = EASApplicationContext.Instance.CurrentSettingsModel.
                TuningWizardToolSettings.CancelFrequencyLimitation;
            // Example: a sample time of 50 gives floor(1e6 × 0.5 / 100) = 5000, or 8000 when the
            // frequency limitation is cancelled and the factor becomes 0.8.
            double value = Math.Floor(Math.Pow(10, 6) * (cancelFreqLimitation ? 0.8 : 0.5) / (2 * sampleTime));
            if (_model.MaxValidFrequency != value)
                _model.MaxValidFrequency = value;
        }

        private void ClearController()
        {
            // Zeroes only the model values. Nothing is written to the drive here.
            _model.VelocityControllerGain = 0;
            _model.VelocityControllerZero = 0;
            _model.PositionControllerGain = 0;
            _model.LpfFrequency = 0;
        }

        protected virtual void LoadController()
        {
            // Reads the controller from KP[2], KI[2] and KP[3]. The LPF frequency is derived from
            // the four velocity filter categories.
            _model.VelocityControllerGain = ToolModel.GetBestParamValueAsFloat("KP[2]");
            _model.VelocityControllerZero = ToolModel.GetBestParamValueAsFloat("KI[2]");
            _model.PositionControllerGain = ToolModel.GetBestParamValueAsFloat("KP[3]");
            string[] categoryIDs = new string[] { "FirstVelFilter",
                                                  "SecondVelFilter",
                                                  "ThirdVelFilter",
                                                  "FourthVelFilter" };
            _model.LpfFrequency = FindLpfFrequency(categoryIDs);
        }

        /// <summary>
        /// For each category, KV at the category's index equal to 1 marks the filter as enabled.
        /// Its frequency is then read from KV four entries lower.
        /// </summary>
        protected double FindLpfFrequency(string[] categoryIDs)
        {
            string KVF = "KV[{0}]";
            float freq = float.MaxValue;
            foreach (string categoryID in categoryIDs)
            {
                int i = FiltersHelper.IndxByCategoryID(categoryID, ToolModel.SelectedDrive);
                if (ToolModel.GetBestParamValueAsInteger(string.Format(KVF, i)) == 1)
                {
                    float _freq = ToolModel.GetBestParamValueAsFloat(string.Format(KVF, i - 4));
                    if (_freq < freq)
                        freq = _freq;
                }
            }

            // Example: if filters at indices 6 and 7 are enabled with KV[2] = 300 and KV[3] = 200,
            // the result is 200. When no filter is enabled, float.MaxValue is left and 0 is
            // returned.
            return (freq == float.MaxValue) ? 0 : freq;
        }

        protected virtual string GetPath()
        {
            return Path;
        }

        /// <summary>
        /// Copies ER2 and the ER3 maximum into ErrorParams and writes them to GetPath(). Both are
        /// virtual, so overrides choose the object type and the file.
        /// </summary>
        protected virtual void SerializeParams()
        {
            ErrorParams.ER2 = _model.ER2;
            ErrorParams.ER3 = _model.MaxPositionErrorER3;
            ErrorParams.SerializeParams(GetPath());
        }

        /// <summary>
        /// Reads the file before copying its values into the model. An override that adds fields
        /// must copy them after this call.
        /// </summary>
        protected virtual void DeserializeParams()
        {
            ErrorParams.DeserializeParams(GetPath());
            _model.ER2 = ErrorParams.ER2;
            _model.MaxPositionErrorER3 = ErrorParams.ER3;
        }

        /// <summary>
        /// Called after a model is assigned and again after drive refreshes. It must be paired with
        /// UnRegisterModelEvents so that no handler is attached twice.
        /// </summary>
        private void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
            _model.SerializeParamsChangedEvent += Model_SerializeParamsChangedEvent;
            _model.CancelFrequencyLimitChanged += Model_CancelFrequencyLimitChanged;
        }

        private void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
            _model.SerializeParamsChangedEvent -= Model_SerializeParamsChangedEvent;
            _model.CancelFrequencyLimitChanged -= Model_CancelFrequencyLimitChanged;
        }

        /// <summary>
        /// Moves the experiment-completed subscription from the old generic model to the new one.
        /// Either model may be null.
        /// </summary>
        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                oldModel.VelocityGeneralData.ExperimentCompletedEvent -= VelocityExperimentCompletedEvent;
            }

            if (newModel != null)
            {
                newModel.VelocityGeneralData.ExperimentCompletedEvent += VelocityExperimentCompletedEvent;
            }
        }

        private void VelocityExperimentCompletedEvent(object sender, VelocityExperimentCompletedEventArgs e)
        {
            // Handled only for a successful run while this page is current.
            if (IsCurrentPage && e.CompletedSuccessfully)
            {
                if (SelectedTabIndex != 0 &&
                    _model.SelectedControllerMode != ControllerMode.None) // In fast identification IsDirty argument will be changed inside its warpper class.
                    ToolModel.Apply();

                // ResetPosition is cleared after every successful experiment on this page. An idle
                // page is also switched to not idle and treated as if an apply had ended.
                _model.ResetPosition = false;

                if (IsIdle)
                {
                    IsIdle = false;
                    OnApplyEnded();
                }
            }
        }
    }
}
