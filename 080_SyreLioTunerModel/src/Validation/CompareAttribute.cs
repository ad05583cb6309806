namespace SyreLio.Tuner.Model.Validation
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using System.Resources;
    using SyreLio.Core.Resources.Properties;

    /// <summary>
    /// Validation attribute to compare values of two properties or values one of which is a property value and the
    /// other is a specific value
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CompareAttribute : ValidationAttribute
    {
        #region Properties

        /// <summary>
        /// Gets the name of the property to compare to
        /// </summary>
        public string CompareToPropertyName { get; private set; }

        /// <summary>
        /// Gets the value to compare to
        /// </summary>
        public double? ValueToCompare { get; private set; }

        /// <summary>
        /// Gets the name of the parameter resource to display in the error message
        /// </summary>
        public string ParamResourceName { get; private set; }

        /// <summary>
        /// Gets the type of the parameter resource to display in the error message
        /// </summary>
        public Type ParamResourceType { get; private set; }

        /// <summary>
        /// Gets the comparison operator
        /// </summary>
        public CompareOperator Compare_Operator { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CompareAttribute class with specified comparison operator, property and
        /// parameter
        /// </summary>
        /// <param name="compareOperator">The comparison operator to apply</param>
        /// <param name="compareToPropertyName">Name of the property to compare to</param>
        /// <param name="paramResourceType">The type of parameter resource to display in the error message</param>
        /// <param name="paramResourceName">The name of parameter resource to display in the error message</param>
        public CompareAttribute(CompareOperator compareOperator, string compareToPropertyName, Type paramResourceType, string paramResourceName)
        {
            this.Compare_Operator = compareOperator;
            this.CompareToPropertyName = compareToPropertyName;
            this.ParamResourceName = paramResourceName;
            this.ParamResourceType = paramResourceType;
        }

        /// <summary>
        /// Initializes a new instance of the CompareAttribute class with specified comparison operator and property
        /// </summary>        
        /// <param name="compareOperator">The comparison operator to apply</param>
        /// <param name="compareToPropertyName">Name of the property to compare to</param>
        public CompareAttribute(CompareOperator compareOperator, string compareToPropertyName)
        {
            this.Compare_Operator = compareOperator;
            this.CompareToPropertyName = compareToPropertyName;
        }

        /// <summary>
        /// Initializes a new instance of the CompareAttribute class with specified comparison operator and value
        /// </summary>
        /// <param name="compareOperator">The comparison operator to apply</param>
        /// <param name="valueToCompare">The value to compare to</param>
        public CompareAttribute(CompareOperator compareOperator, double valueToCompare)
        {
            this.Compare_Operator = compareOperator;
            ValueToCompare = valueToCompare;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Validates a specified value with respect to the comparison validation attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            double valueToValidate = Convert.ToDouble(value);
            double valueToComapreTo;
            PropertyInfo property;
            // Only the value constructor sets ValueToCompare, so a null here means the comparison
            // is against another property of the validated object.
            if (ValueToCompare == null)
            {
                // GetProperty returns null for a misspelled name, which makes the next line throw
                // instead of reporting a validation failure.
                property = validationContext.ObjectType.GetProperty(this.CompareToPropertyName);
                valueToComapreTo = Convert.ToDouble(property.GetValue(validationContext.ObjectInstance, null));
            }
            else
            {
                valueToComapreTo = ValueToCompare.Value;
            }

            string compareErrorMessage = string.Empty;
            // An operator with no case here leaves the message empty, so the value is treated as
            // valid.
            switch (this.Compare_Operator)
            {
                case CompareOperator.equal:
                    if (valueToValidate != valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_Equal;
                    }

                    break;

                case CompareOperator.notEqual:
                    if (valueToValidate == valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_NotEqual;
                    }

                    break;

                case CompareOperator.greaterThan:
                    if (valueToValidate <= valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_GreaterThan;
                    }

                    break;

                case CompareOperator.lessThan:
                    if (valueToValidate >= valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_LessThan;
                    }

                    break;

                // The comparisons are exact doubles, so 0.1 + 0.2 entered indirectly will not
                // compare equal to 0.3.
                case CompareOperator.graterThanOrEqual:
                    if (valueToValidate < valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_GreaterThanEqual;
                    }

                    break;

                case CompareOperator.LessThanOrEqualTo:
                    if (valueToValidate > valueToComapreTo)
                    {
                        compareErrorMessage = Resources.CompareValidationError_LessThanOrEqual;
                    }

                    break;
            }

            if (!string.IsNullOrEmpty(compareErrorMessage))
            {
                // The resource path needs both a property name and a resource name; the value
                // constructor sets neither, so it always takes the else branch.
                if (!string.IsNullOrEmpty(this.CompareToPropertyName) && !string.IsNullOrEmpty(this.ParamResourceName))
                {
                    // The resource message is expected to hold a {0} placeholder that receives the
                    // localized name of the other field.
                    ResourceManager rm = new ResourceManager(this.ParamResourceType);
                    string paramResourceName = rm.GetString(this.ParamResourceName);
                    // ErrorMessage is written on the shared attribute instance, so the last
                    // failing call decides the text that later calls see.
                    this.ErrorMessage = string.Format(compareErrorMessage, paramResourceName);
                }
                else
                {
                    // Without a parameter name, the text before the first '{' is kept and the
                    // numeric limit is appended. For "Must be greater than {0}" and a limit of 5,
                    // this gives "Must be greater than 5".
                    this.ErrorMessage = compareErrorMessage.Split('{')[0] + valueToComapreTo;
                }

                return new ValidationResult(this.ErrorMessage);
            }
            else
            {
                return ValidationResult.Success;
            }
        }

        #endregion Methods
    }
}
