/*
 * Rejects a setup where both output compare channels are active and use the same digital output.
 * It reaches the page model through the Parent property of the object being validated, compares
 * Model1 with Model2, and records the outcome in _lastError as well as returning it.
 */
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.UI.WPF.ValidationRules;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public class OutputSelectionValidationAttribute : ValidationAttributeBase
    {
        /// <summary>
        /// The value passed in is ignored, and the result depends only on the two channels of the
        /// parent page model.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string error = null;
            PropertyInfo modelProperty = GetProperty("Parent", validationContext);
            if (modelProperty != null)
            {
                OutputComparePageModel model = modelProperty.GetValue(validationContext.ObjectInstance, null) as OutputComparePageModel;
                // A missing Parent property, a parent that is not an OutputComparePageModel, or a
                // missing channel all lead to success.
                if (model != null && model.Model1 != null && model.Model2 != null)
                {
                    //Both models configured and not off
                    if (model.Model1.Mode != OutputCompareMode.Off && model.Model2.Mode != OutputCompareMode.Off)
                    {
                        // For example, two channels both on Output2 fail only when neither is Off;
                        // if Model2 is Off, the same output is accepted.
                        if (model.Model1.OutputSelection == model.Model2.OutputSelection)
                            error = Properties.Resources.OC_OutputSelection_canNotUseSameOutputPort;
                    }
                }
            }
          
            if (!string.IsNullOrEmpty(error))
            {
                _lastError = error;
                return new ValidationResult(error);
            }
            else
            {
                // Clearing the error on success keeps an earlier message from outliving the
                // conflict that caused it.
                _lastError = null;
                return ValidationResult.Success;
            }
        }
    }
}
