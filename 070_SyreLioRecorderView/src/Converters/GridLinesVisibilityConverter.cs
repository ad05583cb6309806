using SyreLio.Recorder.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    /// <summary>
    /// Hides an axis' grid lines on a Nichols chart, which draws its own gain-phase grid; every
    /// other chart type shows them.
    /// </summary>
    public class GridLinesVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ChartType chartType;
            if (value != null && Enum.TryParse(value.ToString(), out chartType) && chartType == ChartType.NICHOLS)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
