/*
 * Decides whether the editor table is read-only from the table state, the experiment status, three
 * end indices and a dimension flag. Unset state inputs and the StartUp or NotApplicable statuses
 * give false (editable) for the XTable and NotApplicable tabs. XTable is read-only in all other
 * statuses. For the NotApplicable tab the answer depends on whether the table's end index matches
 * the x end index, or the y end index when the flag is 2. Every other tab state is always
 * read-only.
 */
namespace SyreLio.ErrorMapping.View.Converters.General
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using SyreLio.ErrorMapping.Model;
    using SyreLio.ErrorMapping.Model.Editing;
    using SyreLio.ErrorMapping.Model.Experiment;

    /// <summary>
    ///     Class represent converting model to view
    /// </summary>
    public class IsReadOnlyTableStateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method to convert value 
        /// </summary>
        /// <param name="values">values [0] = State of editor table , [1] = Experimet Status , [2] = end index of table, [3] = end index of x table , [4] = end index of y table, [5] = Is 2D or 3D </param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>true for read only state of the table</returns> 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first two inputs are checked for UnsetValue. The index and flag inputs are
            // used later without that check, and a null one makes its ToString call throw.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            // The parse results are ignored, so a value that cannot be parsed leaves the default
            // enum value in place and is handled by whichever branch matches it.
            Enum.TryParse(values[0].ToString(), out TabEnum tabState);
            Enum.TryParse(values[1].ToString(), out ExperimentStates expStatus);

            if (tabState == TabEnum.XTable)
            {
                if (expStatus == ExperimentStates.StartUp || expStatus == ExperimentStates.NotApplicable)
                {
                    return false;
                }

                return true;
            }
            else if (tabState == TabEnum.NotApplicable)
            {
                if (expStatus == ExperimentStates.StartUp || expStatus == ExperimentStates.NotApplicable)
                {
                    return false;
                }

                // A flag that cannot be parsed stays 0, so neither branch below matches and the
                // method returns false.
                int.TryParse(values[5].ToString(), out int is2D3D);

                if (is2D3D == 1)
                {
                    // The indices are compared as strings, so a boxed int 5 and the string "5" are
                    // equal, but 5.0 and 5 are not. Example: table end 7, x end 7 gives true.
                    if (values[2].ToString() == values[3].ToString())
                    {
                        return true;
                    }
                }
                else if (is2D3D == 2)
                {
                    // With flag 2, matching either end index is enough: table end 4, x end 9, y
                    // end 4 gives true.
                    if (values[2].ToString() == values[3].ToString() || values[2].ToString() == values[4].ToString())
                    {
                        return true;
                    }
                }

                return false;
            }

            // Any tab state other than XTable and NotApplicable is read-only, whatever the status.
            return true;
        }

        /// <summary>
        /// Converting from view to model
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="targetTypes">the type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Not implemented exception</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
