#region usings
using System;
using System.Windows.Data;

#endregion

namespace SyreLio.View.Model
{
    /// <summary>
    /// Convert Boolean To listbox Selection mode
    /// </summary>
    public class BoolToSelectionModeConverter : IValueConverter
    {
        #region methods
        /// <summary>
        /// Method to convert boolean value to listbox selection mode 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>SelectionMode</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True allows a single selection; false gives Extended, where Shift and Ctrl extend
            // the selection. A null or non-bool value makes the cast throw.
            return (System.Windows.Controls.SelectionMode)(((bool)value) ?
                                                           System.Windows.Controls.SelectionMode.Single : System.Windows.Controls.SelectionMode.Extended);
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
            // Only Single converts back to true. Multiple and Extended both give false, so
            // Multiple converts to false and then back to Extended.
            var result = (System.Windows.Controls.SelectionMode)value == System.Windows.Controls.SelectionMode.Single;
            return result;
        }
        #endregion
    }
}
