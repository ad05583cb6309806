/*
 * Number spinner whose up and down arrows step by a fraction of the current value instead of a
 * fixed amount, and which shows small values in exponent form. Coercion turns negative zero into
 * positive zero before the value is formatted.
 */
using System;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Core;
using Xceed.Wpf.Toolkit.Core.Converters;
using Xceed.Wpf.Toolkit.Primitives;

namespace SyreLio.Core.WPF
{
    public class CustomDoubleUpDown : Xceed.Wpf.Toolkit.DoubleUpDown
    {
        /// <summary>
        /// A step fraction of 0.05 moves 200 to 210 on increment and to 190 on decrement.
        /// </summary>
        private double _upDownSencitivity = 0.05; // In percentage increase/decrease from current value

        public CustomDoubleUpDown()
        {}

        protected override object OnCoerceValue(object newValue)
        {
            // Prevent a text of -9,99999e-20 to diplay rounded to -0
            if (newValue != null && (double) newValue == 0d)
            {
                // The comparison is true for both 0.0 and -0.0, and the literal returned is
                // positive zero, so the sign is dropped before formatting.
                return 0d;
            }
            return base.OnCoerceValue(newValue);
        }

        protected override void OnIncrement()
        {
            if (Value != null)
            {
                // The step scales with the magnitude, so a value of 0 would never move; the 1e-11
                // floor lets zero step to 1e-11.
                var increment = Math.Abs(Value.Value)*_upDownSencitivity;
                if (Math.Abs((double) increment) < 1e-11)
                {
                    increment = 1e-11;
                }
                if ((Value + increment) < Minimum && Minimum != null)
                {
                    Value = Minimum;
                }
                else
                {
                    Value = Value + increment;
                }
            }
        }

        protected override void OnDecrement()
        {
            if (Value != null)
            {
                // Uses the same scaling and 1e-11 floor as OnIncrement; for example, 2 steps down
                // to 1.9.
                var decrement = Math.Abs(Value.Value)*_upDownSencitivity;
                if (Math.Abs((double) decrement) < 1e-11)
                {
                    decrement = 1e-11;
                }
                // If the step would reach or cross Minimum, the value snaps to Minimum. With a
                // null Minimum there is no bound, so the value always steps down.
                if (Minimum == null || (Value - decrement) > Minimum)
                {
                    Value = Value - decrement;
                }
                else
                {
                    Value = Minimum;
                }
            }
        }

        protected override string ConvertValueToText()
        {
            if (Value != null)
            {
                // Any nonzero value below 1, negatives included, is shown in exponent form with up
                // to three decimals, so 0.00123 shows as 1.23E-3. Other values show up to four
                // decimals, so 12.34567 shows as 12.3457, in the current culture.
                if (Value != 0 && Value < 1)
                {
                    return Value.Value.ToString("0.###E+0", System.Globalization.CultureInfo.CurrentCulture);
                }
                return Value.Value.ToString("0.####", System.Globalization.CultureInfo.CurrentCulture);
            }

            return base.ConvertValueToText();
        }
    }
}
