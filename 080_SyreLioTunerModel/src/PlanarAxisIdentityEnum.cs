/*
 * Planar axis identities; X1 to Y2 are 0 to 3, and the later members continue from 4.
 */
namespace SyreLio.Tuner.Model
{
    public enum PlanarAxisIdentityEnum
    {
        X1 = 0,
        X2 = 1,
        Y1 = 2,
        Y2 = 3,
        Master,
        Aux,
        Slave,
        SensorLessStepper,
        XorThetaAxis,
        Yaw
    }
}
