/*
 * Combines three bound values into one flag for a multi-binding. The result is true only when all
 * three parse as booleans and all three are true; in every other case it is false.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Converters
{
    public class RunIdentificationExperimentEnabledConverter :
     IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter,
         System.Globalization.CultureInfo culture)
        {
            bool isStateCheck;
            bool isInmotion;
            bool isSessionConnected;

            bool result = false; // initialized to default value
            // Each value is parsed from its string form, so either a boxed bool or text such as
            // "True" is accepted. Fewer than three values, or any value that does not parse,
            // leaves the result false. Values past the third are ignored.
            if (values != null && values.Count() >= 3
             && bool.TryParse(values[0].ToString(), out isStateCheck)
             && bool.TryParse(values[1].ToString(), out isInmotion)
             && bool.TryParse(values[2].ToString(), out isSessionConnected))
            {
                result = (isStateCheck && isInmotion && isSessionConnected) ? true : false;
            }

            return result;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
         System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; any binding that tries to write back through this converter
            // throws.
            throw new NotImplementedException();
        }

    }
}
