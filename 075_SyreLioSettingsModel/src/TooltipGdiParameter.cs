namespace SyreLio.Settings.Model
{
    using System;

    /// <summary>
    /// <see cref="GdiParameter"/> parameter with tooltip value.
    /// </summary>
    public class TooltipGdiParameter : GdiParameter
    {
        #region Fields

        /// <summary>
        /// if true show type in tooltip.
        /// </summary>
        bool _showType;
        /// <summary>
        /// if true show dimension in tooltip.
        /// </summary>
        bool _showDimension;
        /// <summary>
        /// if true show properties in tooltip.
        /// </summary>
        bool _showProperties;
        /// <summary>
        /// if true show symbol in tooltip.
        /// </summary>
        bool _showSymbol;
        /// <summary>
        /// if true show init value in tooltip.
        /// </summary>
        bool _showInitValue;
        /// <summary>
        /// if true show tag in tooltip.
        /// </summary>
        bool _showTag;
        /// <summary>
        /// If true show description in tooltip.
        /// </summary>
        bool _showDescription;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="TooltipGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public TooltipGdiParameter(String group, String key, String value)
                : base(group, key, value)
        {
            // The flag fields start out false, so they must be filled from the stored text before
            // any getter runs.
            ParseValue();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override Object Clone()
        {
            // Cloning from the text makes the copy reparse the flags, so both objects end up in
            // the same state.
            return new TooltipGdiParameter(Group, Key, Value);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public override string Value
        {
            get { return base.Value; }

            set
            {
                base.Value = value;

                // The flags are rebuilt from the new text before the notices, so bound views read
                // the updated state.
                ParseValue();

                OnPropertyChanged("ShowType");
                OnPropertyChanged("ShowDimension");
                OnPropertyChanged("ShowProperties");
                OnPropertyChanged("ShowSymbol");
                OnPropertyChanged("ShowInitValue");
                OnPropertyChanged("ShowTag");
                OnPropertyChanged("ShowTag");
                OnPropertyChanged("ShowDescription");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show type].
        /// </summary>
        public bool ShowType
        {
            get { return _showType; }

            set
            {
                _showType = value;
                // The stored text is rebuilt from every flag, not just this one. The base setter
                // is used there, so the text is not parsed again.
                UpdateValue();

                OnPropertyChanged("ShowType");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show dimension].
        /// </summary>
        public bool ShowDimension
        {
            get { return _showDimension; }

            set
            {
                _showDimension = value;
                UpdateValue();

                OnPropertyChanged("ShowDimension");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show properties].
        /// </summary>
        public bool ShowProperties
        {
            get { return _showProperties; }

            set
            {
                _showProperties = value;
                UpdateValue();

                OnPropertyChanged("ShowProperties");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show symbol].
        /// </summary>
        public bool ShowSymbol
        {
            get { return _showSymbol; }

            set
            {
                _showSymbol = value;
                UpdateValue();

                OnPropertyChanged("ShowSymbol");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show init value].
        /// </summary>
        public bool ShowInitValue
        {
            get { return _showInitValue; }

            set
            {
                _showInitValue = value;
                UpdateValue();

                OnPropertyChanged("ShowInitValue");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show tag].
        /// </summary>
        public bool ShowTag
        {
            get { return _showTag; }

            set
            {
                _showTag = value;
                UpdateValue();

                OnPropertyChanged("ShowTag");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show description].
        /// </summary>
        public bool ShowDescription
        {
            get { return _showDescription; }

            set
            {
                _showDescription = value;
                UpdateValue();

                OnPropertyChanged("ShowDescription");
                OnPropertyChanged("Value");
            }
        }
        #endregion Properties

        /// <summary>
        /// Parses the value.
        /// </summary>
        protected void ParseValue()
        {
            // All flags are cleared first, so any code missing from the text means "off". Empty
            // text, null or "0" leaves every flag off.
            _showType = false;
            _showDimension = false;
            _showProperties = false;
            _showSymbol = false;
            _showInitValue = false;
            _showTag = false;
            _showDescription = false;

            if (String.IsNullOrEmpty(Value) || String.Compare(Value, "0", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return;
            }

            // Codes are separated by commas and trimmed. Unknown codes, including 3 and the
            // leading "0" that UpdateValue writes, are ignored, and repeated codes are harmless.
            String[] values = Value.Split(',');

            foreach (String s in values)
            {
                // The codes map to flags as follows: 1 type, 2 dimension, 4 properties, 5 symbol,
                // 6 init value, 7 tag, 8 description.
                switch (s.Trim())
                {
                    case "1":
                        _showType = true;
                        break;
                    case "2":
                        _showDimension = true;
                        break;
                    case "4":
                        _showProperties = true;
                        break;
                    case "5":
                        _showSymbol = true;
                        break;
                    case "6":
                        _showInitValue = true;
                        break;
                    case "7":
                        _showTag = true;
                        break;
                    case "8":
                        _showDescription = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        protected void UpdateValue()
        {
            // The text always starts with "0", so the emptiness checks below are always true and
            // every code gets a leading comma. For example, type and tag give "0,1,7", and no
            // flags give "0", which ParseValue reads back as all off.
            String value = "0";

            if (ShowType)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "1";
            }

            if (ShowDimension)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "2";
            }

            if (ShowProperties)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "4";
            }

            if (ShowSymbol)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "5";
            }

            if (ShowInitValue)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "6";
            }

            if (ShowTag)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "7";
            }

            if (ShowDescription)
            {
                if (!String.IsNullOrEmpty(value))
                {
                    value += ",";
                }

                value += "8";
            }

            // Setting base.Value skips this class's override, so the flags are not reparsed and
            // the flag notices are not raised here.
            base.Value = value;
        }

        /// <summary>
        /// Determines whether the specified key is a tooltip key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><typeparamref name="true"/> if is tooltip key, <typeparamref name="false"/> if not.</returns>
        public static Boolean IsTooltipKey(String key)
        {
            // The key is matched without regard to case; null matches neither name.
            return String.Compare(key, "TooltipEdit", StringComparison.InvariantCultureIgnoreCase) == 0
                   || String.Compare(key, "TooltipDebug", StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
