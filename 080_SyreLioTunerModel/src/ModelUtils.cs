using System;
using System.Collections;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.Tuner.Model
{
    public class ModelUtils
    {
        public const double HalfCyclePos = 180;
        public const double HalfCycleNeg = -180;
        public const double FullCycle = 360;

        /// <summary>
        /// Check if a specific bit is set at num parameter
        /// </summary>
        /// <param name="num">original number</param>
        /// <param name="bitNum">bit number in range 0..31</param>
        public static bool GetBit(Int32 num, int bitNum)
        {
            // C# masks an int shift count to its low five bits, so bitNum 32 tests bit 0 rather
            // than failing.
            return (num & (1 << bitNum)) != 0;
        }


        /// <summary>
        /// Set bit by reference (pass by ref) in range 0..31
        /// </summary>
        /// <param name="num">original number</param>
        /// <param name="bitNum">bit number in range 0..31</param>
        public static void SetBit(ref Int32 num, int bitNum)
        {
            num = num | (1 << bitNum);
        }


        /// <param name="bitsCount">the count of bits we want to copy</param>
        /// <param name="source">the source number</param>
        /// <param name="sourceStartBit">start bit</param>
        /// <param name="destination">the destination number</param>
        /// <param name="destiantionStartBit">start bit for destination number</param>
        public static void SetBits(int bitsCount, Int32 source, int sourceStartBit, ref Int32 destination, int destiantionStartBit = 0)
        {
            // BitArray over a one-element int array has 32 bits with bit 0 the least significant,
            // so indexes match the shift positions used by SetBit and ClearBit.
            BitArray arrSource = new BitArray(new int[] { source });

            // Each bit is written both ways, so the destination range ends up an exact copy; bits
            // outside the range keep their value. For example, copying 4 bits of 0xAB from bit 4
            // into 0 at bit 0 gives 0x0A.
            for (int i = 0; i < bitsCount; i++)
            {
                // sourceStartBit + i past 31 throws ArgumentOutOfRangeException from the BitArray
                // indexer.
                if (arrSource[sourceStartBit + i])
                {
                    SetBit(ref destination, destiantionStartBit + i);
                }
                else
                {
                    ClearBit(ref destination, destiantionStartBit + i);
                }
            }
        }

        /// <summary>
        /// Reset bit by reference (pass by ref) in range 0..31
        /// </summary>
        /// <param name="num">original number</param>
        /// <param name="bitNum">bit number in range 0..31</param>
        public static void ClearBit(ref Int32 num, int bitNum)
        {
            // With bitNum 31 the mask is 0x7FFFFFFF, which clears the sign bit.
            num = num & ~(1 << bitNum);
        }


        public static int GetAnalogSensorSocketForDC(SingleAxisTargetModel target)
        {
            int motorType = target.GetBestParamValueAsInteger("CA[28]");
            bool isDC = Target.Model.MotorTypeHelper.IsDCMotor(motorType);
            if (isDC)
            {
                // Checks sockets 1 through 4 as CA[41] to CA[44] and returns the first one set to
                // an analog function.
                for (int i = 1; i < 5; i++)
                {
                    int input = target.GetBestParamValueAsInteger(string.Format("CA[4{0}]", i));

                    //3 - AnalogIn for Velocity
                    //17 - SlowAnalogForVelocity
                    //22 - Analog In for current
                    //28 - Analog In for velocity Ramp
                    if (input == 3 || input == 17 || input == 22 || input == 28)
                        return i;
                }

            }

            // Zero means the motor is not DC or no socket is set to one of the listed analog
            // functions.
            return 0;
        }


        public static bool IsFluteDrive(SingleAxisTargetModel targetModel)
        {
            AxisControlEnum axisControl =
                (AxisControlEnum)targetModel.GetBestParamValueAsInteger("ZI[10]");

            VPFAxisIdentityEnum axisIdentity =
                (VPFAxisIdentityEnum)targetModel.GetBestParamValueAsInteger("ZI[11]");

            // Both identity fields must match; a Flute identity under any other axis control does
            // not count.
            return (axisControl == AxisControlEnum.VPFAmplifier &&
                       (axisIdentity == VPFAxisIdentityEnum.Flute));
        }

        public static string GetSensorName(Feedback.SensorID sensorID)
        {
            // Looks up a resource key made from the enum name plus "_DisplayName"; gives null when
            // no such resource exists.
            return Properties.Resources.ResourceManager.GetString(string.Format("{0}_DisplayName", sensorID));
        }

    }
}
