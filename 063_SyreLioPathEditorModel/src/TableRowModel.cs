using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// Base of the rows of every path editor table. Index is the 1-based place of the row in its
    /// table and is raised as a plain change, so renumbering records no undo step.
    /// </summary>
    public class TableRowModel : ObservableObject, ITableRow
    {
        private int _index;

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Set while the row's table is not shown, so edits coming from outside are dropped.
        /// </summary>
        public bool IgnoreChanges
        {
            get; set;
        }
    }
}
