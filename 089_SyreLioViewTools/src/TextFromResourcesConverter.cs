/*
 * Multi-binding converter that looks up a display string in the tool's resources. values[0] is the
 * key, values[1] a flag that turns lookup on, and values[2] a prefix appended after the key. It
 * tries the key plus prefix first, then the plain key, and returns the key itself when lookup is
 * off, the key is empty or nothing is found.
 */
using SyreLio.View.Tools.Properties;
using System;
using System.Text;
using System.Windows.Data;

namespace SyreLio.View.Tools
{
    public class TextFromResourcesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string value = (string)values[0];
            bool translate = (bool)values[1];

            if (translate && !String.IsNullOrEmpty(value))
            {
                string translatedString = null;

                // values[2] is read only when translation runs, e.g. key "Speed" with prefix
                // "_Short" tries "Speed_Short" and then "Speed".
                string prefix = (string)values[2];
                if (!string.IsNullOrEmpty(prefix))
                {
                    translatedString = Resources.ResourceManager.GetString(value + prefix);
                }

                if (String.IsNullOrEmpty(translatedString))
                {
                    translatedString = Resources.ResourceManager.GetString(value);
                }

                if (!String.IsNullOrEmpty(translatedString))
                {
                    return translatedString;
                }
            }
            return value;
        }

        public object[] ConvertBack(object value,
            Type[] targetTypes,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so any attempt to bind back throws.
            throw new NotSupportedException();
        }
    }
}
