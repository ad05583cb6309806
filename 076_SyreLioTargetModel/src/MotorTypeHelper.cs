namespace SyreLio.Target.Model
{
    public class MotorTypeHelper
    {
        /// <summary>
        /// is DC Motor based on CA[28] value
        /// </summary>
        /// <param name="ca28"></param>
        /// <returns></returns>
        public static bool IsDCMotor(int ca28)
        {
            ca28 = ca28 & 0x7;
            return ((ca28 == 0x3) || (ca28 == 0x1));
        }

        /// <summary>
        /// is Stepper Motor based on CA[28] value
        /// </summary>
        /// <param name="ca28"></param>
        /// <returns></returns>
        public static bool IsStepperMotor(int ca28)
        {
            ca28 = ca28 & 0x7;
            return ((ca28 == 0x6) || (ca28 == 0x4));
        }

        /// <summary>
        /// Whether the motor type is rotary
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsRotary(MotorTypeEnum type)
        {
            switch (type)
            {
                case MotorTypeEnum.RotaryBrush:
                case MotorTypeEnum.RotaryStepper:
                case MotorTypeEnum.RotaryBrushless:
                    return true;
                default:
                    return false;


            }
        }

        /// <summary>
        /// Gets the default MotorType for rotary or linear, stepper or brushless motors
        /// </summary>
        /// <param name="isRotary"></param>
        /// <param name="isStepper"></param>
        /// <returns></returns>
        public static MotorTypeEnum GetDefaultType(bool isRotary, bool isStepper)
        {
            if (isStepper)
            {
                if (isRotary)
                {
                    return MotorTypeEnum.RotaryStepper;
                }
                else
                {
                    return MotorTypeEnum.LinearStepper;
                }
            }
            else
            {
                if (isRotary)
                {
                    return MotorTypeEnum.RotaryBrushless;
                }
                else
                {
                    return MotorTypeEnum.LinearBrushless;
                }
            }
        }
    }
}
