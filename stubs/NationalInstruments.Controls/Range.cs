// Stand-in for the NationalInstruments graph library's ranges (NationalInstruments.Controls):
// an immutable minimum/maximum pair whose text form parses back, as the recorder's converters use it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace NationalInstruments.Controls
{
    public struct Range<T> : IEquatable<Range<T>>
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; }
        public T Maximum { get; }

        public bool Equals(Range<T> other)
        {
            return EqualityComparer<T>.Default.Equals(Minimum, other.Minimum) && EqualityComparer<T>.Default.Equals(Maximum, other.Maximum);
        }

        public override bool Equals(object obj) => obj is Range<T> other && Equals(other);

        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(Minimum) * 397 ^ EqualityComparer<T>.Default.GetHashCode(Maximum);
        }

        public static bool operator ==(Range<T> left, Range<T> right) => left.Equals(right);

        public static bool operator !=(Range<T> left, Range<T> right) => !left.Equals(right);

        /// <summary>"[minimum, maximum]" in the invariant culture; TryParse reads it back.</summary>
        public override string ToString()
        {
            return "[" + Format(Minimum) + ", " + Format(Maximum) + "]";
        }

        public static bool TryParse(string text, out Range<T> range)
        {
            range = default(Range<T>);
            if (text == null) return false;
            text = text.Trim();
            if (text.StartsWith("[") && text.EndsWith("]")) text = text.Substring(1, text.Length - 2);
            var parts = text.Split(',');
            if (parts.Length != 2) return false;
            try
            {
                var converter = TypeDescriptor.GetConverter(typeof(T));
                range = new Range<T>((T)converter.ConvertFromInvariantString(parts[0].Trim()), (T)converter.ConvertFromInvariantString(parts[1].Trim()));
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex is InvalidCastException)
            {
                return false;
            }
        }

        private static string Format(T value)
        {
            // "R" keeps doubles exact, so a parsed range equals the one written.
            string format = value is double || value is float ? "R" : null;
            return value is IFormattable formattable ? formattable.ToString(format, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public static class Range
    {
        public static Range<T> Create<T>(T minimum, T maximum)
        {
            return new Range<T>(minimum, maximum);
        }
    }
}
