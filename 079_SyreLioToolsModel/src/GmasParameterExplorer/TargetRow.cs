using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    /// <summary>
    /// represents a row of motor/drive/axis parameter
    /// </summary>
    public class TargetRow : IChildrenContainer,IParentContainer, INotifyPropertyChanged
    {
        object valueFromFile;
        bool isExpanded;

        /// <summary>
        /// Subclasses that assign _value directly skip conversion, the difference check and change
        /// notification.
        /// </summary>
        protected object _value;

        protected bool _isReadOnly = false;

        private bool isDifferent;

        private bool compare;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetRow"/> class.
        /// </summary>
        /// <param name="type">The type of the value which this row represents.</param>
        public TargetRow(Type type)
        {
            // A uint parameter is held and converted as long, which covers the full uint range.
            // Such rows therefore store long values.
            ParameterType = type;
            if (type == typeof(uint))
                ParameterType = typeof(long);
        }


        public IParentContainer Parent { get; set; }

          /// <summary>
        /// Gets or sets a value indicating whether this instance is information row.
        /// </summary>
        /// <value><c>true</c> if this instance is information row; otherwise, <c>false</c>.</value>
        public bool IsInfo { get; set; }

        /// <summary>
        /// Gets or sets the value from file.
        /// </summary>
        /// <value>The value from file.</value>
        public object ValueFromFile
        {
            get { return valueFromFile; }
            set
            {
                // The file value is converted to ParameterType before the comparison, so "10" from
                // a file and int 10 from the device compare as the same number.
                valueFromFile = GetConvertedValue(value);
                if (Compare)
                 {
                     SetIsDifferent();
                 }
                // Order matters here. IsDifferent is updated and raised before ValueFromFile, so
                // listeners reacting to ValueFromFile see the current flag.
                OnPropertyChanged("ValueFromFile");
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public virtual object DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the index of the arr.
        /// </summary>
        /// <value>The index of the arr.</value>
        public int ArrIndex { get; set; }

        /// <summary>
        /// Gets the children rows. Null for non children containers
        /// </summary>
        /// <value>The children.</value>
        public IList Children
        {
            get { return null; }
        }

        /// <summary>
        /// Gets whether has children, that is, whether can expand this row.
        /// </summary>
        /// <value><c>true</c> if [has children]; otherwise, <c>false</c>.</value>
        public bool HasChildren
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets whether is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = GetConvertedValue(value);
                if (Compare)
                {
                    SetIsDifferent();
                }
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets the converted value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected virtual object GetConvertedValue(object value)
        {
            // null and empty strings are stored unconverted, so an empty string can remain a
            // string regardless of ParameterType.
            if (value == null || value.ToString() == string.Empty)
            {
                return value;
            }
            // Values already of the parameter type or a subclass are returned as they are.
            if (ParameterType == value.GetType() || value.GetType().IsSubclassOf(ParameterType))
            {
                return value;
            }
            TypeConverter conv = TypeDescriptor.GetConverter(ParameterType);
            if (conv.IsValid(value))
            {
                // Strings accepted by the converter are parsed with the invariant culture, so
                // "1.5" always uses a dot.
                if (value is string)
                {
                    return conv.ConvertFromInvariantString(value as string);
                }
                return conv.ConvertFrom(value);
            }
            // Fallback parsing uses the current culture and accepts a decimal point and an
            // exponent. For int, "1.0E+3" gives 1000, but "1.5" throws OverflowException because
            // integer types reject non-zero fractional digits. Thousands separators and
            // surrounding whitespace are rejected.
            if (ParameterType == typeof(int))
                return int.Parse(value.ToString(),
                                 NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                 NumberStyles.AllowExponent);
            if (ParameterType == typeof(double))
                return double.Parse(value.ToString(),
                                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                    NumberStyles.AllowExponent);
            if (ParameterType == typeof(uint))
                return uint.Parse(value.ToString(),
                                  NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                  NumberStyles.AllowExponent);
            if (ParameterType == typeof(short))
                return short.Parse(value.ToString(),
                                   NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                   NumberStyles.AllowExponent);
            if (ParameterType == typeof(ushort))
                return ushort.Parse(value.ToString(),
                                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                    NumberStyles.AllowExponent);
            if (ParameterType == typeof(float))
                return float.Parse(value.ToString(),
                                   NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                   NumberStyles.AllowExponent);
            if (ParameterType == typeof(long))
                return long.Parse(value.ToString(),
                                  NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                                  NumberStyles.AllowExponent);
            // Any other parameter type that the converter cannot handle yields null.
            return null;
        }

        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        /// <value>The type of the parameter.</value>
        public Type ParameterType { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <value>The display value.</value>
        public string DisplayValue
        {
            // Value must be non-null here and in the setter.
            get
            {
                return Value.ToString();
            }
            set
            {
                // Converts using the converter for Value's current runtime type and the current
                // culture, then goes through Value, so the result is converted and compared again.
                TypeConverter converter = TypeDescriptor.GetConverter(Value.GetType());
                if (converter.CanConvertFrom(typeof(string)))
                {
                    Value = converter.ConvertFrom(value);
                }
            }
        }

        /// <summary>
        /// Gets whether is read only
        /// </summary>
        /// <value><c>true</c> if [is read only]; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// Gets the color of the text displayed.
        /// </summary>
        /// <value>The color of the text.</value>
        public Color TextColor
        {
            get
            {
                // Read-only rows are drawn gray and editable rows black.
                if (_isReadOnly)
                {
                    return Color.Gray;
                }
                return Color.Black;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default value.
        /// </summary>
        /// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is different.
        /// </summary>
        /// <value><c>true</c> if this instance is different; otherwise, <c>false</c>.</value>
        public bool IsDifferent
        {
            get { return isDifferent; }
            set
            {
                isDifferent = value;
                OnPropertyChanged("IsDifferent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to compare this instance.
        /// </summary>
        /// <value><c>true</c> if compare; otherwise, <c>false</c>.</value>
        public bool Compare
        {
            get { return compare; }
            set
            {
                // IsDifferent is recomputed immediately. When Compare is turned off the flag keeps
                // its last value, because Value and ValueFromFile stop updating it.
                compare = value;
                SetIsDifferent();
            }
        }

        private void SetIsDifferent()
        {
            // Both null means equal. Exactly one null means different.
            if (ValueFromFile == null)
            {
                IsDifferent = Value != null;
                return;
            }
            if (Value == null)
            {
                IsDifferent = ValueFromFile != null; ;
                return;
            }
            if (Value.ToString() == string.Empty || ValueFromFile.ToString() == string.Empty)
            {
                IsDifferent = Value.ToString() != ValueFromFile.ToString();
                return;
            }
            // Values are compared after rounding to five significant digits, so small differences
            // count as equal. For example, 1.23456 and 1.23457 both give "1.2346E+0", and 100000
            // and 100004 both give "1E+5".
            IsDifferent = !ExpFormat(Value).Equals(ExpFormat(ValueFromFile));
        }

        /// <summary>
        /// value must be convertible to double, meaning a numeric type or a numeric string. An
        /// empty string throws FormatException.
        /// </summary>
        private string ExpFormat(object value)
        {
            return Convert.ToDouble(value).ToString("0.####E+0");
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// called on property changed
        /// </summary>
        /// <param name="name">The name.</param>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
