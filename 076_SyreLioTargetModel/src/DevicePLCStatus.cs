/*
 * Single-bit masks from 0x1 to 0x1000 for a device status word, plus WarmStart at zero, so a word
 * with none of these bits set reads as WarmStart.
 */
using System.Security.Cryptography.X509Certificates;


namespace SyreLio.Target.Model
{
    public enum DevicePLCStatus
    {        
        ERROR_STOP = 0x00000400,
        DISABLED = 0x00000200,
        STOPPING = 0x00000100,
        STAND_STILL = 0x00000080,
        DISCRETE_MOTION = 0x00000040,
        CONTINUOUS_MOTION = 0x00000020,
        SYNCHRONIZED_MOTION = 0x00000010,
        HOMING = 0x00000008,
        CONSTANT_VELOCITY = 0x00000004,
        ACCELERATING = 0x00000002,
        DECELERATING = 0x00000001,
        WarmStart = 0,
        MMC_WAITING_EXT_TRIG_RELEASE = 0x00000800,
        MMC_WAITING_EXT_TRIG_START = 0x00001000,
    }
}
