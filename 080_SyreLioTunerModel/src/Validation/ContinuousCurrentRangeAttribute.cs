/*
 * Checks the continuous-current setting read from the tool model, not the validated value itself.
 * It fails if "CL[1]" is negative, is below "PL[1]", or exceeds the drive limit from
 * MotorSettingsPageModel.GetCurrentParam. It also fails above "MC", or above half of "MC" when bit
 * 21 of "WS[30]" is clear. The checks run in that order, and the first failure sets ErrorMessage
 * and returns; the value argument is never read.
 */
namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Tuner.Model.Properties;

    internal class ContinuousCurrentRangeAttribute : ValidationAttribute
    {
        #region Methods

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The validated object must expose a ToolModel property holding a TunerToolModel,
            // otherwise the reflection chain throws.
            TunerToolModel model = (TunerToolModel)validationContext.ObjectType.GetProperty("ToolModel").GetValue(validationContext.ObjectInstance, null);
            float ct = model.GetBestParamValueAsFloat("CL[1]");
            if (ct < 0)
            {
                this.ErrorMessage = Resources.ContinuousCurrentPositiveErrorMessage;
                return new ValidationResult(this.ErrorMessage);
            }

            float pk = model.GetBestParamValueAsFloat("PL[1]");
            if (pk < ct)
            {
                this.ErrorMessage = Resources.PeekCurrentSmallerThanContinuousCurrentErrorMessage;
                return new ValidationResult(this.ErrorMessage);
            }

            float drive = MotorSettingsPageModel.GetCurrentParam(model, "ZF[1]");
            float motor = model.GetBestParamValueAsFloat("MC");
            int ws30 = model.GetBestParamValueAsInteger("WS[30]");
            bool kf = (ws30 & (1 << 21)) != 0;
            // Example: with motor 10, drive 8, bit 21 clear and ct 6, the value 6 exceeds 10/2, so
            // validation fails; since 5 is not above 8, the message ends with "MC/2".
            if (ct > drive || ct > motor || (ct > motor / 2 && !kf))
            {
                string limit;
                if (kf)
                {
                    limit = motor > drive ? Resources.MotorContinuousCurrent : "MC";
                }
                else
                {
                    limit = motor / 2 > drive ? Resources.MotorContinuousCurrent : "MC/2";
                }

                this.ErrorMessage = Resources.ContinuousCurrentOverErrorMessage + limit;
                return new ValidationResult(this.ErrorMessage);
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
