/*
 * Maps the two programming tool types to tab indexes and back: Dictionary is 0, and every other
 * value becomes 1 when converting. Converting back, 0 gives Dictionary and any other integer gives
 * Properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class ProgrammingToolTypeToIndexConverter : IValueConverter
    {
        #region Converter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ProgrammingToolType)value == ProgrammingToolType.Dictionary ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value == 0 ? ProgrammingToolType.Dictionary : ProgrammingToolType.Properties;
        }

        #endregion
    }
}
