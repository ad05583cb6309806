namespace SyreLio.Settings.Model
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows.Media;

    /// <summary>
    /// The color GDI parameter.
    /// </summary>
    public class ColorGdiParameter : GdiParameter
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The string value.</param>
        public ColorGdiParameter(String group, String key, String value)
                : base(group, key, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorGdiParameter"/> class.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The colorref value.</param>
        public ColorGdiParameter(String group, String key, Color value)
                : base(group, key)
        {
            ColorValue = value;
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
            return new ColorGdiParameter(Group, Key, Value);
        }

        /// <summary>
        /// Gets or sets the color ref value
        /// </summary>
        public UInt32 ColorrefValue
        {
            get
            {
                UInt32 r, g, b;
                ParseValue(out r, out g, out b);
                return Color2Colorref(r, g, b);
            }

            set
            {
                // The packed value holds red in the low byte, green in the next and blue in the
                // third; the top byte is ignored. For example, 0x00FF8040 gives r=0x40, g=0x80,
                // b=0xFF and the text "RGB(64,128,255);1;0".
                UInt32 r = value & 0x000000FF;
                UInt32 g = (value & 0x0000FF00) >> 8;
                UInt32 b = (value & 0x00FF0000) >> 16;

                // The ";1;0" suffix is written on every set; ParseValue ignores it when reading
                // back.
                Value = String.Format("RGB({0},{1},{2});1;0", r, g, b);

                OnPropertyChanged("ColorrefValue");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the color value.
        /// </summary>
        public Color ColorValue
        {
            get
            {
                return Colorref2Color(ColorrefValue);
            }

            set
            {
                // This goes through ColorrefValue, so the "ColorrefValue" and "Value" notices are
                // raised as well as the ones below.
                ColorrefValue = Color2Colorref(value);

                OnPropertyChanged("ColorValue");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Parses the value string to the r g b values.
        /// </summary>
        /// <param name="r">The out r value.</param>
        /// <param name="g">The out g value.</param>
        /// <param name="b">The out b value.</param>
        /// <returns><typeparamref name="true"/> if the string could be parsed.</returns>
        public bool ParseValue(out UInt32 r, out UInt32 g, out UInt32 b)
        {
            // The RGB pattern is not anchored, so text may surround it, such as the ";1;0" suffix
            // the setter appends. Each component allows up to three digits, so values above 255
            // can be parsed.
            Regex regex = new Regex(@"s*(RGB)(\()(\s*)?(?<rVal>\d{1,3})(\s*)?(\,)(\s*)?(?<gVal>\d{1,3})(\s*)?(\,)(\s*)?(?<bVal>\d{1,3})(\s*)?(\))\s*");

            // When the text does not match, the outputs are zeroed, so the getter yields black
            // rather than throwing.
            if (!regex.IsMatch(Value))
            {
                r = 0;
                g = 0;
                b = 0;
                return false;
            }

            Match match = regex.Match(Value);
            String rVal = match.Result("${rVal}");
            String gVal = match.Result("${gVal}");
            String bVal = match.Result("${bVal}");
            r = String.IsNullOrEmpty(rVal) ? 0 : UInt32.Parse(rVal);
            g = String.IsNullOrEmpty(gVal) ? 0 : UInt32.Parse(gVal);
            b = String.IsNullOrEmpty(bVal) ? 0 : UInt32.Parse(bVal);
            return true;
        }

        /// <summary>
        /// Determines whether the specified value is color value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><typeparamref name="true"/>If the value is a color, <typeparamref name="false"/> if not.</returns>
        public static bool IsColorValue(String value)
        {
            // Only checks that "RGB(" appears somewhere, so text that passes here can still fail
            // ParseValue.
            return value != null && value.IndexOf("RGB(", StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Converts the colorref value to the color value.
        /// </summary>
        /// <param name="colorref">The colorref value.</param>
        /// <returns>The color value.</returns>
        public static Color Colorref2Color(UInt32 colorref)
        {
            UInt32 r = colorref & 0x000000FF;
            UInt32 g = (colorref & 0x0000FF00) >> 8;
            UInt32 b = (colorref & 0x00FF0000) >> 16;

            // A component above 255 from the text form would spill into the next byte when packed;
            // the byte casts here keep only the low eight bits.
            return Color.FromRgb((byte)(r), (byte)(g), (byte)(b));
        }

        /// <summary>
        /// Converts the color to color ref.
        /// </summary>
        /// <param name="color">The color value.</param>
        /// <returns>The color ref value.</returns>
        public static UInt32 Color2Colorref(Color color)
        {
            return Color2Colorref((UInt32)color.R, (UInt32)color.G, (UInt32)color.B);
        }

        /// <summary>
        /// Colors to colorref.
        /// </summary>
        /// <param name="r">The r value.</param>
        /// <param name="g">The g value.</param>
        /// <param name="b">The b value.</param>
        /// <returns>The color ref value.</returns>
        public static UInt32 Color2Colorref(UInt32 r, UInt32 g, UInt32 b)
        {
            // With r=64, g=128 and b=255 this gives 64 + 32768 + 16711680 = 0x00FF8040. Arguments
            // above 255 overlap the neighbouring byte.
            return r + (g << 8) + (b << 16);
        }
    }
}
