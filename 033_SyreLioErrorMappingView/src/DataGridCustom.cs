/*
 * Extends the WPF data grid with a class-level Paste command that writes clipboard numbers into a
 * table starting at the current cell. The grid's ItemsSource decides the layout: with a Dimension1
 * each row item is one CellData, and with a Dimension2 each row is a Dimension1 indexed by column
 * position. Zero-padding cells are never overwritten, and paste is disabled while the current cell
 * is one. After a paste, CanUpdateChart is set and the FinishCopyPaste command is executed with
 * true.
 */
using SyreLio.ErrorMapping.Model.Editing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.View
{
    public class DataGridCustom : DataGrid
    {
        /// <summary>
        /// This class only ever sets the flag to true, at the start of a paste.
        /// </summary>
        public static readonly DependencyProperty CanUpdateChartProperty;

        public static readonly DependencyProperty FinishCopyPasteProperty;

        static DataGridCustom()
        {
            CanUpdateChartProperty = DependencyProperty.Register("CanUpdateChart", typeof(bool), typeof(DataGridCustom),
              new UIPropertyMetadata(false));
            FinishCopyPasteProperty = DependencyProperty.Register("FinishCopyPaste", typeof(ICommand), typeof(DataGridCustom),
                new FrameworkPropertyMetadata((ICommand)null));
            // The binding is registered once per class in the static constructor, so every
            // DataGridCustom and every subclass routes the Paste command to the handlers below.
            CommandManager.RegisterClassCommandBinding(typeof(DataGridCustom), new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
        }

        public bool CanUpdateChart
        {
            get { return (bool)GetValue(CanUpdateChartProperty); }
            set { SetValue(CanUpdateChartProperty, value); }
        }

        public ICommand FinishCopyPaste
        {
            get { return (ICommand)GetValue(FinishCopyPasteProperty); }
            set { SetValue(FinishCopyPasteProperty, value); }
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            ((DataGridCustom)target).OnCanExecutePaste(args);
        }

        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            if (CurrentItem != null)
            {
                // For a 2D source, the current column index picks the cell within the current row,
                // and a -1 from a missing column is clamped to 0. Other sources leave CanExecute
                // at its default, and the command is marked handled either way.
                if (ItemsSource is Dimension1)
                {
                    args.CanExecute = !(CurrentItem as CellData).IsZeroPadding;
                }
                else if (ItemsSource is Dimension2)
                {
                    args.CanExecute = !(CurrentItem as Dimension1)[Math.Max(Columns.IndexOf(CurrentColumn), 0)].IsZeroPadding;
                }
            }
            args.Handled = true;
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            ((DataGridCustom)target).OnExecutedPaste(args);
        }

        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            var parsedData = ClipboardHelper.ParseClipboardData();
            // Null clipboard data ends the paste before any flag is set or any command is
            // executed.
            if (parsedData == null)
                return;
            CanUpdateChart = true;
            
            // A missing current row or column gives -1, which is clamped to 0, so the paste then
            // starts at the top-left cell.
            var rowIndex = Math.Max(this.Items.IndexOf(this.CurrentItem), 0);
            var rowLast = this.Items.Count - 1;
            var columnIndex = Math.Max(this.Columns.IndexOf(this.CurrentColumn), 0);
            var columnLast = Columns.Count - 1;
         
            var indexRowToPaste = 0;
            Dimension1 dim1 = null;
            Dimension2 dim2 = null;
            if (ItemsSource is Dimension1)
            {
                dim1 = ItemsSource as Dimension1;
            }
            else if (ItemsSource is Dimension2)
            {
                dim2 = ItemsSource as Dimension2;
            }
            // Clipboard rows map onto grid rows starting at the current row, and pasting stops at
            // whichever runs out first. Example: 5 clipboard rows pasted from row 8 of a 10-row
            // grid fill rows 8 and 9 only.
            for (var i = rowIndex; i <= rowLast && indexRowToPaste < parsedData.Count; i++, indexRowToPaste++)
            {
                var indexRowPointToPaste = 0;               
                double result;
                if (dim2 != null) 
                {
                    for (var j = columnIndex; j <= columnLast && indexRowPointToPaste < parsedData[indexRowToPaste].Length; j++, indexRowPointToPaste++)
                    {
                        var pointVal = parsedData[indexRowToPaste][indexRowPointToPaste];
                        // Fields that do not parse as a double in the current culture are skipped
                        // silently, as are zero-padding cells, and the paste goes on.
                        if (double.TryParse(pointVal.ToString(), out result)
                            && !dim2[i][j].IsZeroPadding)
                        {
                            dim2[i][j].Value = result;
                        }
                    }
                }
                else if (dim1 != null)
                {
                    // A 1D source takes only the first field of each clipboard row; further fields
                    // are ignored.
                    var pointVal = parsedData[indexRowToPaste][indexRowPointToPaste];
                    if (double.TryParse(pointVal.ToString(), out result)
                            && !dim1[i].IsZeroPadding)
                    {
                        dim1[i].Value = result;

                    }
                }                
            }
            FinishCopyPaste.Execute(true);
        }
    }
}
