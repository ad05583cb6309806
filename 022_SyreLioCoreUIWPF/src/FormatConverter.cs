using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Converts between the value of an ExponentTextBox and its text. The multi-binding hands it,
    /// in this order: [0] the value, [1] the type name ("double", "float", "int", "uint16", ...),
    /// [2] the decimal digits, [3] whether exponent notation is allowed, [4] whether trailing
    /// zeros are dropped, [5] the exponent threshold and [6] an explicit number format. Derived
    /// converters read further values after these seven.
    /// </summary>
    public class FormatConverter : IMultiValueConverter
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "bool", typeof(bool) }, { "boolean", typeof(bool) },
            { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) },
            { "int16", typeof(short) }, { "short", typeof(short) },
            { "uint16", typeof(ushort) }, { "ushort", typeof(ushort) },
            { "int", typeof(int) }, { "int32", typeof(int) },
            { "uint", typeof(uint) }, { "uint32", typeof(uint) },
            { "int64", typeof(long) }, { "long", typeof(long) },
            { "uint64", typeof(ulong) }, { "ulong", typeof(ulong) },
            { "float", typeof(float) }, { "single", typeof(float) },
            { "double", typeof(double) }, { "decimal", typeof(decimal) }
        };

        /// <summary>
        /// Type name of the value shown by the latest Convert; ConvertBack produces that type.
        /// </summary>
        private string _type = "double";

        /// <summary>
        /// The CLR type for a type name; unknown names count as double.
        /// </summary>
        public static Type GetValueType(string type)
        {
            Type result;
            if (type != null && Types.TryGetValue(type.Trim(), out result))
            {
                return result;
            }

            return typeof(double);
        }

        /// <summary>
        /// True for the whole-number type names (bool included).
        /// </summary>
        public static bool IsIntegerType(string type)
        {
            var t = GetValueType(type);
            return t != typeof(double) && t != typeof(float) && t != typeof(decimal);
        }

        /// <summary>
        /// Formats a number for display. Whole-number types show the rounded value. Otherwise an
        /// explicit numberFormat wins; without one the value is rounded to decimalDigits decimals,
        /// or, when allowExponent is set and its decimal exponent is at most -exponentThreshold or
        /// at least decimalDigits + exponentThreshold, written as mantissa and exponent with
        /// decimalDigits mantissa decimals (0.000012345 gives 1.2345E-05 with 5 digits and
        /// threshold 4). removeTrailingZeros drops zeros after the decimal point.
        /// </summary>
        public static string ExponentFormat(double value, string type, int decimalDigits, bool allowExponent, bool removeTrailingZeros, int exponentThreshold, string numberFormat = null)
        {
            var culture = CultureInfo.CurrentCulture;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(culture);
            }

            if (IsIntegerType(type))
            {
                return Math.Round(value).ToString("0", culture);
            }

            if (!string.IsNullOrEmpty(numberFormat))
            {
                return value.ToString(numberFormat, culture);
            }

            decimalDigits = Math.Max(0, Math.Min(decimalDigits, 15));
            string digits = new string(removeTrailingZeros ? '#' : '0', decimalDigits);
            string pointPart = decimalDigits > 0 ? "." + digits : string.Empty;

            if (allowExponent && value != 0)
            {
                int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
                if (exponent <= -exponentThreshold || exponent >= decimalDigits + exponentThreshold)
                {
                    return value.ToString("0" + pointPart + "E+00", culture);
                }
            }

            // Rounding first keeps "-0" away: -0.000001 with 5 digits shows as 0.
            double rounded = Math.Round(value, decimalDigits);
            if (rounded == 0)
            {
                rounded = 0;
            }

            return rounded.ToString("0" + pointPart, culture);
        }

        /// <summary>
        /// Reads a value as a double: numbers directly (a float through its shortest text, so 0.1f
        /// stays 0.1), text by the current culture. The text of ±double.MaxValue, which does not
        /// parse back, stands for that limit.
        /// </summary>
        public static bool TryGetDouble(object value, out double result)
        {
            result = 0;
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return false;
            }

            if (value is float)
            {
                return double.TryParse(((float)value).ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            }

            var text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result))
                {
                    return true;
                }

                if (text.Length > 0 && text.Trim('-') == double.MaxValue.ToString(CultureInfo.CurrentCulture))
                {
                    result = text.StartsWith("-", StringComparison.Ordinal) ? double.MinValue : double.MaxValue;
                    return true;
                }

                return false;
            }

            if (value is bool)
            {
                result = (bool)value ? 1 : 0;
                return true;
            }

            if (value is IConvertible && !(value is DateTime))
            {
                try
                {
                    result = System.Convert.ToDouble(value, CultureInfo.CurrentCulture);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            return false;
        }

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            _type = values.Length > 1 && values[1] is string ? (string)values[1] : "double";

            double value;
            if (!TryGetDouble(values[0], out value))
            {
                // Nothing bound yet shows as empty; anything else that is not a number shows as is.
                return values[0] == null || values[0] == DependencyProperty.UnsetValue ? string.Empty : values[0].ToString();
            }

            value = SpecificConvert(value, values);

            return ExponentFormat(value, _type,
                                  GetValue(values, 2, 5),
                                  GetValue(values, 3, true),
                                  GetValue(values, 4, true),
                                  GetValue(values, 5, 4),
                                  values.Length > 6 ? values[6] as string : null);
        }

        /// <summary>
        /// Turns the bound value into the shown value before it is formatted; the base shows it
        /// unchanged.
        /// </summary>
        protected virtual double SpecificConvert(double value, object[] converterValues)
        {
            return value;
        }

        /// <summary>
        /// Parses the text into the value type of the latest Convert. Only the value (the first
        /// binding) is written back; text that does not parse leaves it unchanged.
        /// </summary>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            int count = targetTypes != null && targetTypes.Length > 0 ? targetTypes.Length : 1;
            var result = new object[count];
            for (int i = 1; i < count; i++)
            {
                result[i] = Binding.DoNothing;
            }

            result[0] = ParseValue(value == null ? null : value.ToString(), _type);
            return result;
        }

        /// <summary>
        /// Text to a value of the named type, or Binding.DoNothing when it does not parse or does
        /// not fit.
        /// </summary>
        public static object ParseValue(string text, string type)
        {
            double number;
            if (!TryGetDouble(text, out number))
            {
                return Binding.DoNothing;
            }

            var valueType = GetValueType(type);
            try
            {
                if (valueType == typeof(double))
                {
                    return number;
                }

                if (valueType == typeof(bool))
                {
                    return number != 0;
                }

                if (valueType == typeof(float) || valueType == typeof(decimal))
                {
                    return System.Convert.ChangeType(number, valueType, CultureInfo.InvariantCulture);
                }

                return System.Convert.ChangeType(Math.Round(number), valueType, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                return Binding.DoNothing;
            }
        }

        private static T GetValue<T>(object[] values, int index, T defaultValue)
        {
            if (values.Length > index && values[index] is T)
            {
                return (T)values[index];
            }

            return defaultValue;
        }
    }
}
