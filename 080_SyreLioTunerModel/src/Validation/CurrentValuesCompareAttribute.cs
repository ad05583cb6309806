namespace SyreLio.Tuner.Model.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// Validation attribute to compare values of two properties or values one of which is a property value and the
    /// other is a specific value
    /// </summary>
    public class CurrentValuesCompareAttribute : CompareAttribute
    {
        #region Properties

        /// <summary>
        /// Gets the name of the property which will indicate if to currency value is indeed zero
        /// </summary>
        public string PropertyNameForIsZero { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CurrentValuesCompareAttribute class with specified comparison operator,
        /// property and
        /// parameter
        /// </summary>
        /// <param name="compareOperator">The comparison operator to apply</param>
        /// <param name="compareToPropertyName">Name of the property to compare to</param>
        /// <param name="paramResourceType">The type of parameter resource to display in the error message</param>
        /// <param name="paramResourceName">The name of parameter resource to display in the error message</param>
        public CurrentValuesCompareAttribute(CompareOperator compareOperator, string compareToPropertyName, Type paramResourceType, string paramResourceName, string propertyNameForIsZero)
            : base(compareOperator, compareToPropertyName, paramResourceType, paramResourceName)
        {
            this.PropertyNameForIsZero = propertyNameForIsZero;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates a specified value with respect to the current values comparison validation attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The zero-flag property must be a boxed double; any other type, such as a float or an
            // int, makes this cast throw.
            PropertyInfo property = validationContext.ObjectType.GetProperty(this.PropertyNameForIsZero);
            double isZeroValue = (double)property.GetValue(validationContext.ObjectInstance, null);
            // When the flag property is zero, the comparison is skipped completely and any value
            // passes.
            if (isZeroValue == 0)
            {
                return ValidationResult.Success;
            }

            return base.IsValid(value, validationContext);
        }

        #endregion Methods
    }
}
