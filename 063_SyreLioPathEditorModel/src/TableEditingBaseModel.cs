using SyreLio.Core.Base.Undo;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// One sheet of the path editor: its rows, settings, undo history and the axes its rows move.
    /// </summary>
    public partial class TableEditingBaseModel : SheetBaseModel
    {
        private TableTypeEnum _tableType;
        private GeneralSettingsModel _settings;
        private int _selectedIndex = -1;

        public TableEditingBaseModel()
        {
            TableRows = new BetterObservableCollection<TableRowModel>();
            AxesList = new BetterObservableCollection<AxisElement>();
            UndoManager = new UndoModel();
            Settings = new GeneralSettingsModel();
        }

        public TableEditingBaseModel(TableTypeEnum tableType)
            : this()
        {
            TableType = tableType;
        }

        public TableTypeEnum TableType
        {
            get
            {
                return _tableType;
            }
            set
            {
                if (_tableType != value)
                {
                    _tableType = value;
                    RaisePropertyChanged("TableType");
                }
            }
        }

        public GeneralSettingsModel Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                if (_settings != value)
                {
                    _settings = value;
                    RaisePropertyChanged("Settings");
                }
            }
        }

        public BetterObservableCollection<TableRowModel> TableRows
        {
            get; private set;
        }

        /// <summary>
        /// The 0-based place of the selected row, -1 when none is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    RaisePropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// The axes and groups used by the rows, kept sorted and unique by name and group flag.
        /// </summary>
        public BetterObservableCollection<AxisElement> AxesList
        {
            get; private set;
        }

        public UndoModel UndoManager
        {
            get; private set;
        }

        /// <summary>
        /// Set while an undo or redo replays, so the changes it makes record no new steps.
        /// </summary>
        public bool UndoRedoInProgress
        {
            get; set;
        }

        /// <summary>
        /// Number of chart points the last run of this table produced.
        /// </summary>
        public int AllPointsCount
        {
            get; set;
        }

        /// <summary>
        /// Numbers the rows 1, 2, 3... in their order in the table.
        /// </summary>
        public void FixTableRowsIndex()
        {
            for (int i = 0; i < TableRows.Count; i++)
            {
                TableRows[i].Index = i + 1;
            }
        }
    }
}
