/*
 * WPF value converter that shows only the first three entries of a GmasType list. Lists shorter
 * than three, or values that are not a List<GmasType>, give an empty list; converting back is not
 * supported, so bindings must be one-way.
 */
using SyreLio.Tools.Model;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace SyreLio.Tools.Action.ModbusConfiguration
{
    public class DisplayTypeListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<GmasType> aValue = value as List<GmasType>;

            List<GmasType> aReturned = new List<GmasType>();
            // A list of exactly three yields all three entries; a list of two yields none.
            if (aValue != null && aValue.Count >= 3)
            {
                for (int i = 0; i < 3;i++)
                {
                    aReturned.Add(aValue[i]);
                }
            }

            return aReturned;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        
    }
}
