using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Tree;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.AutomatedIdentification.ViewModel
{
    /// <summary>
    /// Tool view model of the automated identification: the selected target is the drive whose
    /// velocity plant is identified, the settings (drive, controller, base targets, experiment
    /// type and its parameters) live in the experiment model, and the tree lists the controllers,
    /// the drives and the selected controller's axes and groups to check as base targets.
    /// </summary>
    public class AutomatedIdentificationToolViewModel : ExperimentBaseToolViewModel
    {
        #region Fields

        private AutomatedIdentificationSettingsModel _settingsModel;
        private AITabEnum _selectedTab;
        private ExpStepResultModel _selectedStepResult;
        private VelocityPositionPlotType _plotType;
        private bool _bodeChart = true;
        private bool _fastIdentificationEnabled = true;
        private bool _sineSweepIdentificationEnabled = true;
        private bool _bodeVerificationEnabled = true;
        private AutomatedIdentificationExperimentSettingsModel _registeredSettings;
        private bool _isCheckingNode;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the selected result changes, with its plant's name and the one before.
        /// </summary>
        public event EventHandler<SelectedPlantChangedEventArgs> SelectedPlantChangedEvent;

        #endregion

        #region Constructor

        public AutomatedIdentificationToolViewModel()
        {
            ExperimentNameTitle = Resources.ExperimentNameTitle;
            ExperimentPathTitle = Resources.ExperimentPathTitle;
            CurrentProgressTitle = Resources.CurrentProgressTitle;
            EntireProgressTitle = Resources.EntireProgressTitle;
            CurrentPositionsTitle = Resources.CurrentPositionsTitle;
            TreeList = new BetterObservableCollectionUI<TreeNodeModel>();
            FrequencyEditorVM = new AutomatedIdentificationFrequencyEditorVM(ExperimentStartCommand, this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The tool's settings, kept in the application settings under the tool's ID.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    SettingsModel settings = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settings.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = settings.ToolSettings[ID] as AutomatedIdentificationSettingsModel;
                    }
                    if (_settingsModel == null)
                    {
                        _settingsModel = new AutomatedIdentificationSettingsModel();
                        _settingsModel.ResetFolders(settings.UserFilesSettings);
                        settings.ToolSettings[ID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set { _settingsModel = value as AutomatedIdentificationSettingsModel; }
        }

        public AutomatedIdentificationExperimentSettingsModel AutomatedIdentificationSettings
        {
            get { return Model == null ? null : Model.ExperimentSettings as AutomatedIdentificationExperimentSettingsModel; }
        }

        /// <summary>
        /// The drive the experiment identifies.
        /// </summary>
        public SingleAxisTargetModel SelectedDrive
        {
            get { return AutomatedIdentificationSettings == null ? null : AutomatedIdentificationSettings.SelectedDrive; }
            set
            {
                if (AutomatedIdentificationSettings != null)
                {
                    AutomatedIdentificationSettings.SelectedDrive = value;
                }
            }
        }

        /// <summary>
        /// The controller the base targets move under, when the motion is under a controller.
        /// </summary>
        public override MaestroTargetModel SelectedMaestro
        {
            get { return AutomatedIdentificationSettings == null ? null : AutomatedIdentificationSettings.SelectedMaestro; }
        }

        /// <summary>
        /// The drives of the workspace, to choose the identified drive from.
        /// </summary>
        public IList<SingleAxisTargetModel> DrivesList
        {
            get
            {
                TargetModelsCollection drives = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetSingleAxisTargetTargets(ref drives);
                return drives.OfType<SingleAxisTargetModel>().OrderBy(drive => drive.Name).ToList();
            }
        }

        public AITabEnum SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                if (_selectedTab != value)
                {
                    _selectedTab = value;
                    OnPropertyChanged("SelectedTab");
                }
            }
        }

        /// <summary>
        /// The result row selected on the results tab; a run can continue from it.
        /// </summary>
        public ExpStepResultModel SelectedStepResult
        {
            get { return _selectedStepResult; }
            set
            {
                if (_selectedStepResult != value)
                {
                    ExpStepResultModel oldResult = _selectedStepResult;
                    _selectedStepResult = value;
                    OnPropertyChanged("SelectedStepResult");
                    if (SelectedPlantChangedEvent != null)
                    {
                        SelectedPlantChangedEvent(this, new SelectedPlantChangedEventArgs(GetPlantName(value), GetPlantName(oldResult)));
                    }
                }
            }
        }

        /// <summary>
        /// The frequency editor tab: the frequency list the sine sweep identification runs on.
        /// </summary>
        public AutomatedIdentificationFrequencyEditorVM FrequencyEditorVM { get; private set; }

        public VelocityPositionPlotType PlotType
        {
            get { return _plotType; }
            set
            {
                if (_plotType != value)
                {
                    _plotType = value;
                    OnPropertyChanged("PlotType");
                }
            }
        }

        /// <summary>
        /// True for the Bode chart, false for the Nichols chart.
        /// </summary>
        public bool BodeChart
        {
            get { return _bodeChart; }
            set
            {
                if (_bodeChart != value)
                {
                    _bodeChart = value;
                    OnPropertyChanged("BodeChart");
                }
            }
        }

        /// <summary>
        /// Whether the parameters of each experiment type are valid, as the view's
        /// identify and verify buttons tell it.
        /// </summary>
        public bool FastIdentificationEnabled
        {
            get { return _fastIdentificationEnabled; }
            set { SetEnabled(ref _fastIdentificationEnabled, value, "FastIdentificationEnabled"); }
        }

        public bool SineSweepIdentificationEnabled
        {
            get { return _sineSweepIdentificationEnabled; }
            set { SetEnabled(ref _sineSweepIdentificationEnabled, value, "SineSweepIdentificationEnabled"); }
        }

        public bool BodeVerificationEnabled
        {
            get { return _bodeVerificationEnabled; }
            set { SetEnabled(ref _bodeVerificationEnabled, value, "BodeVerificationEnabled"); }
        }

        /// <summary>
        /// Whether the parameters of the selected experiment type are valid.
        /// </summary>
        public bool ExperimentParametersValid
        {
            get
            {
                if (AutomatedIdentificationSettings == null)
                {
                    return false;
                }
                switch (AutomatedIdentificationSettings.ExperimentType)
                {
                    case ExperimentType.FastIdentification:
                        return FastIdentificationEnabled;
                    case ExperimentType.SineSweepIdentification:
                        return SineSweepIdentificationEnabled;
                    default:
                        return BodeVerificationEnabled;
                }
            }
        }

        protected override bool ResultsTabSelected
        {
            get { return SelectedTab == AITabEnum.ExpResults; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the points as experiment steps, selected, in one undoable action.
        /// </summary>
        public void AddBasePoints(List<ExpStepModel> basePoints)
        {
            if (Model == null)
            {
                return;
            }
            SelectedExpStepRows.Clear();
            foreach (ExpStepModel basePoint in basePoints)
            {
                Model.ExperimentSettings.ExperimentSteps.Add(basePoint);
                SelectedExpStepRows.Add(basePoint);
            }
            UndoManager.AddUndoCommand(new AddRowsUndoableAction(basePoints));
        }

        /// <summary>
        /// Replaces the settings with new ones under a new file name.
        /// </summary>
        public void SetNewExperimentSettingsModel(AutomatedIdentificationExperimentSettingsModel settingsModel)
        {
            settingsModel.SelectedDrive = SelectedTarget as SingleAxisTargetModel;
            Model.ExperimentSettings = settingsModel;
            UndoManager.ClearUndoStack();
            if (SelectedTargetVM != null)
            {
                SelectedTargetVM.SettingsFilePathModel = null;
                ChangeFileName(SelectedTargetVM);
            }
            RefreshBaseTargets();
            UpdateHasChanges(false);
        }

        /// <summary>
        /// The drives and the selected controller's axes and groups.
        /// </summary>
        public IList<ITargetModel> GetAvailableTargets()
        {
            FillAvailableTargets();
            return AvailableTargets;
        }

        /// <summary>
        /// Rebuilds the tree and the flat base targets from the base targets that were loaded.
        /// </summary>
        public void RefreshBaseTargetOnLoad()
        {
            IsRefreshingCurrentSettings = true;
            RefreshBaseTargets(true);
            IsRefreshingCurrentSettings = false;
        }

        /// <summary>
        /// Unchecks the nodes and their children.
        /// </summary>
        public void ClearSelection(IEnumerable<TreeNodeModel> nodes)
        {
            if (nodes == null)
            {
                return;
            }
            foreach (TreeNodeModel node in nodes.ToList())
            {
                if (node.IsChecked)
                {
                    node.IsChecked = false;
                }
                ClearSelection(node.Children);
            }
        }

        /// <summary>
        /// Selects the result of the plant with that name (none when no result has it).
        /// </summary>
        public void SelectPlant(string selectedPlantName, string unSelectedPlantName)
        {
            if (Model == null || Model.ExperimentData == null)
            {
                return;
            }
            SelectedStepResult = selectedPlantName == null ? null :
                Model.ExperimentData.ExperimentStepsResults.FirstOrDefault(result => GetPlantName(result) == selectedPlantName);
        }

        public void RegisterTreeSelectionEvent()
        {
            foreach (TreeNodeModel node in TreeList)
            {
                node.TreeNodeCheckedEvent -= TreeNode_Checked;
                node.TreeNodeCheckedEvent += TreeNode_Checked;
            }
        }

        public void UnregisterTreeSelectionEvent()
        {
            foreach (TreeNodeModel node in TreeList)
            {
                node.TreeNodeCheckedEvent -= TreeNode_Checked;
            }
        }

        #endregion

        #region Overrides

        protected override ExperimentBaseModel CreateModel()
        {
            return new AutomatedIdentificationModel();
        }

        protected override void InitExperimentCommands()
        {
            experimentStartCommand = CommandRepository.Instance.GetCommand("AutomatedIdentificationExperimentRunCommand");
            experimentPauseCommand = CommandRepository.Instance.GetCommand("AutomatedIdentificationExperimentPauseCommand");
            experimentSmoothStopCommand = CommandRepository.Instance.GetCommand("AutomatedIdentificationExperimentSmoothStopCommand");
            experimentStopCommand = CommandRepository.Instance.GetCommand("AutomatedIdentificationExperimentStopCommand");
        }

        /// <summary>
        /// A new step holds an empty position for each base target.
        /// </summary>
        protected override void AddExpStepCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            ExpStepModel step = NewStep();
            Model.ExperimentSettings.ExperimentSteps.Add(step);
            SelectStep(step);
        }

        /// <summary>
        /// Inserts a new step after the last selected one, or appends it when none is selected.
        /// </summary>
        protected override void InsertExpStepCommandExecute()
        {
            if (Model == null)
            {
                return;
            }
            ExpStepModel step = NewStep();
            IList<ExpStepModel> steps = Model.ExperimentSettings.ExperimentSteps;
            int index = SelectedExpStepRows.Count > 0 ? SelectedExpStepRows.Max(row => steps.IndexOf(row)) + 1 : steps.Count;
            steps.Insert(index, step);
            SelectStep(step);
        }

        protected override void DeleteCommandExecute()
        {
            RemoveSteps(SelectedExpStepRows.ToList());
        }

        protected override void DeleteAllCommandExecute()
        {
            if (Model != null)
            {
                RemoveSteps(Model.ExperimentSettings.ExperimentSteps.ToList());
            }
        }

        /// <summary>
        /// A model of a drive starts with that drive selected for identification.
        /// </summary>
        protected override void OnModelChanged(ExperimentBaseModel oldModel, ExperimentBaseModel newModel)
        {
            if (newModel != null)
            {
                AutomatedIdentificationExperimentSettingsModel settings = newModel.ExperimentSettings as AutomatedIdentificationExperimentSettingsModel;
                if (settings != null && settings.SelectedDrive == null)
                {
                    settings.SelectedDrive = SelectedTarget as SingleAxisTargetModel;
                }
            }
            base.OnModelChanged(oldModel, newModel);
            OnPropertyChanged("SelectedDrive");
            OnPropertyChanged("ExperimentParametersValid");
        }

        protected override void OnExperimentSettingsChanged(ExperimentSettingsModel oldSettings, ExperimentSettingsModel newSettings)
        {
            base.OnExperimentSettingsChanged(oldSettings, newSettings);
            if (_registeredSettings != null)
            {
                _registeredSettings.PropertyChanged -= Settings_PropertyChanged;
            }
            _registeredSettings = newSettings as AutomatedIdentificationExperimentSettingsModel;
            if (_registeredSettings != null)
            {
                _registeredSettings.PropertyChanged += Settings_PropertyChanged;
            }
            FrequencyEditorVM.Model = _registeredSettings == null ? null : _registeredSettings.SineSweepData;
        }

        protected override void OnExperimentProcessChanged(ExperimentProcessModel oldExperimentProcess, ExperimentProcessModel newExperimentProcess)
        {
            base.OnExperimentProcessChanged(oldExperimentProcess, newExperimentProcess);
            AutomatedIdentificationExperimentProcessModel processModel = newExperimentProcess as AutomatedIdentificationExperimentProcessModel;
            FrequencyEditorVM.GeneralModel = processModel == null ? null : processModel.VelocityGeneralData;
            FrequencyEditorVM.RecorderModel = processModel == null ? null : processModel.RecorderModel;
        }

        /// <summary>
        /// The drives, and the axes and groups of the selected controller.
        /// </summary>
        protected override void FillAvailableTargets()
        {
            List<ITargetModel> targets = DrivesList.Cast<ITargetModel>().ToList();
            if (SelectedMaestro != null)
            {
                TargetModelsCollection children = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(SelectedMaestro.Name, ref children);
                targets.AddRange(children.Where(target => target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                                                          target.TargetType == TargetType.DriveNGGMASNetwork ||
                                                          target.TargetType == TargetType.Group).Cast<ITargetModel>());
            }
            AvailableTargets = new BetterObservableCollection<ITargetModel>(targets.OrderBy(target => target.Name));
        }

        /// <summary>
        /// One node for each controller of the workspace and one for each available target;
        /// with keepSelection the base targets' nodes start checked.
        /// </summary>
        protected override void InitializeTreeViewModel(bool keepSelection = false)
        {
            UnregisterTreeSelectionEvent();
            ClearTree();

            TargetModelsCollection maestros = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroTargets(ref maestros);
            foreach (TargetModel maestro in maestros.OrderBy(target => target.Name))
            {
                AddNode(maestro, TreeNodeType.GMAS, false);
            }
            foreach (ITargetModel target in AvailableTargets)
            {
                TreeNodeType nodeType = target is GMASGroupTargetModel ? TreeNodeType.GroupRoot :
                                        target is GMASNetworkTargetModel ? TreeNodeType.EtherCATNetworkDrive : TreeNodeType.DirectAccessDrive;
                AddNode((TargetModel)target, nodeType, keepSelection && Model.ExperimentSettings.BaseTargets.Contains(target));
            }

            RegisterTreeSelectionEvent();
        }

        protected override string GetSettingsNewFileName()
        {
            return Resources.SettingsNewFileName;
        }

        protected override string GetSettingsFileSuffix()
        {
            return ".aix";
        }

        #endregion

        #region Private Methods

        private void SetEnabled(ref bool field, bool value, string propertyName)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(propertyName);
                OnPropertyChanged("ExperimentParametersValid");
            }
        }

        private static string GetPlantName(ExpStepResultModel result)
        {
            AutomatedIdentificationExpStepResultModel aiResult = result as AutomatedIdentificationExpStepResultModel;
            return aiResult == null ? null : aiResult.PlantName;
        }

        private ExpStepModel NewStep()
        {
            ExpStepModel step = new ExpStepModel();
            foreach (ExperimentBaseTarget baseTarget in Model.ExperimentSettings.FlatBaseTargets)
            {
                step.Values[baseTarget] = new DoubleValue();
            }
            return step;
        }

        private void SelectStep(ExpStepModel step)
        {
            SelectedExpStepRows.Clear();
            SelectedExpStepRows.Add(step);
            UndoManager.AddUndoCommand(new AddRowsUndoableAction(new[] { step }));
        }

        private void RemoveSteps(IList<ExpStepModel> steps)
        {
            if (Model == null || steps.Count == 0)
            {
                return;
            }
            // Recorded while the rows still hold their indexes.
            UndoManager.AddUndoCommand(new DeleteRowsUndoableAction(steps));
            foreach (ExpStepModel step in steps)
            {
                Model.ExperimentSettings.ExperimentSteps.Remove(step);
            }
            SelectedExpStepRows.Clear();
        }

        private void AddNode(TargetModel target, TreeNodeType nodeType, bool isChecked)
        {
            WorkspaceTreeNodeModel node = new WorkspaceTreeNodeModel
            {
                Target = target,
                NodeType = nodeType,
                Text = target.Name,
                Enabled = true,
                ShowCheckBoxes = true
            };
            if (isChecked)
            {
                node.SetCheked();
            }
            TreeList.Add(node);
        }

        /// <summary>
        /// A checked axis, group or drive joins the base targets; a controller's check is a setting
        /// of its own.
        /// </summary>
        private void TreeNode_Checked(TreeNodeModel node)
        {
            // The axes a checked group marks are not base targets of their own.
            if (_isCheckingNode)
            {
                return;
            }
            if (node.NodeType == TreeNodeType.GMAS)
            {
                UpdateHasChanges(true);
                return;
            }
            _isCheckingNode = true;
            try
            {
                OnCheckNode(node, false);
            }
            finally
            {
                _isCheckingNode = false;
            }
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedDrive":
                    OnPropertyChanged("SelectedDrive");
                    break;
                case "ExperimentType":
                    OnPropertyChanged("ExperimentParametersValid");
                    break;
                case "SelectedMaestro":
                case "MotionUnderMaestro":
                    if (!IsRefreshingCurrentSettings)
                    {
                        RefreshBaseTargets(true);
                    }
                    break;
            }
        }

        #endregion
    }
}
