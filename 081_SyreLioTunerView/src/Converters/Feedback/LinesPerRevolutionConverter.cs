/*
 * Shows an int count divided by four as lines per revolution, and multiplies edited values back by
 * four.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Tuner.View.Properties;

namespace SyreLio.Tuner.View.Converters.Feedback
{
    public class LinesPerRevolutionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int retVal = 0;

            if (value is int)
                retVal = (int)value;

            // Integer division drops any remainder, for example 1001 gives 250, and a non-int
            // value gives 0.
            return retVal / 4;

        }
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            int retVal;

            // Parsing uses the current culture and allows a sign, a decimal point and an exponent,
            // so "1e2" gives 100 and then 400. Nonzero fractional digits make the parse fail.
            if (Int32.TryParse(
                  value.ToString(),
                  System.Globalization.NumberStyles.AllowLeadingSign |
                  System.Globalization.NumberStyles.AllowDecimalPoint |
                  System.Globalization.NumberStyles.AllowExponent,
                  System.Globalization.CultureInfo.CurrentCulture,
                  out retVal))
            {
                return retVal * 4;
            }

            // Text that cannot be parsed goes back to the source as 0.
            return 0;

        }
    }
}
