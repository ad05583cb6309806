/*
 * Builds an axis label from a driving-axis flag and two axis names. When the flag is false it adds
 * the first name, and when it is true it adds the second. The same resource prefix is used in both
 * cases, and the bare prefix is returned when the flag is missing or the chosen name is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.ErrorMapping.View.Properties;

namespace SyreLio.ErrorMapping.View.Converters.General
{
    /// <summary>
    ///  Class represent target axis to axis name converter
    /// </summary>
    public class TargetAxisToAxisNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method to convert value 
        /// </summary>
        /// <param name="values">values [0] = is driving axis bool , [1] = driving axis name, [2] driven axis name</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>string variable depends on the target axis</returns> 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for an unset or non-bool input. A null flag matches neither
            // comparison below, so it goes straight to the bare label.
            bool? isDrivingAxis = values[0] as bool?;
            if (isDrivingAxis == false && values[1] != null)
            {
               // Example: flag false with name "M1" gives the prefix, then ": M1". Flag false with
               // a null name skips to the bare label and does not try the other name.
               return string.Format("{0}: {1}", Resources.X_AxisTxt, values[1]);
            }
            else if (isDrivingAxis == true && values[2] != null)
            {
                return string.Format("{0}: {1}", Resources.X_AxisTxt, values[2]);
            }

            // Also reached when the flag is true but the second name is null.
            return Resources.X_AxisTxt;
        }

        /// <summary>
        /// Converting from view to model not implemented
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
