namespace SyreLio.Settings.Model
{
    using System;

    /// <summary>
    /// The font GDI parameter.
    /// </summary>
    public class FontGdiParameter : GdiParameter
    {
        /// <summary>
        /// Font family value.
        /// </summary>
        String _fontFamily;

        /// <summary>
        /// Font size value.
        /// </summary>
        float _fontSize;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FontGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The string value.</param>
        public FontGdiParameter(String group, String key, String value)
                : base(group, key, value)
        {
            // Without this call the family would stay null and the size 0 until Value is set.
            ParseValue();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="fontFamily">The font family.</param>
        /// <param name="fontSize">Size of the font.</param>
        public FontGdiParameter(String group, String key, String fontFamily, float fontSize)
                : base(group, key)
        {
            // The fields are set directly, before UpdateValue, because the property setters would
            // each rewrite Value and reparse the half-set state.
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            UpdateValue();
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
            // The copy is built from the text, so the family and size come from parsing, and
            // defaults apply if the text is malformed.
            return new FontGdiParameter(Group, Key, Value);
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public override string Value
        {
            get { return base.Value; }
            
            set
            {
                base.Value = value;

                // ParseValue runs after the text is stored. Empty or null text returns early, so
                // the previous family and size are kept.
                ParseValue();

                OnPropertyChanged("FontFamily");
                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public String FontFamily
        {
            get { return _fontFamily; }
            
            set
            {
                _fontFamily = value;
                UpdateValue();

                OnPropertyChanged("FontFamily");
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public float FontSize
        {
            get { return _fontSize; }
            
            set
            {
                _fontSize = value;
                UpdateValue();

                OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        public void UpdateValue()
        {
            // This sets the overridden Value, which reparses the text. A family containing a comma
            // is therefore cut at the first comma when it is read back. The size is formatted with
            // the current culture, so a culture using a decimal comma, as in "Arial,10,5", reads
            // back with the family cut at the first comma.
            Value = String.Format("{0},{1}", FontFamily, FontSize);
        }

        /// <summary>
        /// Parses the value and set the font parameters.
        /// </summary>
        public void ParseValue() 
        {
            if (String.IsNullOrEmpty(Value))
            {
                return;
            }

            Int32 commaIndex = Value.IndexOf(',');

            // With no comma, or a trailing one, the whole text becomes the family, trailing comma
            // included, and the size defaults to 10.
            if (commaIndex == -1 || commaIndex == Value.Length - 1)
            {
                _fontFamily = Value;
                _fontSize = 10;
            }
            else
            {
                _fontFamily = Value.Substring(0, commaIndex);
                
                // TryParse writes 0 on failure, so the fallback of 10 must follow it. For example,
                // "Arial,abc" gives a size of 10, and "Arial,12" gives 12.
                if (!float.TryParse(Value.Substring(commaIndex + 1), out _fontSize))
                {
                    _fontSize = 10;
                }
            }            
        }
        /// <summary>
        /// Determines whether the specified key is a font key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><typeparamref name="true"/> if is a font key, <typeparamref name="false"/> if not.</returns>
        public static Boolean IsFontKey(String key)
        {
            // The key is matched without regard to case; null matches neither name.
            return String.Compare(key, "FontText", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(key, "FontGraphical", StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
