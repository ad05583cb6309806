/*
 * Applies the same kind of check to the peak value "PL[1]" read from the tool model. It fails if
 * the peak is negative, is below "CL[1]", or is above either "MC" or the drive limit for "ZF[2]".
 * It stops at the first failure and ignores the value argument.
 */
namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Tuner.Model.Properties;

    public class PeakCurrentRangeAttribute : ValidationAttribute
    {
        #region Methods

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The validated object must expose a ToolModel property of type TunerToolModel.
            TunerToolModel model = (TunerToolModel)validationContext.ObjectType.GetProperty("ToolModel").GetValue(validationContext.ObjectInstance, null);
            float pk = model.GetBestParamValueAsFloat("PL[1]");
            if (pk < 0)
            {
                this.ErrorMessage = Resources.PeakCurrentPositiveErrorMessage;
                return new ValidationResult(this.ErrorMessage);
            }

            float ct = model.GetBestParamValueAsFloat("CL[1]");
            if (pk < ct)
            {
                this.ErrorMessage = Resources.PeekCurrentSmallerThanContinuousCurrentErrorMessage;
                return new ValidationResult(this.ErrorMessage);
            }

            float drive = MotorSettingsPageModel.GetCurrentParam(model, "ZF[2]");
            float motor = model.GetBestParamValueAsFloat("MC");
            if (pk > motor || pk > drive)
            {
                // Example: with motor 15, drive 10 and peak 12, the peak fails on the drive limit,
                // and since 15 exceeds 10 the message ends with Resources.MotorPeakCurrent.
                string limit = motor > drive ? Resources.MotorPeakCurrent : "MC";
                this.ErrorMessage = Resources.PeakCurrentOverErrorMessage + limit;
                return new ValidationResult(this.ErrorMessage);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
