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
    public class BoolToRowHeightConverter : IValueConverter
    {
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

            // True makes the row fill the remaining space (1*); false sizes it to its content
            // (Auto).
            return InvertIt ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Auto);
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
            // Only exactly 1* converts back to true; 2*, Auto or a pixel height all give false.
            var result = (((GridLength)value).Value == 1 && ((GridLength)value).IsStar);
            return result;
        }
    }
}
