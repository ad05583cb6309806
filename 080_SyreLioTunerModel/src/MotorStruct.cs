using System;
using System.Linq;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// Contains all motor parameters which can be obtained by 
    /// PhaseId or Initial Identification stages.
    /// </summary>
    public struct MotorStruct
    {
        /// <summary>
        /// The sample time of the Current command
        /// </summary>
        public double TS;
        /// <summary>
        /// The winding resistance
        /// </summary>
        public double MC;
        /// <summary>
        /// The bus voltage that connect to the Drive
        /// </summary>
        public double MaxDcVoltage;
        /// <summary>
        /// The continuous current - is the maximum current that can be drawn from the drive and the motor continuously without any driver stress
        /// </summary>
        public double Icont;
        /// <summary>
        /// The amount of current the drive can put out for a short time before you run the risk of doing damage to the drive.
        /// </summary>
        public double Ipeak;
        /// <summary>
        /// The rotor encoder resolution
        /// </summary>
        public double EncoderRes;
        /// <summary>
        /// Number of Motor poles
        /// </summary>
        public double PolesNumber;
        /// <summary>
        /// Linear Count Per Meter
        /// </summary>
        public double LinearCntPerMeter;
        /// <summary>
        /// Total bits per 360 degrees
        /// </summary>
        public double BitsPerRev;
        /// <summary>
        /// PWM pulse width
        /// </summary>
        public double PwmFrame;
        /// <summary>
        /// The value of the Calcolaed Current to be equal 1A displayd in User Units
        /// </summary>
        public double Tcmd2Bits;
        /// <summary>
        /// Type of the motor
        /// </summary>
        public bool IsDC;
        /// <summary>
        /// Direction of the rotor
        /// </summary>
        public int Direction;
        /// <summary>
        /// GE the qurrent measurement mathod
        /// </summary>
        public bool PhaseMeasure;
        /// <summary>
        /// Max MC in Ohm
        /// </summary>
        public static double MaxMC = 600.0;
        /// <summary>
        /// Min MC in Ohm
        /// </summary>
        public static double MinMC = 0.1;
        /// <summary>
        /// Min continuous current in Ampere
        /// </summary>
        public static double MinIcont = 0.01;
        /// <summary>
        /// The maximum current per 1A of the drive
        /// </summary>
        public static double MaxBitsPerAmp = 14000; // A
        /// <summary>
        /// Max Peak current in Ampere
        /// </summary>
        public static double MaxIpeak = 600.0; // A
        /// <summary>
        /// Min Peak current in Ampere
        /// </summary>
        public static double MinIpeak = 0.1; // A
    }
}
