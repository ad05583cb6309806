// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit): text <-> number for the up-down controls.
using System.Globalization;

namespace Xceed.Wpf.Toolkit.Core.Converters
{
    public static class NumberTextConverter
    {
        public static string ToText(double? value, CultureInfo culture)
        {
            return value.HasValue ? value.Value.ToString(culture) : string.Empty;
        }

        /// <summary>Empty text gives null; text that is no number gives the current value back.</summary>
        public static double? FromText(string text, CultureInfo culture, double? current)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            double result;
            return double.TryParse(text, NumberStyles.Any, culture, out result) ? result : current;
        }
    }
}
