using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Globalization;

namespace SyreLio.GMASEventLogger.Model
{
    public class GdiParameters : Dictionary<string, GdiParameter>, ICloneable
    {
        #region ICloneable Members

        /// <summary>
        /// Rebuilds the dictionary from each parameter's own Key, not from the dictionary key. An
        /// entry stored under a different key ends up under its parameter's Key, and entries that
        /// share a Key collapse to one.
        /// </summary>
        public object Clone()
        {
            var param = new GdiParameters();
            foreach (var pair in this)
            {
                param.SetParameter(pair.Value.Clone() as GdiParameter);
            }
            return param;
        }

        #endregion

        /// <summary>
        /// Gets a parameter.
        /// </summary>
        public GdiParameter GetParameter(string Key)
        {
            //check that the key is OK
            if (string.IsNullOrWhiteSpace(Key))
                return null;
            //return null if not exist
            if (!this.ContainsKey(Key))
                return null;
            return this[Key];
        }

        /// <summary>
        /// Sets a parameter in the group.
        /// </summary>
        public void SetParameter(GdiParameter parameter)
        {
            // A null parameter is ignored. An existing entry with the same key is replaced, so Add
            // never throws for a duplicate key.
            if (parameter == null)
                return;
            //if exist remove the old item
            if (this.ContainsKey(parameter.Key))
                this.Remove(parameter.Key);
            this.Add(parameter.Key, parameter);
        }
    }

    /// <summary>
    /// Represents a group of parameters.
    /// </summary>
    public class GroupOfParameters : ObservableCollection<GdiParameter>
    {
        private string _name;

        public GroupOfParameters(string name)
        {
            this.Name = name; //name for the group
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }
    }

    /// <summary>
    /// Represents a color parameter for drawing purpose.
    /// </summary>
    public sealed class ColorGdiParameter : GdiParameter
    {
        /// <summary>
        /// The value is kept in step with Value: setting ColorValue rewrites Value as the color's
        /// text.
        /// </summary>
        private Color _colorValue = new Color();

        public Color ColorValue
        {
            set
            {
                this._colorValue = value;
                this.OnPropertyChanged("ColorValue");
                // Color.ToString gives "#AARRGGBB", so ParseValueHex can read it back.
                this.Value = this._colorValue.ToString();
                this.OnPropertyChanged("Value");
            }

            get
            {
                return this._colorValue;
            }
        }

        public ColorGdiParameter(string key, string value)
            : base(key, value)
        {
            // Value must be set before the conversion, because ParseValueHex reads it.
            this.Value = value;
            this.ColorValue = this.ConvertValueToColor();
        }

        public ColorGdiParameter(string key, Color value)
            : base(key)
        {
            this.ColorValue = value;
        }

        public override object Clone()
        {
            // Built from the text, so the copy's color is parsed again; alpha is not carried over.
            return new ColorGdiParameter(this.Key, this.Value);
        }

        private Color ConvertValueToColor()
        {
            uint r, g, b;
            this.ParseValueHex(out r, out g, out b);
            // The round trip through the packed COLORREF form drops alpha. For example,
            // "#FFA1A8CC" becomes r=0xA1, g=0xA8, b=0xCC and then an opaque color.
            return Colorref2Color(Color2Colorref(r, g, b));
        }
                
        /// <summary>
        /// Expects "#AARRGGBB" and skips the two alpha digits, or "#RRGGBB". Another shorter string
        /// makes Substring throw, and non-hex digits make Parse throw. Text without a leading '#',
        /// or an empty Value, gives black and returns false.
        /// </summary>
        public bool ParseValueHex(out uint r, out uint g, out uint b)
        {
            if (string.IsNullOrEmpty(this.Value) || !this.Value.Substring(0, 1).Equals("#"))
            {
                r = 0;
                g = 0;
                b = 0;
                return false;// not a hex
            }
            string _r, _g, _b;
            int start = this.Value.Length == 7 ? 1 : 3;
            _r = this.Value.Substring(start, 2);
            _g = this.Value.Substring(start + 2, 2);
            _b = this.Value.Substring(start + 4, 2);
            r = string.IsNullOrEmpty(_r) ? 0 : uint.Parse(_r, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            g = string.IsNullOrEmpty(_g) ? 0 : uint.Parse(_g, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            b = string.IsNullOrEmpty(_b) ? 0 : uint.Parse(_b, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return true;
        }
                
        public static Color Colorref2Color(uint colorref)
        {
            // COLORREF layout is 0x00BBGGRR. For example, 0x00CCA8A1 gives r=0xA1, g=0xA8, b=0xCC.
            var r = ((colorref & 0x000000FF));  //extract red   //uses the hex 0x000000FF as a bitmask
            var g = ((colorref & 0x0000FF00) >> 8);  //extract green
            var b = ((colorref & 0x00FF0000) >> 16);  //extract blue
            return Color.FromRgb((byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Expects each channel to be between 0 and 255. A larger value carries into the next
        /// channel's bits.
        /// </summary>
        public static uint Color2Colorref(uint r, uint g, uint b)
        {
            return r +
               (g << 8) +
               (b << 16);
        }
    }
}
