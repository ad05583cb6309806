namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// Validation attribute to show an external error message if exists 
    /// </summary>
    public class ExternalErrorMessageAttribute : ValidationAttribute
    {
        #region properties

        /// <summary>
        /// Gets the name of an external property which represents an error message , if 
        /// this error messages is needed to be shown .
        /// </summary>
        public string ErrorMessagePropertyName { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of ExternalErrorMessageAttribute class with the specified error value
        /// </summary>
        public ExternalErrorMessageAttribute(string errorMessagePropertyName)
        {
            ErrorMessagePropertyName = errorMessagePropertyName;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates a specified property with respect to an external property which represents error message 
        /// If the external property is empty or null then validation success returned,
        /// otherwise the validation will be failed and the error message that has been taken from 
        /// an external property is shown .
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            PropertyInfo property = validationContext.ObjectType.GetProperty(ErrorMessagePropertyName);
            // The named property must be a string; the value being validated is ignored here.
            string externalErrorMessage = (string)property.GetValue(validationContext.ObjectInstance, null);
            // A null or empty message means valid, so clearing the external property clears this
            // error.
            if (!string.IsNullOrEmpty(externalErrorMessage))
            {
                this.ErrorMessage = externalErrorMessage;
                return new ValidationResult(externalErrorMessage);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
