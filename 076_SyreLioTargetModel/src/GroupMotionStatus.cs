/*
 * Single-bit masks for an axis motion word; the low three match the DevicePLCStatus bits, and
 * track-no-motion is bit 18.
 */
namespace SyreLio.Target.Model
{
    public enum GroupMotionStatus
    {        
        NC_AXIS_CONSTANT_VELOCITY_MASK = 0x00000004,
        NC_AXIS_ACCELERATING_MASK = 0x00000002,
        NC_AXIS_DECELERATING_MASK = 0x00000001,
        NC_AXIS_TRACK_NO_MOTION_MASK = 0x00040000,
    }
}
