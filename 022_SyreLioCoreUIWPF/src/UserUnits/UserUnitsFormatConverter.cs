/*
 * Scales a bound numeric value into user display units and scales edited text back.
 * SpecificConvert reads the unit settings from positions 7 to 11 of converterValues, computes the
 * factor, and divides the value by it. It also keeps that factor and the rounding flag in fields.
 * ConvertBack reuses those fields, so it relies on an earlier convert on the same instance.
 */
namespace SyreLio.Core.UI.WPF.UserUnits
{
    using System;
    using System.Globalization;

    /// <summary>
    /// User units format converter.
    /// </summary>
    public class UserUnitsFormatConverter : FormatConverter
    {
        private double _factor = 1;
        private bool _convertToInt = true;

        /// <summary>
        /// Returns 1 when selectedDisplayUnits is zero or negative. Otherwise it returns
        /// displayFactor, divided by ds402Factor when useDS402Units is set. Example: units 2,
        /// displayFactor 10, DS402 on and ds402Factor 4 give 2.5.
        /// </summary>
        public static double FindFactor(int selectedDisplayUnits, double displayFactor, bool useDS402Units, double ds402Factor)
        {
            double factor = 1;
            if (selectedDisplayUnits > 0)
            {
                factor = displayFactor;

                if (useDS402Units)
                    factor /= ds402Factor;

            }
            return factor;
        }

        protected override double SpecificConvert(double value, object[] converterValues)
        {
            int selectedDisplayUnits = 0;
            if (converterValues[7] != null)
                selectedDisplayUnits = (int) converterValues[7];
            _factor = FindFactor(selectedDisplayUnits, (double) converterValues[8], (bool) converterValues[9],
                                 (double) converterValues[10]);
            _convertToInt = (bool)converterValues[11];

            // A zero factor gives 0 instead of dividing by zero.
            if (_factor != 0)
                value /= _factor;
            else
                value = 0;
            return value;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            double dValue;
            // Text that won't parse goes to the base converter unchanged. Example: input 3 with
            // factor 2.5 becomes 7.5, and then 8 when _convertToInt is set.
            if (double.TryParse(value.ToString(), out dValue))
            {
                dValue *= _factor;
                if (_convertToInt)
                    dValue = Math.Round(dValue);

                value = dValue.ToString();
            }

            return base.ConvertBack(value, targetTypes, parameter, culture);
        }
    }
}
