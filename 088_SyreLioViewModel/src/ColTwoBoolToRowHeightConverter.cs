#region usings
using System;
using System.Windows;
using System.Windows.Data;

#endregion

namespace SyreLio.View.Model
{
    /// <summary>
    /// Converter that converts boolean to Grid.RowDefinition.Height 
    /// </summary>
    public class ColTwoBoolToRowHeightConverter : IValueConverter
    {
        #region methods
        /// <summary>
        /// Method to convert boolean value to Grid.RowDefinition.Height 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>Grid.RowDefinition</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the value is null or not a bool, so the binding source must be a
            // bool.
            var InvertIt = (bool)value;

            // True sizes the row to its content; false gives a fixed height of 0 pixels, which
            // hides the row.
            return InvertIt ? new GridLength(0, GridUnitType.Auto) : new GridLength(0);
        }

        /// <summary>
        /// Method to convert value back 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>boolean</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any Auto length converts back to true whatever its value; pixel and star heights
            // give false.
            var result = ((GridLength)value).IsAuto;
            return result;
        }
        #endregion
    }
}
