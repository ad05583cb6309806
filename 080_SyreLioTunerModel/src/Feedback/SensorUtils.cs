/*
 * Static helpers that convert between raw parameter integers and sensor settings: clock delays
 * scaled by a clock frequency, a three-way serial exclusive clock code, an input filter scaled by
 * 75, and sensor IDs mapped to drive ports. Besides the shared logger, the methods keep no state.
 * GetFirstClockDelay and ConvertFirstClockDelayToBits both scale through GetClockFrequencyInMH,
 * and GetComplimentaryPortBySensorID builds on GetPortBySensorID.
 */
using System;
using Common.Logging;

namespace SyreLio.Tuner.Model.Feedback
{
    public class SensorUtils
    {
        /// <summary>
        /// Shared static logger, used only by GetFirstClockDelay to record a failure before it
        /// returns 0.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SensorUtils));        

        /// <summary>
        /// Divides the raw value by the frequency from GetClockFrequencyInMH and rounds to one
        /// decimal: a frequency integer of 2500 gives 2.5, so a paramVal of 10 yields 4.0.
        /// </summary>
        public static double GetFirstClockDelay(int paramVal, ClockFrequency clockFrequency)
        {
            try
            {
                return Math.Round(paramVal / GetClockFrequencyInMH(clockFrequency), 1);
            }
            catch (Exception e)
            {
                log.Error($"GetFirstClockDelay()", e);
                return 0;
            }
        }

        /// <summary>
        /// Reverses GetFirstClockDelay but floors instead of rounding: 4.0 at 2.5 gives 10, while a
        /// product that lands just below a whole number loses one.
        /// </summary>
        public static int ConvertFirstClockDelayToBits(double firstClockDelay, ClockFrequency clockFrequency)
        {
            return (int)Math.Floor(SensorUtils.GetClockFrequencyInMH(clockFrequency) * firstClockDelay);
        }

        /// <summary>
        /// Maps the stored codes 0, 1 and 2 to F2500, F1250 and F0625; any other code falls back to
        /// F2500.
        /// </summary>
        public static ClockFrequency ConvertToSerialExclusiveClockFrequency(int bitsVal)
        {
            switch (bitsVal)
            {
                case 0:
                    return ClockFrequency.F2500;
                case 1:
                    return ClockFrequency.F1250;
                case 2:
                    return ClockFrequency.F0625;
                default:
                    return ClockFrequency.F2500;
            }
        }

        /// <summary>
        /// Inverse mapping, but an unlisted frequency returns 2, not 0, so it converts back to
        /// F0625 rather than the F2500 fallback of the method above.
        /// </summary>
        public static int ConvertFromSerialExclusiveClockFrequency(ClockFrequency clockFrequency)
        {
            switch (clockFrequency)
            {
                case ClockFrequency.F1250:
                    return 1;
                case ClockFrequency.F0625:
                    return 2;
                case ClockFrequency.F2500:
                    return 0;
                default:
                    return 2;
            }
        }
       
        /// <summary>
        /// Computes (paramValue + 1) * 1000 / 75 in double and rounds: 0 gives 13.33, which rounds
        /// to 13, and 2 gives 40.
        /// </summary>
        public static int ConvertToInputFilter(int paramValue)
        {
            const double speedConst = 75;
            return ((int)Math.Round((paramValue + 1) * 1000/speedConst));
        }

        /// <summary>
        /// Inverse of ConvertToInputFilter: 40 gives 3.0, minus 1 is 2, and 13 gives 0.975, which
        /// rounds to 1, minus 1 is 0. Midpoints go to the even integer, so 20 gives 1.5, then 2,
        /// then 1, and 60 gives 4.5, then 4, then 3.
        /// </summary>
        public static int ConvertFromInputFilter(int inputFilter)
        {
            const double speedConst = 75;

            return ((int)(Math.Round(inputFilter * speedConst/1000, MidpointRounding.ToEven) - 1));
        }
         
        /// <summary>
        /// Multiplies the enum's underlying integer by 0.001, so the result depends on the integers
        /// the ClockFrequency members are declared with.
        /// </summary>
        public static double GetClockFrequencyInMH(ClockFrequency clockFrequency)
        {
            return (int)clockFrequency * 0.001;
        }

        /// <summary>
        /// Groups each sensor ID by the port it reads from; IDs in the first group, and any ID not
        /// listed, return DrivePort.Undefined.
        /// </summary>
        public static DrivePort GetPortBySensorID(SensorID sensorId)
        {
            switch (sensorId)
            {
                case SensorID.Undefined:
                case SensorID.HallsOnlyPortA:
                case SensorID.CopyMainProfile:
                case SensorID.GantryMaster:
                case SensorID.SerialExclusive:
                case SensorID.SocketProfiler:
                case SensorID.FastReference:
                case SensorID.StepperClosedLoop:
                    return DrivePort.Undefined;

                case SensorID.EncoderQuadPortA:
                case SensorID.SerialAbsoluteBiSSPortA:
                case SensorID.SerialAbsoluteLorvolinPortA:
                case SensorID.SerialAbsoluteMitutoyoPortA:
                case SensorID.SerialAbsoluteEnDatPortA:
                case SensorID.SerialAbsoluteTamagawaPortA:
                case SensorID.PulseAndDirectionPortA:
                case SensorID.EmulationFeedbackQuadPortA:
                case SensorID.SerialAbsoluteSSIPortA:
                case SensorID.SerialAbsoluteYaskawaPortA:
				case SensorID.SerialAbsoluteSolneraPortA:
                case SensorID.SerialAbsoluteBiSSGeneralPortA:
                case SensorID.SerialAbsoluteSanyoPortA:
                case SensorID.SerialAbsoluteHiperface:
                case SensorID.SerialAbsoluteEnDat22:
                case SensorID.SerialPanasoniIncremental:
                case SensorID.PWMDutyCyclePortA:
				case SensorID.EncoderQuadPortARestricted:
                    return DrivePort.A;

                case SensorID.EncoderQuadPortB:
                case SensorID.AnalogSinCosPortB:
                case SensorID.PulseAndDirectionPortB:
                case SensorID.EmulationFeedbackQuadPortB:
                case SensorID.VirtualAbsoluteGurleyPortB:
                case SensorID.ResolverPortB:
                    return DrivePort.B;

                case SensorID.AnalogInputNumber1:
                case SensorID.SerialExclusive2:
                case SensorID.SerialExclusive3:
                    return DrivePort.C;
            }
            return DrivePort.Undefined;
        }

        /// <summary>
        /// Returns A when the sensor is SerialExclusive3 or sits on port B, and B otherwise,
        /// including Undefined and other port C IDs: ResolverPortB gives A, AnalogInputNumber1
        /// gives B.
        /// </summary>
        public static DrivePort GetComplimentaryPortBySensorID(SensorID sensorId)
        {
            if (sensorId == SensorID.SerialExclusive3 || GetPortBySensorID(sensorId) == DrivePort.B)
                return DrivePort.A;

            return DrivePort.B;
        }
    }
}
