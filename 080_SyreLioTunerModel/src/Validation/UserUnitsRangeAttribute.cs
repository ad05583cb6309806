namespace SyreLio.Tuner.Model.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using SyreLio.Core.Resources.Properties;
    using SyreLio.Core.UI.WPF;

    public class UserUnitsRangeAttribute : RangeAttribute
    {
        #region Properties

        private string _factorPropertyName;

        private string _ds402FactorPropertyName;

        private double _actualMinimum;

        private double _actualMaximum;

        public bool CustomErrorMessageSet { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SyreLio.Tuner.Model.Validation.UserUnitsRangeAttribute class
        /// using the specified minimum and maximum values in user units.
        /// </summary>
        /// <param name="minimum">The minimum allowable value.</param>
        /// <param name="maximum">The maximum allowable value.</param>
        /// <param name="factorPropertyName">The custom factor to devide m-c-s values by.</param>
        /// <param name="ds402factorPropertyName">The DS402 user units factor to devide m-c-s values by
        /// if custom user units is not set in the tool.</param>
        public UserUnitsRangeAttribute(int minimum, int maximum, string factorPropertyName, string ds402factorPropertyName = "")
            : base(minimum, maximum)
        {
            this._factorPropertyName = factorPropertyName;
            this._ds402FactorPropertyName = ds402factorPropertyName;
        }

        #endregion Constructors

        #region Methods

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            PropertyInfo property = validationContext.ObjectType.GetProperty(this._factorPropertyName);
            double factor = Convert.ToDouble(property.GetValue(validationContext.ObjectInstance, null));
            // A zero factor collapses the range to 0..0, but only the displayed limits change;
            // base.IsValid still checks against the raw Minimum and Maximum. Example: range
            // 0..1000 with factor 4 is shown as 0..250.
            this._actualMinimum = factor == 0 ? 0 : Convert.ToDouble(this.Minimum) / factor;
            this._actualMaximum = factor == 0 ? 0 : Convert.ToDouble(this.Maximum) / factor;
            // The default range text is set only once per attribute instance, so a message changed
            // later is not overwritten.
            if (!CustomErrorMessageSet)
            {
                this.ErrorMessage = Resources.RangeValidationError;
                CustomErrorMessageSet = true;
            }

            return base.IsValid(value, validationContext);
        }

        public override string FormatErrorMessage(string name)
        {
            if (string.IsNullOrEmpty(this.ErrorMessage) && this.ErrorMessageResourceType != null)
            {
                // This branch applies when a resource is configured instead of the text; only the
                // minimum is passed in as the name argument.
                return base.FormatErrorMessage(FormatConverter.ExponentFormat(this._actualMinimum, "double", 5, true, true, 4));
            }

            return string.Format(this.ErrorMessage, FormatConverter.ExponentFormat(this._actualMinimum, "double", 5, true, true, 4), FormatConverter.ExponentFormat(this._actualMaximum, "double", 5, true, true, 4));
        }

        #endregion Methods
    }
}
