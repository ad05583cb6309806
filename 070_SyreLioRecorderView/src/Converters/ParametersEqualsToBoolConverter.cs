/*
 * Returns true only when a bool flag is set and two pairs of values have equal text forms.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    class ParametersEqualsToBoolConverter : IMultiValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any null or unset input gives false, before any cast or index is tried.
            if (values.Any(v => v == null || v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            // At least five values are required, and values[0] must be a bool. Example: true, 3,
            // "3", A, B gives false, because "A" is not equal to "B".
            return ((bool)values[0] && (values[1].ToString() == values[2].ToString() && values[3].ToString() == values[4].ToString()));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
