using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model.UserUnits;

namespace SyreLio.ECAMTableEditor.Model
{
    /// <summary>
    /// A sheet: the cam tables of one file for one target, with the settings they share. A sheet
    /// always holds at least one table; tables are named "Table 1", "Table 2" and so on.
    /// </summary>
    public class ECAMMultiTablesModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The most tables a sheet takes.
        /// </summary>
        public const int MaxTableCount = 99;

        private string _name;
        private string _filePath;
        private bool _isDirty;
        private ECAMTableModel _selectedTable;
        private bool _viewAllTablePlots;
        private double _masterSpeed = 30000d;
        private TargetModel _masterAxis;
        private PositionDisplayUnits _masterAxisPositionDisplayUnits;
        private VelocityDisplayUnits _masterAxisVelocityDisplayUnits;
        private bool _commonMasterPoints;
        private bool _commonTablePoints;
        private bool _isOneOfTheTablesActive;
        private bool _lockAddOrDeleteTables;
        private bool _isFixingIndexes;

        public ECAMMultiTablesModel(TableTypes tableType)
        {
            TableType = tableType;
            Tables = new ObservableCollection<ECAMTableModel>();

            cmdAddTable = new DelegateCommand(() => TableCount = TableCount + 1,
                () => !LockAddOrDeleteTables && TableCount < MaxTableCount);
            cmdDeleteTable = new DelegateCommand(DeleteSelectedTable,
                () => !LockAddOrDeleteTables && TableCount > 1 && SelectedTable != null);
            cmdDeleteAllTables = new DelegateCommand(() => TableCount = 1,
                () => !LockAddOrDeleteTables && TableCount > 1);

            // The first table is made without events, since no one shows the sheet yet.
            Tables.Add(CreateTable(NewTableName()));
            Tables[0].IsFirstTable = true;
            _selectedTable = Tables[0];
        }

        #region Properties

        public TableTypes TableType { get; private set; }

        public ObservableCollection<ECAMTableModel> Tables { get; private set; }

        /// <summary>
        /// The sheet's name as shown; sheets loaded from a file carry the file name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// The file the sheet was loaded from or saved to; empty for a sheet never saved.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// The file's write time when the sheet last matched it.
        /// </summary>
        public DateTime LastModifiedDateTime { get; set; }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Set while a loader fills the sheet, so the models leave its events alone.
        /// </summary>
        public bool IsBlockEvents { get; set; }

