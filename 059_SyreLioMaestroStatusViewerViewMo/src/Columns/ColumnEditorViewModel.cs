/*
 * Backs a dialog for choosing, ordering and renaming the status-grid columns. It keeps an ordered
 * list of chosen columns (CurrentColumns) and a sorted, filtered list of the columns not yet
 * chosen (AvailableColumns). AvailableColumns is rebuilt from one of three static catalogs
 * whenever CurrentColumns changes, and each change also raises the Is*Accessible flags through
 * UpdateUI. The Settings setter loads the columns without the device-number column, and OK writes
 * them back with that column put first again. Open and Save go through MaestroStatusViewerSettings
 * serialization, and OK or Cancel ends in Result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.Core.WPF;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.MaestroStatusViewer.ViewModel.Properties;
using SyreLio.MaestroStatusViewer.ViewModel.Settings;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{

    /// <summary>
    /// ColumnEditorViewModel
    /// </summary>
    public class ColumnEditorViewModel : DependencyObject, INotifyPropertyChanged, IHelpService
    {
        /// <summary>
        /// Limit used only by IsAddColumnCommandAccessible. Its check is strict, so with 12 current
        /// columns two more can be added (12 + 2 = 14 &lt; 15) but three cannot (12 + 3 = 15).
        /// </summary>
        public const int MaxColumnsNumber = 15;
        #region Static fields ...

        /// <summary>
        /// Catalog used when no Maestro is set. It holds every column from the CAN and EtherCAT
        /// catalogs except the EtherCAT state column. The device-number column is in none of the
        /// catalogs because it is handled apart from the editable list.
        /// </summary>
        private static readonly ObservableCollection<string> AllAvailableColumns =
            new ObservableCollection<string>
            {
                Resources.DeviceNameHeader,
                Resources.PlcStatusHeader,
                Resources.MotionStatusHeader,
                Resources.MotorStatusHeader,
                Resources.OpModeHeader,
                Resources.ActualPositionHeader,
                Resources.ActualVelocityHeader,
                Resources.ActiveCurrentHeader,
                Resources.TemperatureHeader,
                Resources.TargetPositionHeader,
                Resources.VelocityCommandHeader,
                Resources.TargetVelocityHeader,
                Resources.TargetTorqueHeader,
                Resources.AcDcHeader,
                Resources.ControlWordHeader,
                Resources.StatusWordHeader,
                Resources.DigitalInputsHeader,
                Resources.DigitalOutputsHeader,
                Resources.AnalogInputHeader,
                Resources.DCBusVoltageHeader,
                Resources.SerialNumberHeader,
                Resources.InputPortHeader,
                Resources.OutputPortHeader,
                Resources.NodeIDHeader,
                Resources.OnNetworkHeader,
            };

        /// <summary>
        /// Catalog for a CAN Maestro: the generic set without the input and output port columns.
        /// </summary>
        private static readonly ObservableCollection<string> AllAvailableColumnsCAN =
            new ObservableCollection<string>
        {
            Resources.DeviceNameHeader,
            Resources.PlcStatusHeader,
            Resources.MotionStatusHeader,
            Resources.MotorStatusHeader,
            Resources.OpModeHeader,
            Resources.ActualPositionHeader,
            Resources.ActualVelocityHeader,
            Resources.ActiveCurrentHeader,
            Resources.TemperatureHeader,
            Resources.TargetPositionHeader,
            Resources.VelocityCommandHeader,
            Resources.TargetVelocityHeader,
            Resources.TargetTorqueHeader,
            Resources.AcDcHeader,
            Resources.ControlWordHeader,
            Resources.StatusWordHeader,
            Resources.DigitalInputsHeader,
            Resources.DigitalOutputsHeader,
            Resources.AnalogInputHeader,
            Resources.DCBusVoltageHeader,
            Resources.SerialNumberHeader,

            Resources.NodeIDHeader,
            Resources.OnNetworkHeader,
        };

        /// <summary>
        /// Catalog for a non-CAN Maestro: the generic set without the node ID and on-network
        /// columns, plus the EtherCAT state column.
        /// </summary>
        private static readonly ObservableCollection<string> AllAvailableColumnsEtherCAT =
            new ObservableCollection<string>
        {
            Resources.DeviceNameHeader,
            Resources.PlcStatusHeader,
            Resources.MotionStatusHeader,
            Resources.MotorStatusHeader,
            Resources.OpModeHeader,
            Resources.ActualPositionHeader,
            Resources.ActualVelocityHeader,
            Resources.ActiveCurrentHeader,
            Resources.TemperatureHeader,
            Resources.TargetPositionHeader,
            Resources.VelocityCommandHeader,
            Resources.TargetVelocityHeader,
            Resources.TargetTorqueHeader,
            Resources.AcDcHeader,
            Resources.ControlWordHeader,
            Resources.StatusWordHeader,
            Resources.DigitalInputsHeader,
            Resources.DigitalOutputsHeader,
            Resources.AnalogInputHeader,
            Resources.DCBusVoltageHeader,
            Resources.SerialNumberHeader,

            Resources.EcatStateHeader,
            Resources.InputPortHeader,
            Resources.OutputPortHeader,
        };
        #endregion
        #region Fields  ...
        /// <summary>
        /// Starts as OK and changes only when the OK or Cancel handler runs.
        /// </summary>
        private MessageBoxResult _result = MessageBoxResult.OK;
        private ObservableCollection<string> _currentColumns;
        private ObservableCollection<string> _availableColumns;
        private MaestroStatusViewerSettings _settings;
        /// <summary>
        /// Holds the Maestro weakly, so the editor does not keep the target model alive; once it is
        /// collected, AllColumns falls back to the generic catalog.
        /// </summary>
        private WeakReference _weakRef;
        private string _currentColumnSelected;
        private string _availableColumnSelected;
        private string _configFilePath;
        private string _columnFilter;
        private string _textEditing;
        private bool _isEditing;
        /// <summary>
        /// Command backing fields, all created in Initialization; none has a can-execute predicate,
        /// so enabling is exposed through the Is*Accessible properties instead.
        /// </summary>
        private RelayCommand _cancelCommand;
        private RelayCommand _okCommand;
        private RelayCommand _addColumnCommand;
        private RelayCommand _deleteColumnCommand;
        private RelayCommand _deleteAllColumnsCommand;
        private RelayCommand _moveUpColumnCommand;
        private RelayCommand _moveDownColumnCommand;
        private RelayCommand _defaultColumnsCommand;
        private RelayCommand _openConfigFileCommand;
        private RelayCommand _saveConfigFileCommand;
        private RelayCommand _saveConfigFileAsCommand;
        private RelayCommand _renameColumnCommand;
        private RelayCommand<Tuple<string, string>> _moveColumnCommand;
        #endregion

        /// <summary>
        /// Registers the two multi-selection lists as dependency properties so the view can bind
        /// its list box selections to them. They have no change callback; selection changes reach
        /// UpdateUI through the ListBoxSelectionEvent subscription instead.
        /// </summary>
        static ColumnEditorViewModel()
        {
            // STATIC CONSTRUCTOR
            CurrentSelectedColumnsCollectionProperty = DependencyProperty.Register(
              "CurrentSelectedColumnsCollection",
              typeof(ObservableCollection<string>),
              typeof(ColumnEditorViewModel),
              new UIPropertyMetadata(new ObservableCollection<string>()));

            AvailableSelectedColumnsCollectionProperty = DependencyProperty.Register("AvailableSelectedColumnsCollection",
              typeof(ObservableCollection<string>),
              typeof(ColumnEditorViewModel),
              new UIPropertyMetadata(new ObservableCollection<string>()));
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ColumnEditorViewModel(MaestroStatusViewerSettings settings, MaestroTargetModel maestro = null, string columnFilter = "")
        {
            // Commands are created and the subscription made before any property is set. Maestro
            // is set before Settings because the Settings setter calls RefreshAvailableColumns,
            // which picks its catalog through Maestro. ColumnFilter then rebuilds the available
            // list once more with the filter applied.
            Initialization();

            // set properties values
            Maestro         = maestro;
            Settings        = settings;
            ColumnFilter    = columnFilter;
        }
        private void Initialization()
        {
            OKCommand = new RelayCommand(OnOKCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            AddColumnCommand = new RelayCommand(OnAddColumnCommand);
            DeleteColumnCommand = new RelayCommand(OnDeleteColumnCommand);
            DeleteAllColumnsCommand = new RelayCommand(OnDeleteAllColumnsCommand);
            MoveUpColumnCommand = new RelayCommand(OnMoveUpColumnCommand);
            MoveDownColumnCommand = new RelayCommand(OnMoveDownColumnCommand);
            DefaultColumnsCommand = new RelayCommand(OnDefaultColumnsCommand);
            OpenConfigFileCommand = new RelayCommand(OnOpenConfigFileCommand);
            SaveConfigFileCommand = new RelayCommand(OnSaveConfigFileCommand);
            SaveConfigFileAsCommand = new RelayCommand(OnSaveConfigFileAsCommand);
            RenameColumnCommand = new RelayCommand(OnRenameColumnCommand);

            MoveColumnCommand = new RelayCommand<Tuple<string, string>>(OnMoveColumnCommand);

            // The handler ignores the list box it receives and only calls UpdateUI, so a selection
            // change in either list re-evaluates every enable flag.
            Messenger.Instance.GetEvent<ListBoxSelectionEvent>().Subscribe(OnListBoxSelection, ThreadOption.UIThread);
        }

        public MaestroTargetModel Maestro
        {
            get
            {
                // A dead or missing reference yields null, which AllColumns treats the same as
                // having no Maestro.
                if (_weakRef == null || !_weakRef.IsAlive)
                {
                    return null;
                }
                return _weakRef.Target as MaestroTargetModel;
            }
            set { _weakRef = value == null ? null : new WeakReference(value); }
        }

        /// <summary>
        /// Starting folder for the open and save dialogs when ConfigFilePath does not name an
        /// existing file.
        /// </summary>
        public string LoadSavePath { get; set; }

        public MessageBoxResult Result
        {
            get => _result;
            set
            {
                // Notification is raised only on a real change, so setting Cancel twice raises it
                // once.
                if (_result == value)
                {
                    return;
                }
                _result = value;
                OnPropertyChanged(nameof(Result));
            }
        }

        public MaestroStatusViewerSettings Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                // With null settings or a null Columns list the current columns are left as they
                // were; only the notification below is raised.
                if ((_settings != null) && (_settings.Columns != null))
                {
                    var columns = new ObservableCollection<string>();
                    // The device-number column is stripped here and put back at index 0 by
                    // OnOKCommand and SaveConfigFile, so the user can neither move nor delete it.
                    // The settings object itself is not changed until OK.
                    foreach (var column in _settings.Columns.Where(column => column != Resources.DeviceNumberHeader))
                    {
                        columns.Add(column);
                    }
                    // A new collection is assigned rather than filled in place so the setter
                    // rewires the CollectionChanged handler. Assignment does not rebuild
                    // AvailableColumns, hence the explicit call below.
                    CurrentColumns = columns;
                    if (CurrentColumns.Count > 0)
                    {
                        CurrentColumnSelected = CurrentColumns[0];
                    }
                    RefreshAvailableColumns();
                }
                OnPropertyChanged(nameof(Settings));
            }
        }

        public ObservableCollection<string> AllColumns
        {
            get
            {
                // CAN check first, then EtherCAT as the default for any non-CAN Maestro.
                if (Maestro != null)
                {
                    if (!Maestro.IsCanMaestro())
                    {
                        return AllAvailableColumnsEtherCAT;
                    }
                    return AllAvailableColumnsCAN;
                }

                return AllAvailableColumns;
            }
        }

        public ObservableCollection<string> CurrentColumns
        {
            get => _currentColumns;

            set
            {
                // Unhooks the old list before hooking the new one, so only the current list drives
                // RefreshAvailableColumns.
                if (_currentColumns != null)
                {
                    _currentColumns.CollectionChanged -= OnCurrentColumnsChanged;
                }

                _currentColumns = value;

                if (_currentColumns != null)
                {
                    _currentColumns.CollectionChanged += OnCurrentColumnsChanged;
                }

                OnPropertyChanged(nameof(CurrentColumns));
                UpdateUI();
            }
        }

        public string CurrentColumnSelected
        {
            get => _currentColumnSelected;

            set
            {
                _currentColumnSelected = value;
                OnPropertyChanged(nameof(CurrentColumnSelected));
                OnPropertyChanged(nameof(CurrentColumnSelectedIndex));
                // Any change of selected column ends an in-progress rename without applying it.
                IsEditing = false;
                UpdateUI();
            }
        }

        public int CurrentColumnSelectedIndex
        {
            get
            {
                // -1 for a null or empty list, and also when the selected value is no longer in
                // the list, because IndexOf returns -1.
                return (CurrentColumns != null) && (CurrentColumns.Count != 0) ? CurrentColumns.IndexOf(CurrentColumnSelected) : -1;
            }
        }

        public static readonly DependencyProperty CurrentSelectedColumnsCollectionProperty;

        /// <summary>
        /// Multi-selection of the chosen-columns list, filled by the view; the move, delete and
        /// rename commands read it, while CurrentColumnSelected holds the single focused item.
        /// </summary>
        public ObservableCollection<string> CurrentSelectedColumnsCollection
        {
            get { return (ObservableCollection<string>)GetValue(CurrentSelectedColumnsCollectionProperty); }
            set { SetValue(CurrentSelectedColumnsCollectionProperty, value); }
        }

        public ObservableCollection<string> AvailableColumns
        {
            get => _availableColumns;
            set
            {
                _availableColumns = value;
                OnPropertyChanged(nameof(AvailableColumns));
            }
        }

        public string AvailableColumnSelected
        {
            get => _availableColumnSelected;

            set
            {
                _availableColumnSelected = value;
                OnPropertyChanged(nameof(AvailableColumnSelected));
                OnPropertyChanged(nameof(AvailableColumnSelectedIndex));
                UpdateUI();
            }
        }

        public int AvailableColumnSelectedIndex
        {
            get
            {
                return (AvailableColumns != null) && (AvailableColumns.Count != 0) ? AvailableColumns.IndexOf(AvailableColumnSelected) : -1;
            }
        }

        public static readonly DependencyProperty AvailableSelectedColumnsCollectionProperty;

        /// <summary>
        /// Multi-selection of the available list, read by the add command.
        /// </summary>
        public ObservableCollection<string> AvailableSelectedColumnsCollection
        {
            get { return (ObservableCollection<string>)GetValue(AvailableSelectedColumnsCollectionProperty); }
            set { SetValue(AvailableSelectedColumnsCollectionProperty, value); }
        }

        public string ConfigFilePath
        {
            get => _configFilePath;

            set
            {
                // The file name, directory and window title are all derived from this path, so
                // each of them is notified here.
                _configFilePath = value;
                OnPropertyChanged(nameof(ConfigFilePath));
                OnPropertyChanged(nameof(ConfigFileName));
                OnPropertyChanged(nameof(ConfigFileDir));
                OnPropertyChanged(nameof(WindowTitle));
                UpdateUI();
            }
        }

        public string ConfigFileName
        {
            get
            {
                try
                {
                    // Returns null for a null path; the catch turns a path the Path API rejects
                    // into an empty name.
                    return Path.GetFileNameWithoutExtension(ConfigFilePath);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string ConfigFileDir
        {
            get
            {
                try
                {
                    return Path.GetDirectoryName(ConfigFilePath);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string WindowTitle
        {
            get
            {
                // An empty or null name gives the plain title; for a path ending in "axes.xml" the
                // title gets " - axes" added.
                return string.IsNullOrEmpty(ConfigFileName) ? Resources.ColumnEditorTitle : $"{Resources.ColumnEditorTitle} - {ConfigFileName}";
            }
        }

        public string ColumnFilter
        {
            get => _columnFilter;
            set
            {
                // Filtering is a case-insensitive substring match in RefreshAvailableColumns; a
                // null or whitespace filter shows every unused column.
                _columnFilter = value;
                OnPropertyChanged(nameof(ColumnFilter));
                RefreshAvailableColumns();
                UpdateUI();
            }
        }

        public RelayCommand OKCommand
        {
            get => _okCommand;
            set
            {
                _okCommand = value;
                OnPropertyChanged(nameof(OKCommand));
            }
        }

        /// <summary>
        /// OKCommand
        /// </summary>
        private void OnOKCommand()
        {
            // Nothing to save or nothing chosen ends the dialog as Cancel, so the caller leaves
            // its settings untouched.
            if ((Settings == null) || (CurrentColumns == null) || (CurrentColumns.Count == 0))
            {
                Result = MessageBoxResult.Cancel;
                return;
            }

            var tempColumns = new List<string>();
            tempColumns.AddRange(CurrentColumns);
            // The device-number column is put back in front before comparing, because the settings
            // list carries it and the editable list does not. Current [A, B] becomes
            // [DeviceNumber, A, B].
            tempColumns.Insert(0, Resources.DeviceNumberHeader);
            // An unchanged list is reported as Cancel, so OK means the settings really changed.
            if (Settings.IsSameColumns(tempColumns))
            {
                Result = MessageBoxResult.Cancel;
                return;
            }
            Settings.Columns = tempColumns;
            Result = MessageBoxResult.OK;
        }

        /// <summary>
        /// Same rule as the save commands: at least one chosen column.
        /// </summary>
        public bool IsOKCommandAccessible => ((CurrentColumns != null) && (CurrentColumns.Count > 0));

        public RelayCommand CancelCommand
        {
            get => _cancelCommand;
            set
            {
                _cancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }

        /// <summary>
        /// CancelCommand
        /// </summary>
        private void OnCancelCommand()
        {
            Result = MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Cancel, Open and Defaults are always enabled.
        /// </summary>
        public bool IsCancelCommandAccessible => true;

        public RelayCommand SaveConfigFileCommand
        {
            get => _saveConfigFileCommand;
            set
            {
                _saveConfigFileCommand = value;
                OnPropertyChanged(nameof(SaveConfigFileCommand));
            }
        }

        /// <summary>
        /// SaveConfigFileCommand
        /// </summary>
        private void OnSaveConfigFileCommand()
        {
            // A blank path falls through to Save As. Otherwise the file is written with
            // autoReplace true, so saving again to the same file asks no question.
            if (string.IsNullOrWhiteSpace(ConfigFilePath))
            {
                OnSaveConfigFileAsCommand();
                return;
            }

            SaveConfigFile(true);
        }

        public bool IsSaveConfigFileCommandAccessible => ((CurrentColumns != null) && (CurrentColumns.Count > 0));


        public RelayCommand SaveConfigFileAsCommand
        {
            get => _saveConfigFileAsCommand;
            set
            {
                _saveConfigFileAsCommand = value;
                OnPropertyChanged(nameof(SaveConfigFileAsCommand));
            }
        }

        /// <summary>
        /// SaveConfigFileAsCommand
        /// </summary>
        private void OnSaveConfigFileAsCommand()
        {
            // The dialog's own overwrite prompt is off because SaveConfigFile(false) asks before
            // replacing.
            var dialog = new SaveFileDialog { Filter = "XML file (*.xml)|*.xml", DefaultExt = ".xml", OverwritePrompt = false };
            // An existing file seeds the dialog with its own name and folder; otherwise the
            // model's default file name and LoadSavePath are used.
            if (File.Exists(ConfigFilePath))
            {
                dialog.FileName = ConfigFilePath;
                dialog.InitialDirectory = ConfigFileDir;
            }
            else
            {
                dialog.FileName = MaestroStatusViewerToolModel.ConfigFileDefault(Maestro);
                dialog.InitialDirectory = LoadSavePath;
            }

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit false stops here.
            if (result == false)
            {
                return;
            }

            // The path is set before writing because SaveConfigFile reads the path and its folder
            // from ConfigFilePath.
            ConfigFilePath = dialog.FileName;
            SaveConfigFile(false);
        }

        public bool IsSaveConfigFileAsCommandAccessible => ((CurrentColumns != null) && (CurrentColumns.Count > 0));

        public RelayCommand OpenConfigFileCommand
        {
            get => _openConfigFileCommand;
            set
            {
                _openConfigFileCommand = value;
                OnPropertyChanged(nameof(OpenConfigFileCommand));
            }
        }

        /// <summary>
        /// OpenConfigFileCommand
        /// </summary>
        private void OnOpenConfigFileCommand()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "XML file (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultExt = ".xml",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };
            if (File.Exists(ConfigFilePath))
            {
                dialog.FileName = ConfigFilePath;
                dialog.InitialDirectory = ConfigFileDir;
            }
            else
            {
                dialog.FileName = MaestroStatusViewerToolModel.ConfigFileDefault(Maestro);
                dialog.InitialDirectory = LoadSavePath;
            }

            var result = dialog.ShowDialog();
            if (result == false)
            {
                return;
            }

            var fileName = dialog.FileName;
            // Checked again after the dialog, with a load error shown if the file is gone.
            if (!File.Exists(fileName))
            {
                MaestroStatusViewerErrors.ShowErrorMessage(
                    MaestroStatusViewerErrors.IdLoadConfigurationFile, fileName);
                return;
            }
            // Snapshot of the list, used to restore it if deserialization or the reload throws.
            var previousColumns = CurrentColumns.ToList();
            try
            {
                var newSettings = MaestroStatusViewerSettings.Deserialize(fileName);
                // A null or column-less result returns before anything is cleared, so the current
                // list stays as it was.
                if ((newSettings == null) || (newSettings.ColumnsCount == 0))
                {
                    MaestroStatusViewerErrors.ShowErrorMessage(
                        MaestroStatusViewerErrors.IdLoadConfigurationFile, Resources.Invalid_Configuration_File);
                    return;
                }
                // The list is cleared and refilled in place so the bound collection and its
                // handler stay the same. Each Clear and Add raises CollectionChanged, which
                // rebuilds AvailableColumns.
                CurrentColumns.Clear();
                foreach (var column in newSettings.Columns.Where(column => column != Resources.DeviceNumberHeader))
                {
                    CurrentColumns.Add(column);
                }
                if (CurrentColumns.Count > 0)
                {
                    CurrentColumnSelected = CurrentColumns[0];
                }
                // The path changes only after a successful load, so a failed open keeps the old
                // title and save target.
                ConfigFilePath = fileName;
            }
            catch (Exception e)
            {
                MaestroStatusViewerErrors.ShowErrorMessage(
                    MaestroStatusViewerErrors.IdLoadConfigurationFile, $"{fileName} - {e.Message}");
                // The error is shown and the previous columns are put back.
                CurrentColumns.Clear();
                foreach (var column in previousColumns)
                {
                    CurrentColumns.Add(column);
                }
            }
        }

        public bool IsOpenConfigFileCommandAccessible => true;

        public RelayCommand DefaultColumnsCommand
        {
            get => _defaultColumnsCommand;
            set
            {
                _defaultColumnsCommand = value;
                OnPropertyChanged(nameof(DefaultColumnsCommand));
            }
        }

        /// <summary>
        /// DefaultColumnsCommand
        /// </summary>
        private void OnDefaultColumnsCommand()
        {
            // Defaults come from the settings class for the current Maestro, which may be null;
            // the device-number column is stripped the same way as in the Settings setter.
            var columns = MaestroStatusViewerSettings.GetDefaultColumns(Maestro);
            CurrentColumns.Clear();
            foreach (var column in columns.Where(column => column != Resources.DeviceNumberHeader))
            {
                CurrentColumns.Add(column);
            }
            if (CurrentColumns.Count > 0)
            {
                CurrentColumnSelected = CurrentColumns[0];
            }
            // The list no longer matches any file, so the path is cleared; the title drops the
            // file name and Save behaves as Save As.
            ConfigFilePath = string.Empty;
        }

        public bool IsDefaultColumnsCommandAccessible => true;

        public RelayCommand MoveUpColumnCommand
        {
            get => _moveUpColumnCommand;
            set
            {
                _moveUpColumnCommand = value;
                OnPropertyChanged(nameof(MoveUpColumnCommand));
            }
        }

        /// <summary>
        /// MoveUpColumnCommand
        /// </summary>
        private void OnMoveUpColumnCommand()
        {
            // The selection comes back sorted by list position, top first, so each item moves into
            // the slot above it. For [A, B, C, D] with B and C selected, B moves to give [B, A, C,
            // D], then C moves to give [B, C, A, D].
            var selectedColumns = GetCurrentColumnSelection();
            if (selectedColumns == null)
            {
                return;
            }

            for (var i = 0; i < selectedColumns.Count; i++)
            {
                var ndx = GetCurrentColumnIndex(selectedColumns[i]);
                // An item already at index 0 is left in place; the enable check below keeps the
                // command off in that case.
                if (ndx > 0)
                {
                    CurrentColumns.RemoveAt(ndx);
                    CurrentColumns.Insert(ndx - 1, selectedColumns[i]);
                }
            }
            // A new collection with the same items replaces the selection property after the
            // remove and insert calls.
            CurrentSelectedColumnsCollection = new ObservableCollection<string>(selectedColumns);
        }

        public bool IsMoveUpColumnCommandAccessible
        {
            get
            {
                var selectedColumns = GetCurrentColumnSelection();
                if (selectedColumns == null)
                {
                    return false;
                }
                // Uses the topmost selected item, since it is the one that would hit index 0.
                var ndx = GetCurrentColumnIndex(selectedColumns[0]);

                return ndx > 0;
            }
        }

        public RelayCommand MoveDownColumnCommand
        {
            get => _moveDownColumnCommand;
            set
            {
                _moveDownColumnCommand = value;
                OnPropertyChanged(nameof(MoveDownColumnCommand));
            }
        }

        /// <summary>
        /// MoveDownColumnCommand
        /// </summary>
        private void OnMoveDownColumnCommand()
        {
            var selectedColumns = GetCurrentColumnSelection();
            if (selectedColumns == null)
            {
                return;
            }

            var columnCount = CurrentColumns.Count;
            // Walks bottom-up so the lowest item moves first and the others don't jump over it.
            // For [A, B, C, D] with B and C selected, C moves to give [A, B, D, C], then B moves
            // to give [A, D, B, C].
            for (var i = selectedColumns.Count - 1; i >= 0; i--)
            {
                var ndx = GetCurrentColumnIndex(selectedColumns[i]);
                if ((ndx >= 0) && (ndx < columnCount - 1))
                {
                    CurrentColumns.RemoveAt(ndx);
                    CurrentColumns.Insert(ndx + 1, selectedColumns[i]);
                }
            }
            CurrentSelectedColumnsCollection = new ObservableCollection<string>(selectedColumns);
        }

        public bool IsMoveDownColumnCommandAccessible
        {
            get
            {
                var selectedColumns = GetCurrentColumnSelection();
                if (selectedColumns == null)
                {
                    return false;
                }
                // Uses the bottommost selected item, since it is the one that would pass the last
                // index.
                var ndx = GetCurrentColumnIndex(selectedColumns[selectedColumns.Count - 1]);
                var columnCount = CurrentColumns.Count;

                return ((ndx >= 0) && (ndx < columnCount - 1));
            }
        }

        /// <summary>
        /// drag and drop moving of columns
        /// </summary>
        public RelayCommand<Tuple<string, string>> MoveColumnCommand
        {
            get => _moveColumnCommand;
            set
            {
                _moveColumnCommand = value;
                OnPropertyChanged(nameof(MoveColumnCommand));
            }
        }

        /// <summary>
        /// Item1 is the dragged column and Item2 the column it is dropped on. Both indexes are
        /// taken before removal, so in [A, B, C, D] dropping A on C gives [B, C, A, D] (after the
        /// target), while dropping D on B gives [A, D, B, C] (before it).
        /// </summary>
        private void OnMoveColumnCommand(Tuple<string, string> param)
        {
            if (param == null)
            {
                return;
            }

            var columnCount = CurrentColumns.Count;
            if (columnCount == 0)
            {
                return;
            }

            var ndx1 = CurrentColumns.IndexOf(param.Item1);
            // Columns not in the list give -1 from IndexOf and abort the move; the upper bound
            // check cannot fail after a successful IndexOf.
            if ((ndx1 < 0) || (ndx1 >= columnCount))
            {
                return;
            }

            var ndx2 = CurrentColumns.IndexOf(param.Item2);
            if ((ndx2 < 0) || (ndx2 >= columnCount))
            {
                return;
            }

            CurrentColumns.RemoveAt(ndx1);
            CurrentColumns.Insert(ndx2, param.Item1);
            // The moved column becomes the focused one, which also ends any rename.
            CurrentColumnSelected = param.Item1;
        }

        public RelayCommand AddColumnCommand
        {
            get => _addColumnCommand;
            set
            {
                _addColumnCommand = value;
                OnPropertyChanged(nameof(AddColumnCommand));
            }
        }

        /// <summary>
        /// AddColumnCommand
        /// </summary>
        private void OnAddColumnCommand()
        {
            // Added columns arrive in their order in the available list, not in click order.
            var selectedColumns = GetAvailableColumnSelection();
            if (selectedColumns == null)
            {
                return;
            }

            var crIndex = CurrentColumnSelectedIndex;
            var avIndex = AvailableColumnSelectedIndex;

            // With no focused column, they are appended when DropToBottom is set or the list is
            // empty, and put at the top otherwise. With a focused column they go in front of it.
            if (crIndex == -1)
            {
                if (DropToBottom || CurrentColumns.Count == 0)
                {
                    crIndex = AddColumns(selectedColumns);                    
                }
                else
                {
                    crIndex = 0;
                    InsertColumns(crIndex, selectedColumns);
                }
            }
            else
            {
                InsertColumns(crIndex, selectedColumns);
            }

            // crIndex now points at the first inserted column, so that one gets the focus. avIndex
            // reselects the same position in the available list, which the additions have already
            // rebuilt, so a neighbour of the added items is chosen, clamped to the list.
            SelectCurrentColumn(crIndex);
            SelectAvailableColumn(avIndex);
        }

        private int AddColumns(List<string> columns)
        {
            foreach (var column in columns)
            {
                CurrentColumns.Add(column);
            }
            // Index of the first added column, later passed to SelectCurrentColumn.
            return CurrentColumns.IndexOf(columns[0]);
        }

        private void InsertColumns(int crIndex, List<string> columns)
        {
            var pos = crIndex;
            foreach (var column in columns)
            {
                // pos++ keeps the batch in order. Inserting [X, Y] at 2 puts X at 2 and Y at 3,
                // and the column that was at 2 moves to 4.
                CurrentColumns.Insert(pos++, column);
            }
        }

        /// <summary>
        /// Set by the view; chooses append rather than insert at the top when nothing is focused.
        /// </summary>
        public bool DropToBottom { get; set; }

        public bool IsAddColumnCommandAccessible
        {
            get
            {
                var selectedColumns = GetAvailableColumnSelection();
                if (selectedColumns == null)
                {
                    return false;
                }

                // A null current list allows adding. Otherwise the total after adding must stay
                // below MaxColumnsNumber, and no selected column may already be in the list (exact
                // string match).
                return (CurrentColumns == null) || ((CurrentColumns.Count + selectedColumns.Count < MaxColumnsNumber) && selectedColumns.All(column => !CurrentColumns.Contains(column)));
            }
        }

        public RelayCommand DeleteColumnCommand
        {
            get => _deleteColumnCommand;
            set
            {
                _deleteColumnCommand = value;
                OnPropertyChanged(nameof(DeleteColumnCommand));
            }
        }

        /// <summary>
        /// DeleteColumnCommand
        /// </summary>
        private void OnDeleteColumnCommand()
        {
            var selectedColumns = GetCurrentColumnSelection();
            if (selectedColumns == null)
            {
                return;
            }

            // These are the focused positions, not the multi-selection; after removal they are
            // clamped back into range. In [A, B, C] with C focused at 2 and deleted, index 2 is
            // past the end, so B is selected.
            var crIndex = CurrentColumnSelectedIndex;           
            var avIndex = AvailableColumnSelectedIndex;

            foreach (var column in selectedColumns)
            {
                // Remove uses string equality, so each selected value is removed once.
                CurrentColumns.Remove(column);
            }

            SelectCurrentColumn(crIndex);
            SelectAvailableColumn(avIndex);
        }

        public bool IsDeleteColumnCommandAccessible => ((CurrentSelectedColumnsCollection != null) && (CurrentSelectedColumnsCollection.Count != 0));


        public RelayCommand DeleteAllColumnsCommand
        {
            get => _deleteAllColumnsCommand;
            set
            {
                _deleteAllColumnsCommand = value;
                OnPropertyChanged(nameof(DeleteAllColumnsCommand));
            }
        }

        /// <summary>
        /// DeleteAllColumnsCommand
        /// </summary>
        private void OnDeleteAllColumnsCommand()
        {
            // Clear raises a single reset, which refills AvailableColumns with every unfiltered
            // catalog column before the first one is selected.
            CurrentColumns.Clear();
            if (AvailableColumns.Count > 0)
            {
                AvailableColumnSelected = AvailableColumns[0];
            }
        }

        public bool IsDeleteAllColumnsCommandAccessible => ((CurrentColumns != null) && (CurrentColumns.Count != 0));

        public RelayCommand RenameColumnCommand
        {
            get => _renameColumnCommand;
            set
            {
                _renameColumnCommand = value;
                OnPropertyChanged(nameof(RenameColumnCommand));
            }
        }

        /// <summary>
        /// RenameColumnCommand
        /// </summary>
        private void OnRenameColumnCommand()
        {
            // Checked again here because the command has no can-execute predicate.
            if (!IsRenameColumnCommandAccessible)
            {
                return;
            }
            IsEditing = true;
            // Edit mode starts with the focused column's header text, passed through
            // TrimHeaderValue.
            SetTextEditingValue(ColumnHelper.GetHeaderByColumn(CurrentColumnSelected));
        }

        public bool IsRenameColumnCommandAccessible
        {
            get
            {
                // No second rename while one is open; the rename also needs exactly one selected
                // item and a focused column.
                if (IsEditing)
                {
                    return false;
                }

                if ((CurrentColumns == null) || (CurrentColumns.Count == 0))
                {
                    return false;
                }

                if ((CurrentSelectedColumnsCollection == null) || (CurrentSelectedColumnsCollection.Count != 1))
                {
                    return false;
                }

                return !string.IsNullOrEmpty(CurrentColumnSelected);
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }

        /// <summary>
        /// The view commits the edited text here: it is cleaned, edit mode ends, and the column is
        /// renamed from the stored text.
        /// </summary>
        public string TextEditing
        {
            get => _textEditing;
            set
            {
                // If the cleaned text is empty, _textEditing keeps its earlier value. Typing only
                // "<>" therefore renames the column to the text it had when editing began.
                SetTextEditingValue(value);
                IsEditing = false;
                RenameCurrentColumn(TextEditing);
            }
        }

        public void SetTextEditingValue(string newValue)
        {
            newValue = TrimHeaderValue(newValue);
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }

            _textEditing = newValue;
            OnPropertyChanged(nameof(TextEditing));
        }

        /// <summary>
        /// Replaces each of [ ] &lt; &gt; # with a space, returns empty as soon as only whitespace
        /// remains, and trims the result. " [Speed]#" becomes "Speed", and "[#]" becomes empty.
        /// </summary>
        public static string TrimHeaderValue(string newValue)
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }

            newValue = newValue.Replace('[', ' ');
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }
            newValue = newValue.Replace(']', ' ');
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }
            newValue = newValue.Replace('<', ' ');
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }
            newValue = newValue.Replace('>', ' ');
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }
            newValue = newValue.Replace('#', ' ');
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return string.Empty;
            }

            return newValue.Trim();
        }

        public void RenameCurrentColumn(string newValue)
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                return;
            }

            var ndx = CurrentColumnSelectedIndex;
            var column = CurrentColumnSelected;
            // The rename compares against the column's default header, not its current text, so
            // custom names are always measured against the catalog name.
            var defaultHeader = ColumnHelper.GetDefaultHeaderByColumn(column);
            // Case-sensitive invariant comparison: typing the default name exactly restores a
            // customized column, and does nothing to one that was never renamed.
            if (string.Compare(defaultHeader, newValue, StringComparison.InvariantCulture) == 0)
            {
                if (ColumnHelper.HasCustomHeader(column))
                {
                    CurrentColumns[ndx] = defaultHeader;
                }
            }
            else
            {
                // The list item is replaced by the combined header from ColumnHelper. The indexer
                // assignment raises a Replace change, which rebuilds AvailableColumns.
                CurrentColumns[ndx] = ColumnHelper.MakeCustomHeader(defaultHeader, newValue);
            }
        }

        /// <summary>
        /// Turns a renamed focused column back into its default header; a column without a custom
        /// header is left as it is.
        /// </summary>
        public void ResetCurrentColumnToDefault()
        {
            var ndx = CurrentColumnSelectedIndex;
            var column = CurrentColumnSelected;
            if (ColumnHelper.HasCustomHeader(column))
            {
                var newValue = ColumnHelper.GetDefaultHeaderByColumn(column);
                CurrentColumns[ndx] = newValue;
            }
        }

        private void OnListBoxSelection(ListBox listBox)
        {
            UpdateUI();
        }

        /// <summary>
        /// Every add, remove, move, replace or clear of the chosen list passes through here,
        /// keeping AvailableColumns and the enable flags in step with it.
        /// </summary>
        private void OnCurrentColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshAvailableColumns();
            UpdateUI();
        }

        /// <summary>
        /// The Is*Accessible properties are computed on each read, so raising their change
        /// notifications is what makes the view re-query them. This runs after selection, path,
        /// filter and list changes.
        /// </summary>
        public void UpdateUI()
        {
            OnPropertyChanged(nameof(IsOKCommandAccessible));
            OnPropertyChanged(nameof(IsCancelCommandAccessible));
            OnPropertyChanged(nameof(IsAddColumnCommandAccessible));
            OnPropertyChanged(nameof(IsDeleteColumnCommandAccessible));
            OnPropertyChanged(nameof(IsDeleteAllColumnsCommandAccessible));
            OnPropertyChanged(nameof(IsMoveUpColumnCommandAccessible));
            OnPropertyChanged(nameof(IsMoveDownColumnCommandAccessible));
            OnPropertyChanged(nameof(IsDefaultColumnsCommandAccessible));
            OnPropertyChanged(nameof(IsOpenConfigFileCommandAccessible));
            OnPropertyChanged(nameof(IsSaveConfigFileCommandAccessible));
            OnPropertyChanged(nameof(IsSaveConfigFileAsCommandAccessible));
            OnPropertyChanged(nameof(IsRenameColumnCommandAccessible));
        }

        private void RefreshAvailableColumns()
        {
            var columns = new ObservableCollection<string>();
            // Iterates the catalog chosen by AllColumns, so a different Maestro type yields a
            // different set.
            foreach (var allColumn in AllColumns)
            {
                // Chosen columns are matched by their default header, so a renamed column still
                // hides its catalog entry.
                if (!IsCurrentColumn(allColumn))
                {
                    if (string.IsNullOrWhiteSpace(ColumnFilter) ||
                        (allColumn.IndexOf(ColumnFilter, StringComparison.InvariantCultureIgnoreCase) != -1))
                    {
                        columns.Add(allColumn);
                    }
                }
            }

            var oldItem = AvailableColumnSelected;
            // The rebuilt list is sorted with the default string comparer and assigned as a new
            // collection, which raises AvailableColumns.
            AvailableColumns = new ObservableCollection<string>(columns.OrderBy(i => i));

            if (AvailableColumns.Count > 0)
            {
                // The previous selection is kept if it survived the rebuild; otherwise the first
                // entry is selected. An empty result leaves AvailableColumnSelected unchanged.
                AvailableColumnSelected = AvailableColumns.Contains(oldItem) ? oldItem : AvailableColumns[0];
            }
        }

        private bool IsCurrentColumn(string column)
        {
            if ((CurrentColumns == null) || (CurrentColumns.Count == 0))
            {
                return false;
            }
            // Each chosen entry is mapped to its default header before comparing, with
            // case-sensitive invariant comparison.
            return CurrentColumns.Select(ColumnHelper.GetDefaultHeaderByColumn).Any(
                defVal => string.Compare(column, defVal, StringComparison.InvariantCulture) == 0);
        }

        private void SaveConfigFile(bool autoReplace)
        {
            try
            {
                var dir = ConfigFileDir;
                // A path without a folder part is rejected before any disk access; a missing
                // folder is created.
                if (string.IsNullOrWhiteSpace(dir))
                {
                    MaestroStatusViewerErrors.ShowErrorMessage(MaestroStatusViewerErrors.IdSaveConfigurationFile, Resources.Invalid_folder_text);
                    return;
                }

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (File.Exists(ConfigFilePath))
                {
                    // Save As asks before replacing an existing file; plain Save (autoReplace
                    // true) deletes it without asking.
                    if (!autoReplace)
                    {
                        var result = MessageBox.Show(ConfigFilePath + Resources.Do_you_want_to_replace_it,
                            Resources.ColumnEditorTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (result != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    File.Delete(ConfigFilePath);
                }
                // A fresh settings object gets the device-number column first and then the chosen
                // columns. Only this column list is written, not the Settings property.
                var settings = new MaestroStatusViewerSettings();
                settings.Columns.Insert(0, Resources.DeviceNumberHeader);
                settings.Columns.AddRange(CurrentColumns);
                // A false return from Serialize and a thrown exception both end in the same save
                // error id, with the path and, for exceptions, the message.
                if (!settings.Serialize(ConfigFilePath))
                {
                    MaestroStatusViewerErrors.ShowErrorMessage(
                        MaestroStatusViewerErrors.IdSaveConfigurationFile, ConfigFilePath);
                }
            }
            catch (Exception e)
            {
                MaestroStatusViewerErrors.ShowErrorMessage(
                    MaestroStatusViewerErrors.IdSaveConfigurationFile, $"{ConfigFilePath} - {e.Message}");
            }
        }

        public int GetCurrentColumnIndex(string column)
        {
            // -1 both for a null or empty list and for a column not in it.
            return (CurrentColumns == null) || (CurrentColumns.Count == 0) ? -1 : CurrentColumns.IndexOf(column);
        }

        public int GetAvailableColumnIndex(string column)
        {
            return (AvailableColumns == null) || (AvailableColumns.Count == 0) ? -1 : AvailableColumns.IndexOf(column);
        }


        /// <summary>
        /// Returns null when nothing is selected. Otherwise it gives the selected, non-blank items
        /// in list order rather than click order: selecting C then A in [A, B, C] keys them as {0:
        /// A, 2: C} and returns [A, C]. Duplicates are dropped, and of several items not found in
        /// the list only the first, under key -1, is kept.
        /// </summary>
        public List<string> GetCurrentColumnSelection()
        {
            if ((CurrentSelectedColumnsCollection == null) || (CurrentSelectedColumnsCollection.Count == 0))
            {
                return null;
            }

            var list = new SortedDictionary<int, string>();
            foreach (var item in CurrentSelectedColumnsCollection)
            {
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }

                var ndx = GetCurrentColumnIndex(item);
                if (!list.ContainsKey(ndx) && !list.ContainsValue(item))
                {
                    list.Add(ndx, item);
                }
            }

            var columns = new List<string>(list.Values);
            return columns;
        }

        /// <summary>
        /// Same ordering and filtering as GetCurrentColumnSelection, applied to the available list.
        /// </summary>
        public List<string> GetAvailableColumnSelection()
        {
            if ((AvailableSelectedColumnsCollection == null) || (AvailableSelectedColumnsCollection.Count == 0))
            {
                return null;
            }

            var list = new SortedDictionary<int, string>();
            foreach (var item in AvailableSelectedColumnsCollection)
            {
                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }

                var ndx = GetAvailableColumnIndex(item);
                if (!list.ContainsKey(ndx) && !list.ContainsValue(item))
                {
                    list.Add(ndx, item);
                }
            }

            var columns = new List<string>(list.Values);
            return columns;
        }

        /// <summary>
        /// Clamps the index into the list: negative selects the first item, past the end selects
        /// the last, and an empty list selects nothing.
        /// </summary>
        private void SelectCurrentColumn(int crIndex)
        {
            var itemsCount = CurrentColumns.Count;
            if (itemsCount > 0)
            {
                if (crIndex < 0)
                {
                    CurrentColumnSelected = CurrentColumns[0];
                }
                else if (crIndex < itemsCount)
                {
                    CurrentColumnSelected = CurrentColumns[crIndex];
                }
                else
                {
                    CurrentColumnSelected = CurrentColumns[itemsCount - 1];
                }
            }
        }

        /// <summary>
        /// Same clamping as SelectCurrentColumn, for the available list.
        /// </summary>
        private void SelectAvailableColumn(int avIndex)
        {         
            var itemsCount = AvailableColumns.Count;
            if (itemsCount > 0)
            {
                if (avIndex < 0)
                {
                    AvailableColumnSelected = AvailableColumns[0];
                }
                else if (avIndex < itemsCount)
                {
                    AvailableColumnSelected = AvailableColumns[avIndex];
                }
                else
                {
                    AvailableColumnSelected = AvailableColumns[itemsCount - 1];
                }
            }
        }

        #region INotifyPropertyChanged members ...
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised with the given name; [CallerMemberName] fills it in only when a caller omits
            // it, and every call here passes nameof explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Help topic key this editor reports through IHelpService.
        /// </summary>
        public string HelpKey => "MaestroStatusViewerColumnEditor";
    }
}
