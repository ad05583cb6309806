using System.Globalization;

namespace SyreLio.Core.Base.Strings
{
    /// <summary>
    /// Text conversions callable on the string itself, in the invariant culture like
    /// StringHelper.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The number the text holds, or NaN when it holds none (null and empty included).
        /// </summary>
        public static double ParseDouble(this string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN;
        }

        /// <summary>
        /// The number the text holds as a float, or NaN when it holds none (null and empty included).
        /// </summary>
        public static float ParseFloat(this string text)
        {
            float value;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : float.NaN;
        }

        /// <summary>
        /// The integer the text holds, or defaultValue when it holds none (null and empty included).
        /// </summary>
        public static int ParseStringToIntWithDefaultValue(this string text, int defaultValue)
        {
            int value;
            return StringHelper.TryParseInt32(text, out value) ? value : defaultValue;
        }
    }
}
