using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// View model of the window that edits a range of a table's points at once. The user picks a
    /// first and a last point by their positions and gives a value for each; Apply writes the
    /// points from the first to the last: on a line between the two values, or all with the
    /// first value when IsConstantValue is set.
    /// </summary>
    public abstract class EditItemsVM : INotifyPropertyChanged
    {
        private IList _itemsSource;
        private double _selectedItem;
        private double _selectedFromRow;
        private double _selectedToRow;
        private ObservableCollection<double> _comboBoxItemsSource;
        private ObservableCollection<double> _editTableItemsSource;
        private bool _editByColumn = true;
        private bool _isConstantValue;

        /// <summary>Raised after Apply wrote the points.</summary>
        public event EventHandler UpdateItemsAfterApply;

        /// <summary>Raised after EditByColumn changed.</summary>
        public event EventHandler EditByColumnChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected EditItemsVM()
        {
            CreateClonedRowForEdit = CreateCellForEdit;
        }

        #region Properties

        /// <summary>The points edited: a Dimension1, or a Dimension2 of rows.</summary>
        public IList ItemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value; OnPropertyChanged("ItemsSource"); }
        }

        /// <summary>
        /// In a two dimensional table, the position of the column (EditByColumn) or of the row
        /// whose points are edited.
        /// </summary>
        public double SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        /// <summary>Position of the first point of the range.</summary>
        public double SelectedFromRow
        {
            get { return _selectedFromRow; }
            set { _selectedFromRow = value; OnPropertyChanged("SelectedFromRow"); }
        }

        /// <summary>Position of the last point of the range.</summary>
        public double SelectedToRow
        {
            get { return _selectedToRow; }
            set { _selectedToRow = value; OnPropertyChanged("SelectedToRow"); }
        }

        /// <summary>The positions SelectedItem is chosen from.</summary>
        public ObservableCollection<double> ComboBoxItemsSource
        {
            get { return _comboBoxItemsSource; }
            set { _comboBoxItemsSource = value; OnPropertyChanged("ComboBoxItemsSource"); }
        }

        /// <summary>The positions the first and last point are chosen from.</summary>
        public ObservableCollection<double> EditTableItemsSource
        {
            get { return _editTableItemsSource; }
            set { _editTableItemsSource = value; OnPropertyChanged("EditTableItemsSource"); }
        }

        /// <summary>
        /// In a two dimensional table, true edits points of one column along its rows, false
        /// points of one row along its columns.
        /// </summary>
        public bool EditByColumn
        {
            get { return _editByColumn; }
            set
            {
                if (_editByColumn != value)
                {
                    _editByColumn = value;
                    OnPropertyChanged("EditByColumn");
                    if (EditByColumnChanged != null)
                        EditByColumnChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Every point of the range takes the first value.</summary>
        public bool IsConstantValue
        {
            get { return _isConstantValue; }
            set { _isConstantValue = value; OnPropertyChanged("IsConstantValue"); }
        }

        /// <summary>The table is padded with zero points, which are not edited.</summary>
        public bool ZeroPadding { get; set; }

        /// <summary>The table holds whole numbers (a drive's table): values are rounded.</summary>
        public bool IsIntValues { get; set; }

        /// <summary>Whether the window was closed by applying the edit.</summary>
        public bool IsApply { get; set; }

        /// <summary>
        /// Gives the edit window, for a chosen position, a new point holding that point's value to
        /// edit, so the table is written only by Apply.
        /// </summary>
        public Func<object, object> CreateClonedRowForEdit { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the points of the range with the values of the two edited points and closes the
        /// edit as applied.
        /// </summary>
        public void Apply(CellData from, CellData to)
        {
            List<CellData> cells = GetRangeCells();
            if (from != null && cells.Count > 0)
            {
                double first = from.Value;
                double last = to != null ? to.Value : from.Value;
                for (int i = 0; i < cells.Count; i++)
                {
                    double value = first;
                    if (!IsConstantValue && cells.Count > 1)
                    {
                        value = first + (last - first) * i / (cells.Count - 1);
                    }
                    if (IsIntValues)
                    {
                        value = Math.Round(value);
                    }
                    if (!cells[i].IsZeroPadding)
                    {
                        cells[i].Value = value;
                    }
                }
            }

            IsApply = true;
            if (UpdateItemsAfterApply != null)
                UpdateItemsAfterApply(this, EventArgs.Empty);
        }

        /// <summary>
        /// The points from the first position to the last, in that order.
        /// </summary>
        private List<CellData> GetRangeCells()
        {
            var cells = new List<CellData>();
            IList<double> positions = GetRangePositions();
            if (positions == null)
            {
                return cells;
            }
            int from = positions.IndexOf(SelectedFromRow);
            int to = positions.IndexOf(SelectedToRow);
            if (from < 0 || to < 0)
            {
                return cells;
            }
            int step = from <= to ? 1 : -1;
            for (int i = from; i != to + step; i += step)
            {
                CellData cell = GetCell(i);
                if (cell != null)
                {
                    cells.Add(cell);
                }
            }
            return cells;
        }

        private object CreateCellForEdit(object position)
        {
            IList<double> positions = GetRangePositions();
            if (positions == null || !(position is double))
            {
                return null;
            }
            CellData cell = GetCell(positions.IndexOf((double)position));
            return new CellData { Value = cell != null ? cell.Value : 0 };
        }

        /// <summary>The positions along which the range runs.</summary>
        protected abstract IList<double> GetRangePositions();

        /// <summary>The point at the index along the range; null when there is none.</summary>
        protected abstract CellData GetCell(int index);

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Edits a range of a one dimensional table (Dimension1).
    /// </summary>
    public class EditItemsDimension1VM : EditItemsVM
    {
        protected override IList<double> GetRangePositions()
        {
            var table = ItemsSource as Dimension1;
            return table == null ? null : table.Headers;
        }

        protected override CellData GetCell(int index)
        {
            var table = ItemsSource as Dimension1;
            if (table == null || index < 0 || index >= table.Count)
                return null;
            return table[index];
        }
    }

    /// <summary>
    /// Edits a range of one column or one row of a two dimensional table (Dimension2 of rows).
    /// </summary>
    public class EditItemsDimension2VM : EditItemsVM
    {
        protected override IList<double> GetRangePositions()
        {
            var table = ItemsSource as Dimension2;
            if (table == null || table.Count == 0)
                return null;
            return EditByColumn ? table.Headers : table[0].Headers;
        }

        protected override CellData GetCell(int index)
        {
            var table = ItemsSource as Dimension2;
            if (table == null || table.Count == 0 || index < 0)
                return null;
            if (EditByColumn)
            {
                int column = table[0].Headers.IndexOf(SelectedItem);
                if (index >= table.Count || column < 0 || column >= table[index].Count)
                    return null;
                return table[index][column];
            }
            int row = table.Headers.IndexOf(SelectedItem);
            if (row < 0 || row >= table.Count || index >= table[row].Count)
                return null;
            return table[row][index];
        }
    }
}
