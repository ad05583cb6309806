/*
 * Builds the header of the upload/download resource dialog by putting the bound value's text into
 * a localized format string. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Core.Controls.Properties;
namespace SyreLio.Core.Controls.Workspace.WPF.Converters
{
    public class GmasResourcesMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must not be null, because ToString is called on it.
            string text = value.ToString();

			return string.Format(Properties.Resources.UploadDownloadResourceDialog_header, text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
