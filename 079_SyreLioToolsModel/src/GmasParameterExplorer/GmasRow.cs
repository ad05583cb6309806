using System;
using SyreLio.Target.Model;
using DisplayType = DraleLix.GMAS.MMCLibDotNET.Personality.DisplayType;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    #region GmasRow
    /// <summary>
    /// Summary description for Row.
    /// </summary>
    public class GmasRow : TargetRow
    {
        /// <summary>
        /// The min.
        /// </summary>
        private object min;

        /// <summary>
        /// The max.
        /// </summary>
        private object max;

        /// <summary>
        /// Initializes a new instance of the <see cref="GmasRow"/> class.
        /// </summary>
        /// <param name="isBool">if set to <c>true</c> [is bool].</param>
        /// <param name="minValue">The min value.</param>
        public GmasRow(bool isBool, double minValue) : base(isBool ? (minValue < 0 ? typeof(int) : typeof(uint)) : typeof(double))
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GmasRow"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public GmasRow(Type type) : base(type)
        { 
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public override object DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }

            set
            {
                // The incoming value is converted first, so text in hexadecimal display mode is
                // stored as a number.
                base.DefaultValue = this.GetConvertedValue(value);
            }
        }

        /// <summary>
        /// Gets the converted value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The given value after converting to the base type of parameter.</returns>
        protected override object GetConvertedValue(object value)
        {
            // Null passes through unconverted, so Min, Max and DefaultValue can be cleared.
            if (value == null)
            {
                return value;
            }

            // Hexadecimal parsing applies only to int and uint parameters. Doubles and other types
            // always fall through to the base conversion.
            if (DisplayType == DisplayType.Hexdecimal)
            {
                if (ParameterType == typeof(int))
                {
                    // The value's string form is parsed as base 16, so "FF" becomes 255. Text that
                    // is not valid hexadecimal throws a FormatException.
                    return Convert.ToInt32(value.ToString(), 16);
                }

                if (ParameterType == typeof(uint))
                {
                    return Convert.ToUInt32(value.ToString(), 16);
                }
            }

            return base.GetConvertedValue(value);
        }

        /// <summary>
        /// Gets or sets the min.
        /// </summary>
        /// <value>The min.</value>
        public object Min
        {
            get
            {
                return this.min;
            }
            set
            {
                // Min and Max go through the same conversion as the default value, so set
                // DisplayType and the parameter type before assigning them.
                this.min = this.GetConvertedValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the max.
        /// </summary>
        /// <value>The max.</value>
        public object Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = this.GetConvertedValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the gmas parameter.
        /// </summary>
        /// <value>The type of the gmas parameter.</value>
        public ParametersGroupType GmasParameterType { get; set; }

        /// <summary>
        /// Gets or sets the parameter number.
        /// </summary>
        /// <value>The parameter number.</value>
        public int ParameterNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the parent.
        /// </summary>
        /// <value>The name of the parent.</value>
        public string ParentName { get; set; }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the type of the displaying.
        /// </summary>
        /// <value>The type of the displaying.</value>
        public DisplayType DisplayType { get; set; }
    }
    #endregion
}
