/*
 * Returns Visible only when the bound ExperimentType equals the ExperimentType given as the
 * converter parameter, and Collapsed otherwise, including for null.
 */
using SyreLio.AutomatedIdentification.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.AutomatedIdentification.View.Converters
{
    public class ExperimentntTypeToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both sides are unboxed, so the parameter must be an ExperimentType value rather than
            // a string, or the cast throws.
            if (value != null && (ExperimentType)value == (ExperimentType)parameter)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }

        #endregion IValueConverter Methods
    }
}