        public ECAMTableModel SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                if (_selectedTable != value)
                {
                    _selectedTable = value;
                    OnPropertyChanged("SelectedTable");
                    ECAMGuiEventData.Publish(ECAMGuiEventTypes.SelectedTableChanged, this);
                }
            }
        }

        public ECAMTableModel FirstTable
        {
            get { return Tables.FirstOrDefault(); }
        }

        /// <summary>
        /// Setting it adds tables at the end or removes them from the end; a sheet keeps at least
        /// one table and at most MaxTableCount.
        /// </summary>
        public int TableCount
        {
            get { return Tables.Count; }
            set
            {
                int count = Math.Max(1, Math.Min(MaxTableCount, value));
                if (count == Tables.Count)
                    return;

                while (Tables.Count < count)
                    Tables.Add(CreateTable(NewTableName()));

                while (Tables.Count > count)
                    RemoveTable(Tables[Tables.Count - 1]);

                TablesChanged();
            }
        }

        public bool ViewAllTablePlots
        {
            get { return _viewAllTablePlots; }
            set
            {
                if (_viewAllTablePlots != value)
                {
                    _viewAllTablePlots = value;
                    OnPropertyChanged("ViewAllTablePlots");
                    IsDirty = true;
                    ECAMGuiEventData.Publish(ECAMGuiEventTypes.ViewAllTablePlotsChanged, this);
                }
            }
        }

        /// <summary>
        /// The master's speed used to draw time charts and to check cycle times.
        /// </summary>
        public double MasterSpeed
        {
            get { return _masterSpeed; }
            set
            {
                if (_masterSpeed != value)
                {
                    _masterSpeed = value;
                    OnPropertyChanged("MasterSpeed");
                    IsDirty = true;
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateCycleTime, this);
                }
            }
        }

        /// <summary>
        /// The axis all GMAS tables of the sheet follow. A network axis also gives the sheet its
        /// units.
        /// </summary>
        public TargetModel MasterAxis
        {
            get { return _masterAxis; }
            set
            {
                if (_masterAxis != value)
                {
                    _masterAxis = value;
                    var networkAxis = value as GMASNetworkTargetModel;
                    if (networkAxis != null)
                    {
                        MasterAxisPositionDisplayUnits = networkAxis.PositionDisplayUnits;
                        MasterAxisVelocityDisplayUnits = networkAxis.VelocityDisplayUnits;
                    }
                    OnPropertyChanged("MasterAxis");
                    IsDirty = true;
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateCycleTime, this);
                }
            }
        }

        /// <summary>
        /// The master units the sheet's values are written in.
        /// </summary>
        public PositionDisplayUnits MasterAxisPositionDisplayUnits
        {
            get { return _masterAxisPositionDisplayUnits; }
            set
            {
                _masterAxisPositionDisplayUnits = value;
                OnPropertyChanged("MasterAxisPositionDisplayUnits");
            }
        }

        public VelocityDisplayUnits MasterAxisVelocityDisplayUnits
        {
            get { return _masterAxisVelocityDisplayUnits; }
            set
            {
                _masterAxisVelocityDisplayUnits = value;
                OnPropertyChanged("MasterAxisVelocityDisplayUnits");
            }
        }

        /// <summary>
        /// Whether all tables share the first table's master points.
        /// </summary>
        public bool CommonMasterPoints
        {
            get { return _commonMasterPoints; }
            set
            {
                if (_commonMasterPoints != value)
                {
                    _commonMasterPoints = value;
                    OnPropertyChanged("CommonMasterPoints");
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Whether all tables share the first table's rows.
        /// </summary>
        public bool CommonTablePoints
        {
            get { return _commonTablePoints; }
            set
            {
                if (_commonTablePoints != value)
                {
                    _commonTablePoints = value;
                    OnPropertyChanged("CommonTablePoints");
                    IsDirty = true;
                }
            }
        }

        public bool IsOneOfTheTablesActive
        {
            get { return _isOneOfTheTablesActive; }
            private set
            {
                if (_isOneOfTheTablesActive != value)
                {
                    _isOneOfTheTablesActive = value;
                    OnPropertyChanged("IsOneOfTheTablesActive");
                }
            }
        }

        /// <summary>
        /// Set while tables may not be added or deleted, such as while the selected table runs.
        /// </summary>
        public bool LockAddOrDeleteTables
        {
            get { return _lockAddOrDeleteTables; }
            set
            {
                if (_lockAddOrDeleteTables != value)
                {
                    _lockAddOrDeleteTables = value;
                    OnPropertyChanged("LockAddOrDeleteTables");
                    RaiseTableCommandsCanExecuteChanged();
                }
            }
        }

        public DelegateCommand cmdAddTable { get; private set; }
        public DelegateCommand cmdDeleteTable { get; private set; }
        public DelegateCommand cmdDeleteAllTables { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The table with the given 1-based number; missing tables up to it are added first.
        /// </summary>
        public ECAMTableModel GetTableByNumber(int number)
        {
            if (number < 1)
                number = 1;
            if (number > Tables.Count)
                TableCount = number;
            return Tables[Math.Min(number, Tables.Count) - 1];
        }

        public string GetNameWithoutExtension()
        {
            return string.IsNullOrEmpty(Name) ? string.Empty : Path.GetFileNameWithoutExtension(Name);
        }

        public void RefreshIsOneOfTheTablesActive()
        {
            IsOneOfTheTablesActive = Tables.Any(t => t.IsECAMActive);
        }

        /// <summary>
        /// Points the master axis and every table's slave axis at the target's current network
        /// axes of the same names, after the target's axes were rebuilt.
        /// </summary>
        public void RefreshGMASAxes(TargetModel target)
        {
            if (!(target is MaestroTargetModel))
                return;

            if (MasterAxis != null)
            {
                var axis = FindNetworkChild(target, MasterAxis.Name);
                if (axis != null && axis != MasterAxis)
                    _masterAxis = axis;
            }

            foreach (var table in Tables)
            {
                var settings = table.Settings as GMASECAMTableSettings;
                if (settings == null || settings.SlaveAxis == null)
                    continue;

                var axis = FindNetworkChild(target, settings.SlaveAxis.Name);
                if (axis != null && axis != settings.SlaveAxis)
                    settings.SlaveAxis = axis;
            }
        }

        /// <summary>
        /// Lays the drive tables' entries one after another in the drive's table array: each table
        /// takes as many entries as its raw rows need (one per row with a fixed master gap, two
        /// otherwise), and each table after the first starts right after the one before.
        /// </summary>
        public void DriveRawDataIndexesFix()
        {
            if (_isFixingIndexes)
                return;

            _isFixingIndexes = true;
            try
            {
                int nextIndex = -1;
                foreach (var table in Tables.OfType<DriveECAMTableModel>())
                {
                    var settings = table.Settings as DriveECAMTableSettings;
                    if (settings == null || table.RawDataModel == null)
                        continue;

                    int rows = table.RawDataModel.TableRows == null ? 0 : table.RawDataModel.TableRows.Count;
                    int entries = table.RawDataModel.IsMasterGapFixed ? rows : rows * 2;

                    if (nextIndex >= 0)
                        settings.FirstIndex = nextIndex;
                    settings.LastIndex = settings.FirstIndex + Math.Max(entries, 1) - 1;
                    nextIndex = settings.LastIndex + 1;
                }
            }
            finally
            {
                _isFixingIndexes = false;
            }
        }

        /// <summary>
        /// The network axis of a controller target with the given name, or null.
        /// </summary>
        internal static TargetModel FindNetworkChild(TargetModel target, string name)
        {
            var maestro = target as MaestroTargetModel;
            if (maestro == null || string.IsNullOrEmpty(name))
                return null;

            var children = maestro.GetNetworkTargets();
            return children == null ? null : children.FirstOrDefault(t => t != null && t.Name == name);
        }

        private ECAMTableModel CreateTable(string name)
        {
            if (TableType == TableTypes.DriveECAM)
                return new DriveECAMTableModel(name);
            return new ECAMTableModel(name);
        }

        private string NewTableName()
        {
            int number = Tables.Count + 1;
            while (Tables.Any(t => t.Name == string.Format(ECAM_Strings.NiceTableNameFormat, number)))
                number++;
            return string.Format(ECAM_Strings.NiceTableNameFormat, number);
        }

        private void DeleteSelectedTable()
        {
            if (SelectedTable == null || Tables.Count < 2)
                return;

            RemoveTable(SelectedTable);
            TablesChanged();
        }

        private void RemoveTable(ECAMTableModel table)
        {
            int index = Tables.IndexOf(table);
            Tables.Remove(table);
            if (SelectedTable == table)
                SelectedTable = Tables.Count == 0 ? null : Tables[Math.Max(0, Math.Min(index, Tables.Count) - 1)];
            ECAMGuiEventData.Publish(ECAMGuiEventTypes.TableRemoved, table.Name);
        }

        private void TablesChanged()
        {
            for (int i = 0; i < Tables.Count; i++)
                Tables[i].IsFirstTable = i == 0;

            if (SelectedTable == null && Tables.Count > 0)
                SelectedTable = Tables[0];

            if (TableType == TableTypes.DriveECAM)
                DriveRawDataIndexesFix();

            RefreshIsOneOfTheTablesActive();
            OnPropertyChanged("TableCount");
            OnPropertyChanged("FirstTable");
            IsDirty = true;
            RaiseTableCommandsCanExecuteChanged();
            ECAMGuiEventData.Publish(ECAMGuiEventTypes.TableCountChanged, this);
        }

        private void RaiseTableCommandsCanExecuteChanged()
        {
            if (cmdAddTable == null)
                return;
            cmdAddTable.RaiseCanExecuteChanged();
            cmdDeleteTable.RaiseCanExecuteChanged();
            cmdDeleteAllTables.RaiseCanExecuteChanged();
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
