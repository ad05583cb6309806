using System.ComponentModel;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model
{
    /// <summary>
    /// One cam table of a sheet: its rows, its settings and its state on the target. Changing the
    /// data makes an applied table unapplied until it is downloaded again.
    /// </summary>
    public partial class ECAMTableModel : INotifyPropertyChanged
    {
        private string _name;
        private GeneralSettingsModel _settings;
        private ECAMTableDataModelWithDynamicMaster _dataModel;
        private bool _isRawDataView;
        private bool _isECAMActive;
        private bool _isApplied;
        private bool _isDataDirty;
        private bool _isDataDirtyAfterApply;
        private bool _isFirstTable;
        private bool _isCommonTablePoints;
        private bool _isAddingOrDeletingRowsLock;

        /// <summary>
        /// A GMAS table with its own rows and settings.
        /// </summary>
        public ECAMTableModel(string name)
            : this(name, new GmasECAMTableDataModel(), new GMASECAMTableSettings())
        {
        }

        protected ECAMTableModel(string name, ECAMTableDataModelWithDynamicMaster dataModel, ECAMTableSettings settings)
        {
            _name = name;
            _dataModel = dataModel;
            _settings = settings;
            IsNew = true;
        }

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

        public GeneralSettingsModel Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        /// <summary>
        /// With common table points, every table of a sheet holds the first table's data model.
        /// </summary>
        public ECAMTableDataModelWithDynamicMaster DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                OnPropertyChanged("DataModel");
            }
        }

        /// <summary>
        /// True until the charts have been laid out for this table once.
        /// </summary>
        public bool IsNew { get; set; }

        public bool IsRawDataView
        {
            get { return _isRawDataView; }
            set
            {
                if (_isRawDataView != value)
                {
                    _isRawDataView = value;
                    OnPropertyChanged("IsRawDataView");
                }
            }
        }

        /// <summary>
        /// Whether the target runs this table; every change is announced to the models.
        /// </summary>
        public bool IsECAMActive
        {
            get { return _isECAMActive; }
            set
            {
                if (_isECAMActive != value)
                {
                    _isECAMActive = value;
                    OnPropertyChanged("IsECAMActive");
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.IsEcamActiveChanged, this);
                }
            }
        }

        /// <summary>
        /// Whether the table as it stands has been downloaded to the target.
        /// </summary>
        public bool IsApplied
        {
            get { return _isApplied; }
            set
            {
                if (_isApplied != value)
                {
                    _isApplied = value;
                    OnPropertyChanged("IsApplied");
                }
            }
        }

        /// <summary>
        /// Marking the data changed makes the table unapplied; a change after an apply is also
        /// kept in IsDataDirtyAfterApply.
        /// </summary>
        public bool IsDataDirty
        {
            get { return _isDataDirty; }
            set
            {
                if (value)
                {
                    if (IsApplied)
                        IsDataDirtyAfterApply = true;
                    IsApplied = false;
                }

                if (_isDataDirty != value)
                {
                    _isDataDirty = value;
                    OnPropertyChanged("IsDataDirty");
                }
            }
        }

        public bool IsDataDirtyAfterApply
        {
            get { return _isDataDirtyAfterApply; }
            set
            {
                if (_isDataDirtyAfterApply != value)
                {
                    _isDataDirtyAfterApply = value;
                    OnPropertyChanged("IsDataDirtyAfterApply");
                }
            }
        }

        /// <summary>
        /// Kept by the sheet: true for its first table only.
        /// </summary>
        public bool IsFirstTable
        {
            get { return _isFirstTable; }
            set
            {
                if (_isFirstTable != value)
                {
                    _isFirstTable = value;
                    OnPropertyChanged("IsFirstTable");
                }
            }
        }

        /// <summary>
        /// Whether this table shows the first table's data model.
        /// </summary>
        public bool IsCommonTablePoints
        {
            get { return _isCommonTablePoints; }
            set
            {
                if (_isCommonTablePoints != value)
                {
                    _isCommonTablePoints = value;
                    OnPropertyChanged("IsCommonTablePoints");
                }
            }
        }

        /// <summary>
        /// Set while the table follows another table's master points and may not gain or lose
        /// rows.
        /// </summary>
        public bool IsAddingOrDeletingRowsLock
        {
            get { return _isAddingOrDeletingRowsLock; }
            set
            {
                if (_isAddingOrDeletingRowsLock != value)
                {
                    _isAddingOrDeletingRowsLock = value;
                    OnPropertyChanged("IsAddingOrDeletingRowsLock");
                }
            }
        }

        /// <summary>
        /// Gives this table a private copy of the data model it holds.
        /// </summary>
        public virtual void CloneDataModel()
        {
            if (DataModel != null)
                DataModel = DataModel.Clone();
        }

        /// <summary>
        /// Takes copies of another table's settings, rows and view; the name and the state on the
        /// target stay this table's.
        /// </summary>
        public virtual void CopyDataFromTable(ECAMTableModel source)
        {
            if (source == null || source == this)
                return;

            var sourceSettings = source.Settings as ECAMTableSettings;
            if (sourceSettings != null)
                Settings = sourceSettings.Clone();
            if (source.DataModel != null)
                DataModel = source.DataModel.Clone();
            IsRawDataView = source.IsRawDataView;
            IsApplied = false;
        }

        public override string ToString()
        {
            return Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A drive table: design rows, and the raw rows generated from them that the drive runs.
    /// </summary>
    public class DriveECAMTableModel : ECAMTableModel
    {
        private DriveECAMRawTableDataModel _rawDataModel;

        public DriveECAMTableModel(string name)
            : base(name, new DriveECAMTableDataModel(), new DriveECAMTableSettings())
        {
            _rawDataModel = new DriveECAMRawTableDataModel();
        }

        public DriveECAMRawTableDataModel RawDataModel
        {
            get { return _rawDataModel; }
            set
            {
                _rawDataModel = value;
                OnPropertyChanged("RawDataModel");
            }
        }

        public override void CopyDataFromTable(ECAMTableModel source)
        {
            base.CopyDataFromTable(source);
            var driveSource = source as DriveECAMTableModel;
            if (driveSource != null && driveSource != this && driveSource.RawDataModel != null)
                RawDataModel = driveSource.RawDataModel.Clone();
        }
    }
}
