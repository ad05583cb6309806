using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ErrorProcessing;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;
using SyreLio.ErrorMapping.ViewModel.Commands;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// Tool model of the error mapping tool. It holds the mapping of the selected device (the
    /// drive's table, or the six GMAS tables), builds each table's points whenever its parameters
    /// change, tracks unsaved changes and keeps the mapping in its file. It holds the experiment
    /// that measures the tables and the verification of them, and the commands that apply the
    /// mapping to the target or take it back from there.
    /// </summary>
    public class ErrorMapingToolViewModel : ToolModel, IErrorMappingToolModel
    {
        #region Fields

        private ErrorMappingModel _model;
        private bool _isDrive;
        private bool _isEnableEditingTable = true;
        private bool _isAutoUpload;
        private bool _isClickedGoToWindow;
        private bool _isClickedEditWindsow;
        private TabEnum _selectedTabUI = TabEnum.FileMappingNewMappingTab;
        private SelectedTabViewModel _selectedView;
        private RecorderToolModel _editingChartModel;
        private string _mappingFilePath;
        private string _experimentFilePath;

        private ErrorMappingEditingModel _trackedEditingModel;
        private GMASErrorMappingEditingModel _trackedGmasDevice;
        private Dimension1 _trackedDriveCells;

        #endregion

        #region Events

        /// <summary>Raised with the replaced mapping after Model changed.</summary>
        public event EventHandler<ValueChangedEventArgs<ErrorMappingModel>> ModelChangedEvent;

        public event EventHandler IsEnableEditingTableChangedEvent;

        /// <summary>Raised after a GMAS table got the dimension tables of its new dimension.</summary>
        public event EventHandler AfterDimensionChangedEvent;

        public event EventHandler SelectedTabUIChangedEvent;

        public event EventHandler SelectedViewChangedEvent;

        /// <summary>Raised when an experiment or verification run has ended.</summary>
        public event EventHandler ExperimentEnded;

        #endregion

        public ErrorMapingToolViewModel()
        {
            RunTimeModel = new ErrorMappingRuntimeModel();
            FileMapSaveAsCommand = new FileMappingSaveAsCommand();
            ExperimentLoadCmd = new ExperimentAndVerificationLoadCommand();
            DeviceUploadCommand = new DeviceUploadCommand();
            ApplyCommand = new RelayCommand(() => new DeviceDownloadCommand().Execute(this));
            RevertCommand = new RelayCommand(() =>
            {
                var revert = new DeviceUploadCommand();
                revert.IsRevert = true;
                revert.Execute(this);
            });
            SelectedView = new SelectedTabViewModel();
            NewMapping();
        }

        #region Properties

        /// <summary>
        /// The mapping the tool shows. Its selected table is followed: its points are rebuilt
        /// when its parameters change.
        /// </summary>
        public ErrorMappingModel Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    ErrorMappingModel old = _model;
                    if (old != null)
                    {
                        old.EditingModelSelectedChangedEvent -= Model_EditingModelSelectedChanged;
                        old.DeviceEditingModelChangedEvent -= Model_DeviceEditingModelChanged;
                    }
                    _model = value;
                    if (_model != null)
                    {
                        _model.EditingModelSelectedChangedEvent += Model_EditingModelSelectedChanged;
                        _model.DeviceEditingModelChangedEvent += Model_DeviceEditingModelChanged;
                    }
                    Model_DeviceEditingModelChanged(this, EventArgs.Empty);
                    Model_EditingModelSelectedChanged(this, EventArgs.Empty);
                    OnPropertyChanged("Model");
                    if (ModelChangedEvent != null)
                        ModelChangedEvent(this, new ValueChangedEventArgs<ErrorMappingModel>(old));
                }
            }
        }

        /// <summary>
        /// True when the mapping is a drive's table, false for a GMAS controller's tables.
        /// </summary>
        public bool IsDrive
        {
            get { return _isDrive; }
            set
            {
                if (_isDrive != value)
                {
                    _isDrive = value;
                    OnPropertyChanged("IsDrive");
                }
            }
        }

        /// <summary>
        /// The file the mapping was opened from or last saved to; null for a new mapping.
        /// </summary>
        public string MappingFilePath
        {
            get { return _mappingFilePath; }
            set
            {
                if (_mappingFilePath != value)
                {
                    _mappingFilePath = value;
                    OnPropertyChanged("MappingFilePath");
                }
            }
        }

        /// <summary>
        /// The file the experiment's settings were loaded from or last saved to; null before.
        /// </summary>
        public string ExperimentFilePath
        {
            get { return _experimentFilePath; }
            set
            {
                if (_experimentFilePath != value)
                {
                    _experimentFilePath = value;
                    OnPropertyChanged("ExperimentFilePath");
                }
            }
        }

        /// <summary>
        /// State of the last experiment or verification run.
        /// </summary>
        public ErrorMappingRuntimeModel RunTimeModel { get; set; }

        /// <summary>
        /// The recorder that charts the table being edited; made on first use.
        /// </summary>
        public RecorderToolModel EditingChartModel
        {
            get
            {
                if (_editingChartModel == null)
                {
                    _editingChartModel = new RecorderToolModel();
                    _editingChartModel.AllowSaveRecordingSetups = false;
                }
                return _editingChartModel;
            }
        }

        public bool IsEnableEditingTable
        {
            get { return _isEnableEditingTable; }
            set
            {
                if (_isEnableEditingTable != value)
                {
                    _isEnableEditingTable = value;
                    OnPropertyChanged("IsEnableEditingTable");
                    if (IsEnableEditingTableChangedEvent != null)
                        IsEnableEditingTableChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The tab shown: the mapping tab, the experiment tab or a verification tab. The selected
        /// view follows it.
        /// </summary>
        public TabEnum SelectedTabUI
        {
            get { return _selectedTabUI; }
            set
            {
                if (_selectedTabUI != value)
                {
                    _selectedTabUI = value;
                    UpdateSelectedViewModel();
                    OnPropertyChanged("SelectedTabUI");
                    if (SelectedTabUIChangedEvent != null)
                        SelectedTabUIChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public SelectedTabViewModel SelectedView
        {
            get { return _selectedView; }
            set
            {
                if (_selectedView != value)
                {
                    _selectedView = value;
                    UpdateSelectedViewModel();
                    OnPropertyChanged("SelectedView");
                    if (SelectedViewChangedEvent != null)
                        SelectedViewChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Asks for a file and saves the mapping there.
        /// </summary>
        public ICommand FileMapSaveAsCommand { get; private set; }

        /// <summary>
        /// Asks for an experiment file and loads the experiment's settings from it.
        /// </summary>
        public ICommand ExperimentLoadCmd { get; private set; }

        /// <summary>
        /// Reads the mapping the target holds; set its IsRevert to have it replace the mapping.
        /// </summary>
        public ICommand DeviceUploadCommand { get; private set; }

        /// <summary>
        /// Writes the mapping to the target (it needs no parameter).
        /// </summary>
        public ICommand ApplyCommand { get; private set; }

        /// <summary>
        /// Replaces the mapping with the one the target holds (it needs no parameter).
        /// </summary>
        public ICommand RevertCommand { get; private set; }

        public bool IsAutoUpload
        {
            get { return _isAutoUpload; }
            set
            {
                _isAutoUpload = value;
                OnPropertyChanged("IsAutoUpload");
            }
        }

        /// <summary>
        /// Set true and back to false to open the Go To window of the experiment tab.
        /// </summary>
        public bool IsClickedGoToWindow
        {
            get { return _isClickedGoToWindow; }
            set
            {
                _isClickedGoToWindow = value;
                OnPropertyChanged("IsClickedGoToWindow");
            }
        }

        /// <summary>
        /// Set true and back to false to open the edit window of the table shown.
        /// </summary>
        public bool IsClickedEditWindsow
        {
            get { return _isClickedEditWindsow; }
            set
            {
                _isClickedEditWindsow = value;
                OnPropertyChanged("IsClickedEditWindsow");
            }
        }

        /// <summary>
        /// Whether the mapping holds changes that are not saved to its file.
        /// </summary>
        public bool IsChanged
        {
            get { return Model != null && Model.DeviceEditingModel != null && Model.DeviceEditingModel.IsChangedTarget; }
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Starts a new mapping with no file: an empty drive table or six empty GMAS tables, as
        /// IsDrive says.
        /// </summary>
        public void NewMapping()
        {
            if (IsDrive)
            {
                ShowDevice(new DriveErrorMappingEditingModel(), null);
            }
            else
            {
                ShowDevice(new GMASErrorMappingEditingModel(), null);
            }
        }

        /// <summary>
        /// Shows the mapping read from the file; IsDrive follows the file's device. A file that
        /// can't be read is refused with the error message, and the tool keeps its mapping.
        /// </summary>
        public void OpenMapping(string path)
        {
            IDeviceErrorMappingEditingModel device;
            try
            {
                device = ErrorMappingUtility.LoadMappingFile(path);
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ErrorMapping, true, "LoadFile", path, string.Empty, ex.Message);
                return;
            }
            ShowDevice(device, path);
        }

        /// <summary>
        /// Shows the device's mapping, kept in the given file (null for none); IsDrive follows
        /// the device. The experiment's settings stay; a drive's experiment measures the table's
        /// points until others are set.
        /// </summary>
        public void ShowDevice(IDeviceErrorMappingEditingModel device, string path)
        {
            var model = new ErrorMappingModel();
            model.DeviceEditingModel = device;
            var drive = device as DriveErrorMappingEditingModel;
            if (drive != null)
            {
                model.EditingModelSelected = drive;
                if (drive.ExperimentErrorTableModel == null)
                {
                    DriveErrorTableModel table = drive.ErrorTableModel;
                    drive.ExperimentErrorTableModel = ErrorMappingUtility.CreateExperimentPoints(table.IntervalToCalculate, table.StartPosition, table.NumberOfPoint);
                }
            }
            else
            {
                model.EditingModelSelected = ((GMASErrorMappingEditingModel)device).GmasSelectedTable;
            }
            model.ExperimentModel = Model != null && Model.ExperimentModel != null ? Model.ExperimentModel : NewExperiment();
            IsDrive = drive != null;
            MappingFilePath = path;
            Model = model;
        }

        /// <summary>
        /// Writes the mapping to the file, which becomes its file; nothing is unsaved after.
        /// </summary>
        public void SaveMapping(string path)
        {
            ErrorMappingUtility.SaveMappingFile(path, Model.DeviceEditingModel);
            MappingFilePath = path;

            var drive = Model.DeviceEditingModel as DriveErrorMappingEditingModel;
            var gmas = Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (drive != null)
            {
                drive.IsChangedTarget = false;
            }
            else if (gmas != null)
            {
                foreach (GMASErrorTableModel table in gmas.GmasCollection)
                {
                    table.UpdateChangedParamsAndIsChanged(table.HasChangedParams, false);
                }
            }
        }

        /// <summary>
        /// Loads the experiment's settings from the file (a drive's experiment points too), as a
        /// new experiment that has not run.
        /// </summary>
        public void OpenExperiment(string path)
        {
            ExperimentDataModel experiment = NewExperiment();
            ErrorMappingUtility.LoadExperimentFile(path, experiment, Model.DeviceEditingModel as DriveErrorMappingEditingModel);
            experiment.ErrorCorrectionTableParametersFirst.EditingModelParameters = Model.EditingModelSelected;
            ExperimentFilePath = path;
            Model.ExperimentModel = experiment;
        }

        /// <summary>
        /// Writes the experiment's settings to the file, which becomes its file.
        /// </summary>
        public void SaveExperiment(string path)
        {
            ErrorMappingUtility.SaveExperimentFile(path, Model.ExperimentModel, Model.DeviceEditingModel as DriveErrorMappingEditingModel);
            ExperimentFilePath = path;
        }

        /// <summary>
        /// Writes the points of the last verification and the error left at each to the file,
        /// as the controller reads a table; nothing when there was no verification.
        /// </summary>
        public void SaveVerificationPoints(string path)
        {
            string text = ErrorMappingUtility.TableText(Model.VerificationEditingModel);
            if (text != null)
            {
                System.IO.File.WriteAllText(path, text);
            }
        }

        /// <summary>
        /// An experiment that has not run: one run of one sample at each point, no dwell, the
        /// measurement taken as it is.
        /// </summary>
        private static ExperimentDataModel NewExperiment()
        {
            var experiment = new ExperimentDataModel();
            experiment.AxisMotionParams = new ExperimentAxisMotionParams();
            experiment.ErrorCorrectionTableParametersFirst = new ExperimentTableParameters();
            experiment.ExperimentState = ExperimentStates.Idle;
            experiment.VerificationState = ExperimentStates.Idle;
            return experiment;
        }

        /// <summary>
        /// Raises ExperimentEnded; the run that ended is RunTimeModel.
        /// </summary>
        internal void OnExperimentEnded()
        {
            if (ExperimentEnded != null)
                ExperimentEnded(this, EventArgs.Empty);
        }

        /// <summary>
        /// The mapping's file while it holds unsaved changes. A new mapping that has no file yet is
        /// named by the tool and cannot be saved without asking for a file.
        /// </summary>
        public override List<FileModel> GetUnsavedFiles()
        {
            var files = new List<FileModel>();
            if (IsChanged)
            {
                if (string.IsNullOrEmpty(MappingFilePath))
                {
                    files.Add(new FileModel { ToolModel = ID, FileName = DisplayName, CanBeSaved = false });
                }
                else
                {
                    files.Add(new FileModel(ID, MappingFilePath));
                }
            }
            return files;
        }

        #endregion

        #region Target

        /// <summary>
        /// A target of the other kind (a drive after a controller, or back) gets a new mapping.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            TargetModel target = SelectedTarget;
            if (target != null)
            {
                bool isDrive = !target.IsMaestro();
                if (isDrive != IsDrive)
                {
                    IsDrive = isDrive;
                    NewMapping();
                }
            }
            base.OnSelectedTargetChanged(e);
        }

        #endregion

        #region Tables

        private void Model_DeviceEditingModelChanged(object sender, EventArgs e)
        {
            if (_trackedGmasDevice != null)
            {
                _trackedGmasDevice.PropertyChanged -= GmasDevice_PropertyChanged;
            }
            _trackedGmasDevice = Model == null ? null : Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (_trackedGmasDevice != null)
            {
                _trackedGmasDevice.PropertyChanged += GmasDevice_PropertyChanged;
            }
        }

        /// <summary>
        /// The table chosen among A to F becomes the table edited.
        /// </summary>
        private void GmasDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GmasSelectedTable" && Model != null)
            {
                Model.EditingModelSelected = _trackedGmasDevice.GmasSelectedTable;
            }
        }

        private void Model_EditingModelSelectedChanged(object sender, EventArgs e)
        {
            var oldDrive = _trackedEditingModel as DriveErrorMappingEditingModel;
            var oldGmas = _trackedEditingModel as GMASErrorTableModel;
            if (oldDrive != null)
            {
                oldDrive.ErrorTableModel_ChangedEvent -= DriveTable_Changed;
            }
            if (oldGmas != null)
            {
                oldGmas.ErrorTableModel_CollectionChangedEvent -= GmasTable_Changed;
                oldGmas.TableDimensionsChangedEvent -= GmasTable_DimensionsChanged;
            }

            _trackedEditingModel = Model == null ? null : Model.EditingModelSelected;
            var drive = _trackedEditingModel as DriveErrorMappingEditingModel;
            var gmas = _trackedEditingModel as GMASErrorTableModel;
            if (drive != null)
            {
                drive.ErrorTableModel_ChangedEvent += DriveTable_Changed;
            }
            if (gmas != null)
            {
                gmas.ErrorTableModel_CollectionChangedEvent += GmasTable_Changed;
                gmas.TableDimensionsChangedEvent += GmasTable_DimensionsChanged;
            }
            TrackDriveCells(drive == null ? null : drive.ListDimension);
            if (Model != null)
            {
                Model.ExperimentModelSelected = Model.EditingModelSelected;
                if (Model.ExperimentModel != null)
                    Model.ExperimentModel.ErrorCorrectionTableParametersFirst.EditingModelParameters = Model.EditingModelSelected;
            }
            UpdateSelectedViewModel();
        }

        /// <summary>
        /// The drive's parameters gave new points: the table is rebuilt, points that stay keep
        /// their values.
        /// </summary>
        private void DriveTable_Changed(object sender, EventArgs e)
        {
            var drive = sender as DriveErrorMappingEditingModel;
            if (drive == null)
            {
                return;
            }
            bool showsTable = drive.SelectedListDimension == drive.ListDimension;
            drive.ListDimension = ErrorMappingUtility.CreateDriveTable(drive.ErrorTableModel, drive.ListDimension);
            if (showsTable)
            {
                drive.SelectedListDimension = drive.ListDimension;
            }
            drive.IsChangedTarget = true;
            TrackDriveCells(drive.ListDimension);
        }

        private void GmasTable_Changed(object sender, EventArgs e)
        {
            RebuildGmasTable(sender as GMASErrorTableModel);
        }

        private void GmasTable_DimensionsChanged(object sender, EventArgs e)
        {
            var table = sender as GMASErrorTableModel;
            if (table == null)
            {
                return;
            }
            ErrorMappingUtility.SetGmasDimensionCount(table);
            if (AfterDimensionChangedEvent != null)
                AfterDimensionChangedEvent(this, EventArgs.Empty);
            RebuildGmasTable(table);
        }

        /// <summary>
        /// The GMAS table's parameters gave new points: the table is rebuilt, points that stay
        /// keep their values, and its cells report their edits to the table.
        /// </summary>
        private void RebuildGmasTable(GMASErrorTableModel table)
        {
            if (table == null)
            {
                return;
            }
            table.UnregisterTableValuesChanges();
            table.Table3Dimension = ErrorMappingUtility.CreateGmasTable(table, table.Table3Dimension);
            table.RegisterTableValuesChanges();
            table.UpdateChangedParamsAndIsChanged(true, true);
        }

        /// <summary>
        /// An edited drive cell marks the drive's mapping changed.
        /// </summary>
        private void TrackDriveCells(Dimension1 cells)
        {
            if (_trackedDriveCells != null)
            {
                foreach (CellData cell in _trackedDriveCells)
                {
                    cell.PropertyChanged -= DriveCell_PropertyChanged;
                }
            }
            _trackedDriveCells = cells;
            if (_trackedDriveCells != null)
            {
                foreach (CellData cell in _trackedDriveCells)
                {
                    cell.PropertyChanged += DriveCell_PropertyChanged;
                }
            }
        }

        private void DriveCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var drive = Model == null ? null : Model.DeviceEditingModel as DriveErrorMappingEditingModel;
            if (e.PropertyName == "Value" && drive != null)
            {
                drive.IsChangedTarget = true;
            }
        }

        /// <summary>
        /// The selected view works on the table of the tab shown: the edited table on the mapping
        /// tab, the experiment's table on the experiment tab, the verified table elsewhere.
        /// </summary>
        internal void UpdateSelectedViewModel()
        {
            if (SelectedView == null || Model == null)
            {
                return;
            }
            if (SelectedTabUI == TabEnum.FileMappingNewMappingTab)
            {
                SelectedView.SelectedModel = Model.EditingModelSelected;
            }
            else if (SelectedTabUI == TabEnum.ExperimentTab)
            {
                SelectedView.SelectedModel = Model.ExperimentModelSelected;
            }
            else
            {
                SelectedView.SelectedModel = Model.VerificationEditingModel;
            }
        }

        #endregion
    }
}
