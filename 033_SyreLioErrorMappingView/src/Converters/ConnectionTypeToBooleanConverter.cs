/*
 * Maps a stored connection type onto a pair of boolean flags and back, so two checkable controls
 * can share one enum value. A converter parameter of "1" ties a control to ToRefDevice, and any
 * other parameter ties it to ToLinearEncoder; a missing or unparseable value counts as
 * ToRefDevice.
 */
using SyreLio.ErrorMapping.Model;
using System;
using System.Globalization;
using System.Windows.Data;
namespace SyreLio.ErrorMapping.View.Converters
{
    public class ConnectionTypeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConnectionTypeEnum result;
            // Value text is parsed by enum name or number. A null or unparseable value still
            // checks the "1" control, which makes ToRefDevice the default selection.
            if (parameter.ToString() == "1")
            {
                if (value == null || !Enum.TryParse(value.ToString(), out result))
                {
                    return true;
                }
                if (result == ConnectionTypeEnum.ToRefDevice)
                {
                    return true;
                }
                return false;
            }
            if (value == null || !Enum.TryParse(value.ToString(), out result))
            {
                return false;
            }
            if (result == ConnectionTypeEnum.ToLinearEncoder)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to ToRefDevice. Otherwise an unchecked "1" control yields ToLinearEncoder,
            // and an unchecked control with any other parameter yields ToRefDevice.
            if (value == null)
            {
                return ConnectionTypeEnum.ToRefDevice;
            }
            bool isChecked = (bool)value;
            if (parameter.ToString() == "1")
            {
                if (isChecked)
                {
                    return ConnectionTypeEnum.ToRefDevice;
                }
                return ConnectionTypeEnum.ToLinearEncoder;
            }
            if (isChecked)
            {
                return ConnectionTypeEnum.ToLinearEncoder;
            }
            return ConnectionTypeEnum.ToRefDevice;
        }
    }
}
