namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Validation attribute to check if enum property equals error value
    /// </summary>
    public class EnumWithErrorAttribute : ValidationAttribute
    {
        #region Properties

        /// <summary>
        /// Gets the error value of the enum
        /// </summary>
        public int ErrorValue { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of EnumWithErrorAttribute class with the specified error value
        /// </summary>
        public EnumWithErrorAttribute(int errorValue)
        {
            ErrorValue = errorValue;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates a specified enum property against error value with respect to the
        /// enum with error validation attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value must be a boxed int or an enum whose underlying type is int; a null value,
            // or an enum based on another type, makes the unbox throw.
            if ((int)value == ErrorValue)
            {
                // The failure text is the ErrorMessage given where the attribute is applied; it is
                // empty if none was set.
                return new ValidationResult(ErrorMessage);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
