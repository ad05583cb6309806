namespace SyreLio.Settings.Model
{
    using System;

    /// <summary>
    /// The class used to store Boolean GDI parameter.
    /// </summary>
    public class BooleanGdiParameter : GdiParameter
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The boolean value.</param>
        public BooleanGdiParameter(String group, String key, bool value)
                : base(group, key, value ? "ON" : "OFF")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The string value.</param>
        public BooleanGdiParameter(String group, String key, String value)
                : base(group, key, value)
        {
        }

        #endregion

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override Object Clone()
        {
            // The copy keeps the stored text as is, so "YES" or "TRUE" stay unchanged rather than
            // being normalised to "ON".
            return new BooleanGdiParameter(Group, Key, Value);
        }

        /// <summary>
        /// Gets or sets the bool value of parameter.
        /// </summary>
        public bool BooleanValue
        {
            get
            {
                // Only ON, YES and TRUE in any case count as true; any other text, including null
                // or an unrecognised word, reads as false.
                return String.Compare(Value, "ON", StringComparison.InvariantCultureIgnoreCase) == 0
                       || String.Compare(Value, "YES", StringComparison.InvariantCultureIgnoreCase) == 0
                       || String.Compare(Value, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0;
            }

            set
            {
                // Writing always stores "ON" or "OFF", whatever spelling was stored before.
                Value = value ? "ON" : "OFF";

                OnPropertyChanged("BooleanValue");
                OnPropertyChanged("Value");
            }
        }


        #region Static Members
        /// <summary>
        /// Determines whether the specified value is boolean value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><typeparamref name="true"/> if is a boolean value, <typeparamref name="false"/> if not.</returns>
        public static bool IsBooleanValue(String value)
        {
            // Accepts the three true words and their three opposites in any case; null matches
            // none of them and gives false.
            return String.Compare(value, "ON", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(value, "OFF", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(value, "YES", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(value, "NO", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(value, "TRUE", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(value, "FALSE", StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        #endregion
    }
}
