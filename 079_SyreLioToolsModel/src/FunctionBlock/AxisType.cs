/*
 * Tells whether a function block acts on one axis or several.
 */
namespace SyreLio.Tools.Model.FunctionBlock
{
    public enum AxisType
    {
        SingleAxis,
        MultipleAxis
    }
}
