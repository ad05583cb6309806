using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// Convert InsertFBMode enum to and from boolean.
    /// </summary>

    public class InsertFBModeToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value from InsertFBMode to bool.
        /// </summary>
        /// <param name="value">The InsertFBMode value to convert.</param>
        /// <param name="targetType">The parameter is not used.</param>
        /// <param name="parameter">The numeric value of the InsertFBMode to compare with.</param>
        /// <param name="culture">The parameter is not used.</param>
        /// <returns>True when the value matches the parameter, otherwise false.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) ||
                (parameter == null))
            {
                return false;
            }

            InsertFBMode insertFBMode;
            // value is parsed from its string form, so both an enum value and its name or number
            // as text are accepted.
            if (!Enum.TryParse(value.ToString(), out insertFBMode))
            {
                return false;
            }

            int result;
            // The parameter is a string such as "1" in XAML, so it is parsed as an integer instead
            // of being cast.
            if (!Int32.TryParse(parameter.ToString(), out result))
            {
                return false;
            }

            // True only for the radio option whose number matches, which lets one converter serve
            // a group of radio buttons.
            return result == (int)insertFBMode;
        }

        /// <summary>
        /// Converts a value from bool to InsertFBMode.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The parameter is not used.</param>
        /// <param name="parameter">The numeric value of the InsertFBMode to return.</param>
        /// <param name="culture">The parameter is not used.</param>
        /// <returns>When the value is not true the result is <see cref="DependencyProperty.UnsetValue"/>;
        /// when the parameter is not a number the result is <see cref="InsertFBMode.AutoDeclareInstance"/>.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) ||
                (parameter == null) ||
                !(value is bool) ||
                !(bool)value)
            {
                // Unchecking a radio button returns UnsetValue so the source keeps the mode set by
                // the button that was checked.
                return DependencyProperty.UnsetValue;
            }

            int result;
            if (!Int32.TryParse(parameter.ToString(), out result))
            {
                // A non-numeric parameter falls back to AutoDeclareInstance rather than failing
                // the binding.
                return InsertFBMode.AutoDeclareInstance;
            }

            // A number outside the enum is cast as-is and not checked.
            return (InsertFBMode)result;
        }
    }
}
