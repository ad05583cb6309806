/*
 * Formats a double for display, either as the value itself or as its reciprocal. The choice comes
 * from a bool in values[1] and an integer parameter. The sentinel values MinValue and MaxValue,
 * and NaN, show as "N/A". Results below 0.001 switch to scientific notation with up to four
 * decimals.
 */
using System;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class DiffConverter : IMultiValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(values[0] is double))
                return System.Windows.DependencyProperty.UnsetValue;

            double val = (double)values[0];
            // Unlike ==, Equals treats NaN as equal to NaN, so this test does catch NaN.
            if (val == double.MinValue || val == double.MaxValue || val.Equals(double.NaN))
                return "N/A";

            bool init = false;
            // values[1] must be a bool or UnsetValue. Anything else fails the cast.
            if (values[1] != System.Windows.DependencyProperty.UnsetValue)
                init = (bool)values[1];

            if (init)
            {
                // When the flag is set, the value is made positive before it is formatted.
                val = Math.Abs(val);
            }

            int div = 1;
            if (parameter != null)
            {
                // The parameter must be numeric text. Without a parameter, the divisor is 1.
                div = System.Convert.ToInt32(parameter.ToString());
            }

            // The reciprocal is shown when the flag is true with parameter 1, or false with
            // parameter 2. Example: 2000 gives 1/2000 = 0.0005, which prints as "5E-4". A value of
            // 4 prints as "0.25".
            if (init && div == 1 || !init && div == 2)
            {
                if (val == 0)
                {
                    return "N/A";
                }

                double timeStamp = Math.Abs(1.0 / val);
                if (timeStamp < 0.001 && timeStamp != 0.0)
                {
                    return timeStamp.ToString("0.####E+0");
                }
                else
                {
                    return timeStamp.ToString("0.####");
                }

            }
            else
            {
                // The value is shown as it is. Example: 0.00012345 prints as "1.2345E-4", and
                // 12.345678 prints as "12.3457".
                if (val != 0 && Math.Abs(val) < 0.001)
                {
                    return val.ToString("0.####E+0");
                }
                else
                {
                    return val.ToString("0.####");
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
