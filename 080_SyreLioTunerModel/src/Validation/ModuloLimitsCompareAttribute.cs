namespace SyreLio.Tuner.Model.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using SyreLio.Tuner.Model.Properties;

    /// <summary>
    /// Validation attribute to compare values of limits positions and modulo posiotn and to return valida error if needed
    /// </summary>
    public class ModuloLimitsCompareAttribute : CompareAttribute
    {
        #region Data Members

        /// <summary>
        /// holds the modulo property name
        /// </summary>
        private string _moduloPropertyName;

        /// <summary>
        /// limits and modulo validation state
        /// </summary>
        private MotionLimitsAndModuloState _stateToValidate;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ModuloLimitsCompareAttribute class with specified comparison operator, property and
        /// parameter
        /// </summary>
        /// <param name="compareOperator">The comparison operator to apply</param>
        /// <param name="compareToPropertyName">Name of the property to compare to</param>
        /// <param name="paramResourceType">The type of parameter resource to display in the error message</param>
        /// <param name="paramResourceName">The name of parameter resource to display in the error message</param>
        /// <param name="moduloPropertyName">The name of modulo property to know if someone is modulo</param>
        /// <param name="stateToValidate">The limits and modulo state to validate</param>
        public ModuloLimitsCompareAttribute(CompareOperator compareOperator, string compareToPropertyName, Type paramResourceType, string paramResourceName, string moduloPropertyName, MotionLimitsAndModuloState stateToValidate)
            : base(compareOperator, compareToPropertyName, paramResourceType, paramResourceName)
        {
            _moduloPropertyName = moduloPropertyName;
            _stateToValidate = stateToValidate;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates a specified value with respect to limits and modulo comparison validation attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            PropertyInfo property = validationContext.ObjectType.GetProperty(_moduloPropertyName);
            MotionLimitsAndModuloState state = (MotionLimitsAndModuloState)property.GetValue(validationContext.ObjectInstance, null);

            // The comparison is enforced only while the axis is in the state this attribute was
            // built for; in every other state the value passes.
            if (state == this._stateToValidate)
            {
                // Convert.ToInt32 rounds a fractional value and throws if the value lies outside
                // the int range.
                int valueToValidate = Convert.ToInt32(value);
                // int.MaxValue and int.MinValue mark an input that overflowed the int range, so
                // each gets its own message before the ordinary comparison is made.
                if (valueToValidate == int.MaxValue)
                {
                    this.ErrorMessage = Resources.OverIntegerErrorMessage;
                    return new ValidationResult(this.ErrorMessage);
                }

                if (valueToValidate == int.MinValue)
                {
                    this.ErrorMessage = Resources.LessThanIntegerErrorMessage;
                    return new ValidationResult(this.ErrorMessage);
                }

                return base.IsValid(value, validationContext);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
