/*
 * Converts between a StringLength value and the text shown in an editor: StringLength.F0 appears
 * as empty text and any other value as its number, while text read back is clamped to at most 255.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class ParameterStringLengthConverter : IValueConverter
    {
        #region IValueConverter Members

        // string length to string
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is StringLength)
            {
                var len = (StringLength)value;
                // F0 shows as an empty cell, as does any value that is not a StringLength at all.
                if (len == SyreLio.GmasIEC61131Programming.Model.StringLength.F0)
                {
                    return string.Empty;
                }

                return ((uint) len).ToString(CultureInfo.InvariantCulture);
            }

		    return string.Empty;
        }

        // string to string length
	    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	    {
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str))
                return  StringLength.F0;
            str = str.Trim();
            if (string.IsNullOrWhiteSpace(str))
                return StringLength.F0;

            uint length;
            if (!UInt32.TryParse(str, out length))
                return StringLength.F0;

            // Numbers above 255 are clamped, not rejected, so "300" yields the value cast from
            // 255; empty, blank or unparsable text yields F0 instead.
            if (length > 255)
                length = 255;

            return (StringLength) length;
	    }
        #endregion
    }
}
