/*
 * Mechanical transmission kinds, with None at 0 as the default.
 */
namespace SyreLio.Tuner.Model
{
    public enum TransmissionTypeEnum
    {
        None = 0,
        ScrewType = 1,
        BeltOrRackPinion = 2,
        Wedge = 3
    }
}
