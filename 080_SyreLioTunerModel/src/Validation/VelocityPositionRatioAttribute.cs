/*
 * Rejects a velocity-to-position ratio other than 1 when the validated object's VelocitySocket and
 * PositionSocket properties hold the same non-null socket. A ratio of exactly 1 passes without
 * reading either socket.
 */
namespace SyreLio.Tuner.Model.Validation
{
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using SyreLio.Tuner.Model.Feedback;
    using SyreLio.Tuner.Model.Properties;

    public class VelocityPositionRatioAttribute : ValidationAttribute
    {
        #region Methods

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The value must be a boxed float; unboxing any other type throws
            // InvalidCastException.
            if ((float)value != 1)
            {
                PropertyInfo propertyInfo = validationContext.ObjectType.GetProperty("VelocitySocket");
                Socket velSocket;
                velSocket = (Socket)propertyInfo.GetValue(validationContext.ObjectInstance, null);
                propertyInfo = validationContext.ObjectType.GetProperty("PositionSocket");
                Socket posSocket;
                posSocket = (Socket)propertyInfo.GetValue(validationContext.ObjectInstance, null);
                // A null velocity socket passes, even when the position socket is also null.
                if (velSocket != null && velSocket == posSocket)
                {
                    this.ErrorMessage = Resources.VelocityPositionRatioErrorMessage;
                    return new ValidationResult(this.ErrorMessage);
                }
            }

            return ValidationResult.Success;
        }

        #endregion Methods
    }
}
