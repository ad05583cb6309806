/*
 * Chooses which limit applies: velocity, acceleration, jerk, or all together.
 */
namespace SyreLio.View.Model.TableEditor
{
    public enum EnumLimits
    {
       AllLimits,
       VeloictyLimit,
       AccLimit,
       JerkLimit
    }
}
