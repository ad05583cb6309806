/*
 * Scope of a parameter: global, a single axis, or a group.
 */
namespace SyreLio.Communication.GMAS
{
    public enum ParameterType
    {
        Gloabal,
        Axis,
        Group
    }
}
