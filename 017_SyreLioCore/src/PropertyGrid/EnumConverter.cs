using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
    /// <summary>
    /// Converts between an enum array element and the (value, text) item that EnumHelper.ToList
    /// puts in the list of an enum cell, so the combo box selects the matching item.
    /// </summary>
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumValue = value as Enum;
            if (enumValue == null)
            {
                return value;
            }

            // The same text as EnumHelper.ToList, so the pair equals the listed item.
            string description = (string)TypeDescriptor.GetConverter(enumValue).ConvertTo(enumValue, typeof(string));
            return new KeyValuePair<Enum, string>(enumValue, description);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is KeyValuePair<Enum, string>)
            {
                return ((KeyValuePair<Enum, string>)value).Key;
            }

            return value;
        }
    }
}
