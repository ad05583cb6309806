/*
 * Axis identities; Violin, Piccolo and Flute are 0 to 2, and the rest follow from 3.
 */
namespace SyreLio.Tuner.Model
{
    public enum VPFAxisIdentityEnum
    {
        Violin = 0,
        Piccolo = 1,
        Flute = 2,
        Linear,
        BASE_AXIS,
        VPF,
        Master,
        Horizontal,
        Radial
    }
}
