using System;
using System.Globalization;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// A variable name prefix for one data type, stored in the PREFIX group under its number as
    /// "prefix,DATATYPE".
    /// </summary>
    public class PrefixGdiParameter : GdiParameter
    {
        public const string PrefixGroup = "PREFIX";

        public PrefixGdiParameter(int id, string prefix, string dataType)
            : base(PrefixGroup, id.ToString(CultureInfo.InvariantCulture), string.Format("{0},{1}", prefix, dataType))
        {
        }

        internal PrefixGdiParameter(string key, string value)
            : base(PrefixGroup, key, value)
        {
        }

        public override object Clone()
        {
            return new PrefixGdiParameter(Key, Value);
        }

        public string Prefix
        {
            get { return Part(0); }
        }

        public string DataType
        {
            get { return Part(1); }
        }

        /// <summary>
        /// Numbered entries of the PREFIX group are prefixes; USEPREFIX and other keys are not.
        /// </summary>
        public static bool IsPrefixEntry(string group, string key)
        {
            int id;
            return string.Compare(group, PrefixGroup, StringComparison.InvariantCultureIgnoreCase) == 0
                   && int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out id);
        }

        private string Part(int index)
        {
            string[] parts = (Value ?? string.Empty).Split(new[] { ',' }, 2);
            return index < parts.Length ? parts[index].Trim() : string.Empty;
        }
    }
}
