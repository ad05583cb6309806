/*
 * Both directions return 1000 divided by the value, so the mapping is its own inverse, for example
 * 4 gives 250 and 250 gives 4. Zero maps to zero in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Tuner.View.Properties;

namespace SyreLio.Tuner.View.Converters.Feedback
{
    public class MicronsPerCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            float retVal = 0;

            if (value is float)
                retVal = (float)value;

            // This guards against dividing by zero, and it also covers a value that is not a
            // float.
            if (retVal == 0)
                return retVal;

            return (float)(1000 / retVal);
        }
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Convert.ToSingle accepts numeric values and numeric strings alike.
            float convertedValue = System.Convert.ToSingle(value);

            if (convertedValue == 0)
                return 0;
            
            return (float)(1000 / convertedValue);
        }
    }
}
