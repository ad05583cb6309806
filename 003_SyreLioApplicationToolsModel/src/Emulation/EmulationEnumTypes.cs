/*
 * Enumerations for encoder emulation settings: wave type, direction, working mode, PWM source and
 * PWM period, each with explicit numeric codes.
 */
namespace SyreLio.ApplicationTools.Model.Emulation
{
    /// <summary>
    /// Values are not in declaration order (External is 4), so they must not be treated as a
    /// dense range.
    /// </summary>
    public enum EmulationWaveType
    {
        Disabled = 0x0000,
        Quadrature = 0x0001,
        Pulse_Direction = 0x0002,
        Up_Down = 0x0003,
        PWM_100 = 0x0005,
        PWM_50 = 0x0006,
        External = 0x0004,
    }

    /// <summary>
    /// NonInversed is 0, so an unset field of this type reads as NonInversed.
    /// </summary>
    public enum EmulationDirection
    {
        NonInversed = 0,
        Inversed = 1,
    }

    /// <summary>
    /// Emulation is 0 and is therefore the default working mode of an unset field.
    /// </summary>
    public enum EmulationWorkingMode
    {
        Emulation = 0,
        FeedbackBuffering = 1,
    }

    /// <summary>
    /// The codes skip 3, and Velocity and VelocityCommand form the velocity group that
    /// PWMSourceCompareAttribute tests against.
    /// </summary>
    public enum PWMSource
    {
        VelocityCommand = 0x0001,
        Velocity = 0x0002,
        CurrentCommand = 0x0004,
        Current = 0x0005,
    }

    /// <summary>
    /// Codes run without gaps from 1 (P1000) to 0x21 (P200000), so the code is the position in the
    /// list plus one; for example P10000 is the 19th member and has code 0x13, which is 19.
    /// </summary>
    public enum PWMPeriod
    {
        P1000 = 0x0001,
        P1500 = 0x0002,
        P2000 = 0x0003,
        P2500 = 0x0004,
        P3000 = 0x0005,
        P3500 = 0x0006,
        P4000 = 0x0007,
        P4500 = 0x0008,
        P5000 = 0x0009,
        P5500 = 0x000A,
        P6000 = 0x000B,
        P6500 = 0x000C,
        P7000 = 0x000D,
        P7500 = 0x000E,
        P8000 = 0x000F,
        P8500 = 0x0010,
        P9000 = 0x0011,
        P9500 = 0x0012,
        P10000 = 0x0013,
        P12000 = 0x0014,
        P14000 = 0x0015,
        P16000 = 0x0016,
        P18000 = 0x0017,
        P20000 = 0x0018,
        P30000 = 0x0019,
        P40000 = 0x001A,
        P50000 = 0x001B,
        P60000 = 0x001C,
        P70000 = 0x001D,
        P80000 = 0x001E,
        P90000 = 0x001F,
        P100000 = 0x0020,
        P200000 = 0x0021,
    }
}
