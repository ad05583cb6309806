namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Core.Resources.Properties;
    using SyreLio.Core.UI.WPF;

    /// <summary>
    /// Enables validating properties against a range with exponent format.
    /// </summary>
    public class ExponentFormatRangeAttribute : RangeAttribute
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SyreLio.Tuner.Model.Validation.ExponentFormatRangeAttribute class
        /// using the specified minimum and maximum values.
        /// </summary>
        /// <param name="minimum">The minimum allowable value.</param>
        /// <param name="maximum">The maximum allowable value.</param>
        public ExponentFormatRangeAttribute(int minimum, int maximum)
            : base(minimum, maximum)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Formats the error message to display if the validation fails.
        /// </summary>
        /// <param name="name">The name of the field that caused the validation failure.</param>
        /// <returns>Error message with exponent format range of values</returns>
        public override string FormatErrorMessage(string name)
        {
            // The range limits are ints, but they are shown in exponent format rather than as
            // plain integers. The field name is not used in the message.
            return string.Format(Resources.RangeValidationError, FormatConverter.ExponentFormat((int)this.Minimum, "double", 5, true, true, 4), FormatConverter.ExponentFormat((int)this.Maximum, "double", 5, true, true, 4));
        }

        #endregion Methods
    }
}
