/*
 * Lists the roles an axis can take, such as master or slave.
 */
namespace SyreLio.Tuner.Model
{
    public enum AxisIdentityEnum
    {
        Master,
        Slave,
        SensorLessStepper,
        AxisObjectUsedAsXorTheta,
        Yaw
    }
}
