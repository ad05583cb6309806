/*
 * Passes the end position text of a table through to the view unchanged, and limits the value
 * typed back by the user. Convert stores the error-dimension table list and the edited table's
 * index in instance fields. ConvertBack depends on those fields: it divides a fixed budget of
 * 100000 points by the point counts of the other tables, and clamps the end position so that the
 * edited table cannot need more points than that. When a value is clamped, an error panel is
 * shown. The fields keep whatever the latest Convert call stored, so a converter instance shared
 * by several bindings uses the last one's list and index.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel.Properties;
using System.Windows.Forms;

namespace SyreLio.ErrorMapping.View.Converters.Gmas
{
    /// <summary>
    ///  Class represent end position converter 
    /// </summary>
    public class GmasEndPositionConverter : IMultiValueConverter
    {
        /// <summary>
        /// listErrTbl list collection
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GmasErrorDimensionTableModel> listErrTbl;

        /// <summary>
        /// index as int
        /// </summary>
        private int index;

        /// <summary>
        /// Method to convert value 
        /// </summary>
        /// <param name="values">values [0] = value(bining Text box), [1] = list of x table, [2] = list of y table, [3] = index(error table index)</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>value - converted value of the table, end position of gmas table </returns> 
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The cached fields are not updated while the bindings are still unset, so they keep
            // their earlier values or stay null.
            if (values[0] == DependencyProperty.UnsetValue ||
                (values[1] == DependencyProperty.UnsetValue && values[2] == DependencyProperty.UnsetValue) ||
                values[3] == DependencyProperty.UnsetValue)
            {
                return values[0];
            }

            // The first input is preferred. The second is used only when the first is not an
            // ObservableCollection of the table model. If neither is, the list kept from an
            // earlier call stays in place.
            if (values[1] is System.Collections.ObjectModel.ObservableCollection<GmasErrorDimensionTableModel>)
            {
                this.listErrTbl = (System.Collections.ObjectModel.ObservableCollection<GmasErrorDimensionTableModel>)values[1];
            }
            else if (values[2] is System.Collections.ObjectModel.ObservableCollection<GmasErrorDimensionTableModel>)
            {
                this.listErrTbl = (System.Collections.ObjectModel.ObservableCollection<GmasErrorDimensionTableModel>)values[2];
            }

            // The index input must be a boxed int; any other type makes this unboxing cast throw
            // InvalidCastException.
            this.index = (int)values[3];

            return values[0].ToString();
        }

        /// <summary>
        /// Converting from view to model
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="targetTypes">the type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>new object converted back</returns>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            double endPosInput = 0;
            // Parsing uses the current culture. Text that cannot be parsed is returned unchanged
            // at the end, with no clamp and no message.
            if (double.TryParse(value.ToString(), out endPosInput))
            {
                int numberOfPointsMaxVal = 100000;

                if (this.listErrTbl != null)
                {
                    for(int tableIndex = 0; tableIndex < this.listErrTbl.Count; tableIndex++)
                    {
                        if (tableIndex != this.index)
                        {
                            // Integer division truncates, and a point count of zero or less counts
                            // as 1. Example: two other tables with 10 and 20 points give 100000 /
                            // 10 = 10000, then 10000 / 20 = 500.
                            numberOfPointsMaxVal = numberOfPointsMaxVal / (this.listErrTbl[tableIndex].NumberOfPoint > 0 ? this.listErrTbl[tableIndex].NumberOfPoint : 1);
                        }
                    }

                    // This cap depends only on the position in the list, not on which table the
                    // values came from.
                    if (this.index == 2 && numberOfPointsMaxVal > 100) // Es darf für Z nicht mehr als 100 eingegeben werden
                    {
                        numberOfPointsMaxVal = 100;
                    }

                    // The index must be within the cached list, or the indexer throws. With an
                    // interval of 0 the budget gives no bound, so the input is accepted as typed.
                    if (this.listErrTbl[this.index].IntervalToCalculate != 0)
                    {
                        // The last reachable position is the start plus (points − 1) intervals.
                        // Example: start 0, interval 0.5 and a budget of 500 give 249.5.
                        var maxPos = this.listErrTbl[this.index].StartPosition + ((numberOfPointsMaxVal - 1) * this.listErrTbl[this.index].IntervalToCalculate);
                        if (endPosInput > maxPos)
                        {
                            // The value is clamped before the message is shown, so the binding
                            // still gets a valid value even though the user's input is replaced.
                            endPosInput = maxPos;
                            MessagePanel.ShowErrorMessagePanel(
                                Resources.InvalidEndPositionTitle,
                                (string.Format(Resources.InvalidEndPosistionMessage, maxPos)),
                                MessageBoxButtons.OK);
                        }
                    }
                }

                // When no list was ever cached, the parsed value is returned without any limit.
                return new object[] { endPosInput };
            }

            return new object[] { value };
        }
    }
}
