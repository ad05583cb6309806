/*
 * Multi-value converter that returns true only when values[0] parses as true, values[1] parses to
 * TabEnum.SES, and values[2] parses as true. Each value is read through ToString, so a bool that
 * fails to parse counts as false. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.ErrorMapping.Model;

namespace SyreLio.ErrorMapping.View.Converters.Drive
{
    public class DisabledErrTblVariablesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool editingModeEnabled;
            bool.TryParse(values[0].ToString(), out editingModeEnabled);
            if (!editingModeEnabled)
            {
                return false;
            }

            TabEnum selectedTab;
            // If the value fails to parse, selectedTab keeps the default value of TabEnum.
            Enum.TryParse<TabEnum>(values[1].ToString(), out selectedTab);
            if (selectedTab != TabEnum.SES)
            {
                return false;
            }

            bool noError;
            bool.TryParse(values[2].ToString(), out noError);
            if (!noError)
            {
                return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
