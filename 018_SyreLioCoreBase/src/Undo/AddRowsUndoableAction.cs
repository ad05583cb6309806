/*
 * Records rows added to an ordered table so the addition can be undone and redone against the
 * IList passed as parameter. Each row's Index is captured when the action is built, and the rows
 * are kept sorted by it. Undo removes the rows; Redo puts them back by walking the list and
 * comparing the Index of the rows already present with each captured index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Core.Base.Undo
{
    using SyreLio.Core.Base.Elements;

    public class AddRowsUndoableAction : IUndoableAction
	{
        private IEnumerable<ExtendedTableRow> _newItems;

        public AddRowsUndoableAction(IEnumerable<ITableRow> newItems)
        {
            // ToList fixes the captured indexes once; the ascending order lets Redo continue its
            // scan forward from one row to the next.
            _newItems = newItems.Select(x => new ExtendedTableRow() { TableRow = x }).OrderBy(x => x.OriginalIndex).ToList();
        }

        public void Undo(object parameter)
        {
            var orderedTable = (IList)parameter;
            foreach (ExtendedTableRow row in _newItems)
                orderedTable.Remove(row.TableRow);
        }

        public void Redo(object parameter)
        {
            var orderedTable = (IList)parameter;
            // Not reset between rows: since rows come in ascending captured index, each is
            // searched for from just after where the previous one went in.
            int i = 0;
            foreach (ExtendedTableRow row in _newItems)
            {
                for (bool success = false; success == false; i++)
                {
                    if (i >= orderedTable.Count)
                    {
                        // Past the end of the list, the row is appended when the list is empty or
                        // its last row has a smaller Index than the captured one.
                        if (orderedTable.Count == 0 || (orderedTable[orderedTable.Count - 1] as ITableRow).Index < row.OriginalIndex)
                        {
                            orderedTable.Add(row.TableRow);
                            success = true;
                            continue;
                        }
                    }
                    if (i >= orderedTable.Count || (orderedTable[i] as ITableRow).Index > row.OriginalIndex)
                    {
                        orderedTable.Insert(i - 1, row.TableRow);
                        success = true;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a row with the Index it had when assigned; the setter captures the index only when
        /// the reference changes.
        /// </summary>
        private class ExtendedTableRow
        {
            private ITableRow _tableRow;
            public int OriginalIndex { get; private set; }
            public ITableRow TableRow
            {
                get
                {
                    return _tableRow;
                }

                set
                {
                    if (_tableRow != value)
                    {
                        _tableRow = value;
                        OriginalIndex = value.Index;
                    }
                }
            }
        }
    }
}
