using System;
using System.Windows.Data;
using SyreLio.GmasIEC61131Programming.View.Properties;

namespace SyreLio.GmasIEC61131Programming.View.WpfView.Converters
{
    /// <summary>
    /// Tabpage tooltip converter
    /// </summary>
    public class ToolTipConverter : IMultiValueConverter
    {
        /// <summary>
        /// Compose the ToolTip for Tabpages using Program component, Graphic and graphic Type.
        /// Tool tip format - program location, Graphic name, Graphic type
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs at least four bound values, in the order the resource format expects. Fewer
            // values throw an IndexOutOfRangeException, and missing values are formatted as empty
            // text.
            return string.Format(Properties.Resources.FbdTabPage_GetPageToolTipText_Program_Location ,
                values[0], values[1], values[2], values[3]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}
