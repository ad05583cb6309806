/*
 * Rejects a setup where both active output compare channels use the same sensor socket. The page
 * model is reached through the validated object's Parent property, the SensorSelectionItem names
 * of Model1 and Model2 are compared, and the result is stored in _lastError as well as returned.
 */
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.UI.WPF.ValidationRules;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public class SensorSelectionValidationAttribute : ValidationAttributeBase
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string error = null;
            PropertyInfo modelProperty = GetProperty("Parent", validationContext);
            if (modelProperty != null)
            {
                OutputComparePageModel model = modelProperty.GetValue(validationContext.ObjectInstance, null) as OutputComparePageModel;
                // If either channel has no SensorSelectionItem, no comparison is made and the
                // result is success.
                if (model != null && model.Model1 != null && model.Model2 != null && model.Model1.SensorSelectionItem != null && model.Model2.SensorSelectionItem != null)
                {
                    //Both models configured and not off
                    if (model.Model1.Mode != OutputCompareMode.Off && model.Model2.Mode != OutputCompareMode.Off)
                    {
                        // The match is by Name only, using ordinal and case-sensitive string
                        // equality, so two items named "Socket 1" conflict even when their
                        // SensorID values differ.
                        if (model.Model1.SensorSelectionItem.Name == model.Model2.SensorSelectionItem.Name)
                            error = Properties.Resources.OC_CanntUseSameSocket;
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
                // _lastError is reset here so that a resolved conflict no longer reports an error.
                _lastError = null;
                return ValidationResult.Success;
            }
        }
    }
}
