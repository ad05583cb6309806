// Stand-in for the maker's Gallerex.Spring.Data library: the numbers a drive reports for its
// operating mode, motion status, program status and status register bits.
namespace Gallerex.Spring.Data
{
    /// <summary>Operating mode a drive reports.</summary>
    public enum DriveOperationModes
    {
        TwoPhasePointToPoint = 1,
        ProfileVelocity = 3,
        TorqueMode = 4,
        HomingMode = 6,
        CyclicSynchronousVelocity = 9,
        CyclicSynchronousTorque = 10,
        Jogging = 11,
        SinusoidalCommutation = 12,
    }

    /// <summary>
    /// Point-to-point motion status a drive reports as "MS" (an int, hence constants): 0 at rest
    /// at its target, 1 standing still, 2 moving, 3 motor off.
    /// </summary>
    public static class DriveMotionStatuses
    {
        public const int MsPtpDisabled = 3;
        public const int MsPtpEnabled = 1;
        public const int MsPtpInProgress = 2;
        public const int MsPtpOperational = 0;
    }

    /// <summary>State of the user program in the drive.</summary>
    public enum ProgramStatuses
    {
        ProgramNotExist = -2,
        Stopped = -1,
        Halted = 0,
        Running = 1,
    }

    /// <summary>Bits of the drive's status register and status word.</summary>
    [System.Flags]
    public enum TargetStatusWord
    {
        SW_MOTOR_ENABLED = 1 << 4,
        SW_HOMING_UNATTAINED = 1 << 10,
        SW_HOMING_ACHIEVED = 1 << 12,
        SW_HOMING_ERROR = 1 << 13,
        SW_MOTOR_VELOCITY_IS_NOT_0 = 1 << 14,
        SW_PROFILER_GROUP_MOVEMENT_IN_PROGRESS = 1 << 15,
    }
}
