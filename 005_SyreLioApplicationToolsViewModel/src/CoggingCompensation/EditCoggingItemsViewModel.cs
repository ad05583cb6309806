/*
 * Lets a user pick a start row and an end row in a table of cogging rows and overwrite the Param
 * values from the first to the last inclusive, either with one constant or with a straight-line
 * ramp. The range wraps past the end of ItemsSource back to its start when the end row comes
 * before the start row. Properties raise PropertyChanged for binding, and CloneForEdit defaults to
 * copying a row's Param, FieldAngle and RowIndex into a new TableRow. After writing, Apply has
 * CoggingVM update the drive and cogging model table and redraw the chart.
 */
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using System;
using System.Collections;
using System.ComponentModel;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class EditCoggingItemsViewModel : INotifyPropertyChanged,Tuner.ViewModel.IApplyAble
    {
        private TableRow selectedFromRow;
        private TableRow selectedToRow;
        private IList itemsSource;
        private bool _isLinear;
        private Func<object, object> _cloneForEdit;

        public EditCoggingItemsViewModel()
        {
            // Set here so CloneForEdit is never null by default; callers may replace it with
            // another copy function.
            this.CloneForEdit = this.GetClonedTableRow;
        }

        /// <summary>
        /// The argument is cast with as, so a value that is not a TableRow reaches CloneParameters
        /// as null.
        /// </summary>
        private object GetClonedTableRow(object tableRow)
        {
            TableRow tableRowDeserialized = new TableRow();
            this.CloneParameters(tableRow as TableRow, tableRowDeserialized);
            return tableRowDeserialized;
        }

        /// <summary>
        /// Copies only these three values; any other state of a TableRow is not carried into the
        /// destination.
        /// </summary>
        public void CloneParameters(TableRow source, TableRow destination)
        {
            destination.Param = source.Param;
            destination.FieldAngle = source.FieldAngle;
            destination.RowIndex = source.RowIndex;
        }

        public CoggingPageVM CoggingVM { get; set; }

        public TableRow SelectedFromRow
        {
            get
            {
                return selectedFromRow;
            }
            set
            {
                selectedFromRow = value;
                OnPropertyChanged("SelectedFromRow");
            }
        }

        public TableRow SelectedToRow
        {
            get
            {
                return selectedToRow;
            }
            set
            {
                selectedToRow = value;
                OnPropertyChanged("SelectedToRow");
            }
        }

        public IList ItemsSource
        {
            get
            {
                return itemsSource;
            }
            set
            {
                itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        public bool IsLinear
        {
            get { return _isLinear; }
            set
            {
                _isLinear = value;
                OnPropertyChanged("IsLinear");
            }
        }

        public Func<object, object> CloneForEdit
        {
            get { return _cloneForEdit; }
            set { _cloneForEdit = value; }
        }

        public bool? DialogResult { get; set; }

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Positions come from SelectedFromRow and SelectedToRow, but the written values come from
        /// the fromRow and toRow arguments.
        /// </summary>
        public void Apply(Model.CoggingCompensation.TableRow fromRow, Model.CoggingCompensation.TableRow toRow)
        {
            int start = ItemsSource.IndexOf(SelectedFromRow);
            int end = ItemsSource.IndexOf(SelectedToRow);
            int count = ItemsSource.Count;
            // Wrap-around: with 10 rows, start 8 and end 2, end becomes 12, so i runs 8 to 12 and
            // i % count visits rows 8, 9, 0, 1, 2.
            if (end < start)
            {
                end += count;
            }
            // Stays true only while rows are being written and is reset before the table and chart
            // are refreshed.
            CoggingVM.ToolModel.ParamChangingByTool = true;
            if (IsLinear)
            {
                double valueToAdd = 0;
                // When start equals end the step stays 0, which avoids dividing by zero and writes
                // fromRow.Param to that single row.
                if (end != start)
                {
                    // For example, from 1 to 5 over a span of 4 gives a step of 1, so the rows get
                    // 1, 2, 3, 4, 5.
                    valueToAdd = (toRow.Param - fromRow.Param)/(end - start) ;
                }

                for (int i = start; i <= end; i++)
                {
                    TableRow copy = ItemsSource[i%count] as TableRow;
                    copy.Param = fromRow.Param + valueToAdd * (i-start);
                }
            }
            else
            {
                for (int i = start; i <= end; i++)
                {
                    TableRow copy = ItemsSource[i%count] as TableRow;
                    copy.Param = fromRow.Param;
                }
            }
            CoggingVM.ToolModel.ParamChangingByTool = false;
            CoggingVM.UpdateDriveAndCoggingModelTable();
            CoggingVM.RefreshChart();
        }

        /// <summary>
        /// Casts with as, so an argument that is not a TableRow is passed on as null.
        /// </summary>
        public void Apply(Object fromRow, Object toRow)
        {
            Apply(fromRow as TableRow , toRow as TableRow);
        }
    }
}
