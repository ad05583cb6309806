/*
 * A UUPropItem for double values that declares no members of its own.
 */
namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class MotionPropItem : UUPropItem<double> {

    }
}
