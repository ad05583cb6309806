/*
 * Maps a position choice onto two boolean flags and back, so a pair of checkable controls can
 * share one PositionEnum value. Parameter "1" ties a control to StartPosition, and any other
 * parameter ties it to EndPosition; a missing or unparseable value counts as StartPosition.
 */
using SyreLio.ErrorMapping.Model;
using System;
using System.Globalization;
using System.Windows.Data;
namespace SyreLio.ErrorMapping.View.Converters
{
    public class PositionToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PositionEnum result;
            // Value text is parsed by enum name or number. A null or unparseable value checks only
            // the "1" control, which makes StartPosition the default.
            if (parameter.ToString() == "1")
            {
                if (value == null || !Enum.TryParse(value.ToString(), out result))
                {
                    return true;
                }
                if (result == PositionEnum.StartPosition)
                {
                    return true;
                }
                return false;
            }
            if (value == null || !Enum.TryParse(value.ToString(), out result))
            {
                return false;
            }
            if (result == PositionEnum.EndPosition)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to StartPosition. An unchecked "1" control yields EndPosition, and an
            // unchecked control with any other parameter yields StartPosition.
            if (value == null)
            {
                return PositionEnum.StartPosition;
            }
            bool isChecked = (bool)value;
            if (parameter.ToString() == "1")
            {
                if (isChecked)
                {
                    return PositionEnum.StartPosition;
                }
                return PositionEnum.EndPosition;
            }
            if (isChecked)
            {
                return PositionEnum.EndPosition;
            }
            return PositionEnum.StartPosition;
        }
    }
}
