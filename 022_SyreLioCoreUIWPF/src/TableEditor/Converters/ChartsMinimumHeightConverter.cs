/*
 * Converts a column count and up to four chart-visibility flags into a minimum height, reserving
 * 150 pixels for each row of visible charts.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF.TableEditor.Converters
{
    public class ChartsMinimumHeightConverter : IMultiValueConverter
    {
        public const int MinChartHeigth = 150;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than five values there is nothing to count, so the height is zero.
            if (values.Count() < 5)
                return 0.0;

            int columns = (int)values[0];
            int charts = 0;
            for (int i = 1; i < 5; i++) {
                if (values[i] is bool) {
                    charts += (bool)values[i] ? 1 : 0;
                }
            }

            // Rows are rounded up. For example, three charts in two columns give Ceiling(1.5) = 2
            // rows, which is 300. A column count of zero throws DivideByZeroException because the
            // division is done in decimal.
            double height = (double)Math.Ceiling(charts / (decimal)columns) * MinChartHeigth;
            return height;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
