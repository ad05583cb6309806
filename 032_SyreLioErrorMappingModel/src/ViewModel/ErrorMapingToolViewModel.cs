using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel.Commands;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// Tool model of the error mapping tool. It holds the mapping of the selected device (the
    /// drive's table, or the six GMAS tables), builds each table's points whenever its parameters
    /// change, tracks unsaved changes and keeps the mapping in its file.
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
            var model = new ErrorMappingModel();
            if (IsDrive)
            {
                var drive = new DriveErrorMappingEditingModel();
                model.DeviceEditingModel = drive;
                model.EditingModelSelected = drive;
            }
            else
            {
                var gmas = new GMASErrorMappingEditingModel();
                model.DeviceEditingModel = gmas;
                model.EditingModelSelected = gmas.GmasSelectedTable;
            }
            MappingFilePath = null;
            Model = model;
        }

        /// <summary>
        /// Shows the mapping read from the file; IsDrive follows the file's device.
        /// </summary>
        public void OpenMapping(string path)
        {
            IDeviceErrorMappingEditingModel device = ErrorMappingUtility.LoadMappingFile(path);
            var model = new ErrorMappingModel();
            model.DeviceEditingModel = device;
            var drive = device as DriveErrorMappingEditingModel;
            if (drive != null)
            {
                model.EditingModelSelected = drive;
            }
            else
            {
                model.EditingModelSelected = ((GMASErrorMappingEditingModel)device).GmasSelectedTable;
            }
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
        private void UpdateSelectedViewModel()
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
