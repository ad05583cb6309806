/*
 * Single-bit masks for a group status word, bits 12 to 17 plus bit 4; SYNCHRONIZED_MOTION shares
 * its value with DevicePLCStatus.
 */
namespace SyreLio.Target.Model
{
    public enum GroupStatus
    {        
        NC_GROUP_STANDBY_MASK = 0x00020000,
        NC_GROUP_DISABLED_MASK = 0x00010000,
        NC_GROUP_HOMING_MASK = 0x00008000,
        NC_GROUP_ERROR_STOP_MASK = 0x00004000,
        NC_GROUP_MOVING_MASK = 0x00002000,
        NC_GROUP_STOPPING_MASK = 0x00001000,
        NC_GROUP_SYNCHRONIZED_MOTION_MASK = 0x00000010,
    }
}
