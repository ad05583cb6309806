/*
 * Builds a motor enable/disable tooltip. values[1] is parsed as an AxisTunerState, which picks the
 * base text. values[0] is a numeric fieldbus state code, which appends a localized state name. The
 * NotEnabledByFieldbus state and unparsable codes return the base text with no suffix.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Tuner.View.Properties;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tuner.View.Converters
{
    public class FieldbusStateToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AxisTunerState tunerState;
            // At least two values are needed, and values[1] is parsed from its text, which
            // Enum.TryParse accepts as either a member name or a number; failure yields null.
            if (values == null || values.Count() < 2 || !Enum.TryParse(values[1].ToString(), out tunerState))
                return null;
            string toolTip = "";

            // States not handled below leave the base text empty, so any suffix then starts with a
            // space.
            switch (tunerState)
            {
                case AxisTunerState.Enable:
                case AxisTunerState.EnablingMotor:
                    toolTip = Resources.DisableMotorToolTipText;
                    break;
                case AxisTunerState.Disabled:
                    toolTip = Resources.EnableMotorToolTipText;
                    break;
                case AxisTunerState.NotEnabledByFieldbus:
                    // This state returns straight away, so no fieldbus state name is appended.
                    return Resources.EnableMotorToolTipText;
            }

            int value;

            if (!int.TryParse(values[0].ToString(), out value))
                return toolTip;

            // Only the codes 1, 2, 4 and 8 add a suffix, for example 4 gives the base text plus "
            // " plus the SafeOp text; a code such as 3 returns the base text alone.
            switch (value)
            {
                case 1:
                    return toolTip + " " + Resources.InitStateTxt;
                case 2:
                    return toolTip + " " + Resources.PreOpStateTxt;
                case 4:
                    return toolTip + " " + Resources.SafeOpStateTxt;
                case 8:
                    return toolTip + " " + Resources.OPStateTxt;
                default:
                    return toolTip;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
