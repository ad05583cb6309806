/*
 * Binds a grid density setting to a group of check-style controls. Each control passes its own
 * density as the parameter and is checked when that density matches the bound one. Checking a
 * control writes its density back.
 */
using SyreLio.Recorder.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class GridDensityToBoolCoverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GridDensityEnum param = GridDensityEnum.Regular;
            GridDensityEnum val = GridDensityEnum.Regular;

            // If parsing fails, the out value is set to the enum's zero value, not to the Regular
            // initializer. Both value and parameter must be non-null.
            Enum.TryParse(value.ToString(), out val);
            Enum.TryParse(parameter.ToString(), out param);
            return val == param;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GridDensityEnum ret = GridDensityEnum.Regular;
            if (value is bool)
            {
                bool val = (bool)value;
                // An unchecked control returns Regular rather than leaving the bound value alone.
                if (val)
                {
                    Enum.TryParse(parameter.ToString(), out ret);
                }
            }

            return ret;
        }
        #endregion
        #endregion
    }
}
