namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Validation attribute checks the parameters of the target axis after pressing on the experiment execute button (validation occurs at result page).
    /// In case one or more parameters failed to be set , the tool must not continue with experiment execution.
    /// </summary>
    public class ParamAttribute : ValidationAttribute
    {
        #region Properties

        /// <summary>
        /// Gets the name of the first parameter to check
        /// </summary>
        public string ParamName1 { get; private set; }

        /// <summary>
        /// Gets or sets the name of the second parameter to check
        /// </summary>
        public string ParamName2 { get; set; }

        #endregion Properties

        #region Method
        /// <summary>
        /// Initializes a new instance of ParamAttribute class
        /// </summary>
        /// <param name="paramName">Name of the parameter in the DSP</param>
        public ParamAttribute(string paramName)
        {
            ParamName1 = paramName;
        }

        /// <summary>
        /// Validates one or two params with resepect to the validation attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <param name="validationContext">The context information about the validation operation.</param>
        /// <returns>
        /// An instance of the <see cref="ValidationResult"/> class.
        /// </returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Objects without a ToolModel property, or with a null model, always pass this check.
            PropertyInfo toolModelObject = validationContext.ObjectType.GetProperty("ToolModel");
            if (toolModelObject != null)
            {
                ParametersToolModelWithPages model = (ParametersToolModelWithPages)toolModelObject.GetValue(validationContext.ObjectInstance, null);
                if (model != null)
                {
                    ValidationResult result = CheckParam(model, ParamName1);
                    // The second parameter is checked only if the first one passed, so only one
                    // failure message is reported at a time.
                    if ((result == ValidationResult.Success) && !string.IsNullOrEmpty(ParamName2))
                    {
                        result = CheckParam(model, ParamName2);
                    }
                    return result;
                }
            }

            return ValidationResult.Success;
        }

        private ValidationResult CheckParam(ParametersToolModelWithPages toolModel, string _paramName)
        {
            // The failure message stored for a parameter that failed to load becomes the
            // validation text.
            if (toolModel.TargetParamsModel.FailedParamsNames.Keys.Count(p => p == _paramName) > 0)
            {
                this.ErrorMessage = toolModel.TargetParamsModel.FailedParamsNames[_paramName];
                return new ValidationResult(toolModel.TargetParamsModel.FailedParamsNames[_paramName]);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
