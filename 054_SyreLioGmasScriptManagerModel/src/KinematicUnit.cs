/*
 * Length units; Unknown is zero, so an unset value reads Unknown.
 */
namespace SyreLio.GmasScriptManager.Model
{
    public enum KinematicUnit
    {
        Unknown = 0,
        Micrometers = 1,
        Millimeters = 2,
        Inches = 3


    }
}
