using System;
using SyreLio.Core.Base;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// The path editor tables open for one controller, and the one shown.
    /// </summary>
    public class MaestroPathEditorModel : ObservableObject
    {
        private TableEditingBaseModel _selectedTable;

        public MaestroPathEditorModel()
        {
            TablesList = new BetterObservableCollection<TableEditingBaseModel>();
        }

        public event EventHandler SelectedTableChanged;

        public BetterObservableCollection<TableEditingBaseModel> TablesList
        {
            get; private set;
        }

        public TableEditingBaseModel SelectedTable
        {
            get
            {
                return _selectedTable;
            }
            set
            {
                if (_selectedTable != value)
                {
                    _selectedTable = value;
                    RaisePropertyChanged("SelectedTable");
                    if (SelectedTableChanged != null)
                        SelectedTableChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
