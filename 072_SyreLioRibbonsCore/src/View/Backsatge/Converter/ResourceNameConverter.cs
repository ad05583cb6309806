/*
 * Turns a bound value into localized text by looking up a resource string; converting back is not
 * supported.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using SyreLio.Ribbons.Core.Properties;

namespace SyreLio.Ribbons.Core.View.Backsatge.Converter
{
    class ResourceNameConverter : IValueConverter
    {

          public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The resource name is the parameter followed by the value text, e.g. parameter "Tab_"
            // and value "Home" give "Tab_Home".
            return Resources.ResourceManager.GetString(parameter + value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
