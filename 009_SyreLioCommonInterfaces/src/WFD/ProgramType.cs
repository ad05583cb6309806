/*
 * Names three program kinds, numbered 0, 1 and 2 from the explicit zero.
 */
namespace SyreLio.Common.Interfaces.WFD
{
    public enum ProgramType
    {
        DriveProgramming = 0,
        IEC61131,
        GMASCPP
    }
}
