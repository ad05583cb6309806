/*
 * Builds axis motion parameters for a test by copying its acceleration, deceleration, velocity and
 * jerk into a new object.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.MoveAndSettle.ViewModel
{
    internal static class MoveAndSettleUtils
    {
        public static AxisMotionParams GetTestModelMotionParams(SingleTestModel testModel)
        {
            // A new object is made on each call; a null test model throws on the first property
            // read.
            var motionParams = new AxisMotionParams()
            {
                Acceleration = testModel.Acceleration,
                Deceleration = testModel.Deceleration,
                Velocity = testModel.Velocity,
                Jerk = testModel.Jerk
            };

            return motionParams;
        }
    }
}
