using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// An ExponentTextBox that shows and takes whole numbers in hexadecimal ("0x1F"; the "0x" may
    /// be left out when typing).
    /// </summary>
    public class HexTextBox : ExponentTextBox
    {
        private readonly HexValidationRule _typeRule = new HexValidationRule();

        public HexTextBox()
        {
            Type = "int64";
        }

        protected override FormatConverter GetTextConverter()
        {
            return new HexFormatConverter();
        }

        protected override TypeValidationRule TypeValidationRule
        {
            get { return _typeRule; }
        }

        internal static bool TryParseHex(string text, out long value)
        {
            value = 0;
            if (text == null)
            {
                return false;
            }

            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }

            return text.Length > 0 && long.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        private class HexFormatConverter : FormatConverter
        {
            private string _type = "int64";

            public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                _type = values.Length > 1 && values[1] is string ? (string)values[1] : "int64";
                double value;
                if (!TryGetDouble(values[0], out value))
                {
                    return string.Empty;
                }

                return "0x" + ((long)Math.Round(value)).ToString("X", CultureInfo.InvariantCulture);
            }

            public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                var result = base.ConvertBack(value, targetTypes, parameter, culture);
                long number;
                result[0] = TryParseHex(value as string, out number)
                    ? ParseValue(number.ToString(CultureInfo.CurrentCulture), _type)
                    : Binding.DoNothing;
                return result;
            }
        }

        private class HexValidationRule : TypeValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                long number;
                if (TryParseHex(GetBoundValue(value), out number))
                {
                    return ValidationResult.ValidResult;
                }

                return new ValidationResult(false, string.Format(SyreLio.Core.Resources.Properties.Resources.TypeValidationError ?? string.Empty, "hexadecimal number"));
            }
        }
    }
}
