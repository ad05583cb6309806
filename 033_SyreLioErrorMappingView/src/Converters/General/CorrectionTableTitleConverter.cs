/*
 * Builds the header text of the correction map table from the target axis, the editor table state
 * and the count of experiment start indices. Only XTable and YTable produce text. With an unset or
 * single start index both tables show the plain data label; with more, the axis value is put into
 * a table-specific format. Any other state gives null, so the header is empty.
 */
namespace SyreLio.ErrorMapping.View.Converters.General
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using SyreLio.ErrorMapping.Model;
    using SyreLio.ErrorMapping.View.Properties;

    /// <summary>
    ///     Class represent converting model to view
    /// </summary>
    public class CorrectionTableTitleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method to convert Correction Map Table Header title by state of editor table 
        /// </summary>
        /// <param name="values">values [0] = Target Axis State , [1] = State of editor Table , [2] = Experiment start indices count </param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>string of the header</returns> 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The result of TryParse is ignored, so an unparsable state leaves tabState at its
            // default value and then follows that value's branch.
            Enum.TryParse(values[1].ToString(), out TabEnum tabState);

            if (tabState == TabEnum.XTable)
            {
                // An unset count counts the same as one. Any other value must parse as an int, or
                // int.Parse throws. Example: a count of 1 gives just the data label, whatever the
                // axis is.
                if (values[2] == DependencyProperty.UnsetValue || int.Parse(values[2].ToString()) == 1)
                {
                    return Resources.TableDataTxt;
                }
                else if (values[0] != null)
                {
                    // Example: a count of 3 with axis value "A" gives the data label, a space,
                    // then "A". A null axis with a count above one falls through to null.
                    return $"{Resources.TableDataTxt} {values[0].ToString()}";
                }
            }
            else if (tabState == TabEnum.YTable)
            {
                if (values[2] == DependencyProperty.UnsetValue || int.Parse(values[2].ToString()) == 1)
                {
                    return Resources.TableDataTxt;
                }
                else if (values[0] != null)
                {
                    // The YTable form puts the axis value between two separate resource strings,
                    // rather than after the combined data label used for XTable.
                    return $"{Resources.TableTxt} {values[0].ToString()} {Resources.DataTxt}";
                }
            }

            return null;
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
