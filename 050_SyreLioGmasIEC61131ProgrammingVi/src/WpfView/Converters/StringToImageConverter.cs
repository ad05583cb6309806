/*
 * Turns a bound value into a relative pack URI for a PNG in this assembly's Resources folder.
 */
namespace SyreLio.GmasIEC61131Programming.View.WpfView.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, the value "Save" becomes the relative URI
            // /SyreLio.GmasIEC61131Programming.View;component/Resources/Save.png.
            return new Uri(
                string.Format("/SyreLio.GmasIEC61131Programming.View;component/Resources/{0}.png", value),
                UriKind.Relative);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
