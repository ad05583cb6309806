using SyreLio.Controller.Action;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Adds an axis-motion view only when the model is a multi-axis drive model. Any other model,
    /// or null, is ignored.
    /// </summary>
    public class AddAxisMotionViewAction : IActionBaseExt<IToolModel>
    {
        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                if (param is DriveMultiAxesMotionToolModel)
                {
                    var driveAxisMotion = param as DriveMultiAxesMotionToolModel;
                    // A null argument with true is passed through to the model unchanged.
                    driveAxisMotion.AddAxisMotionTool(null, true);
                }
            }
        }

        public void Execute()
        {
        }
    }

    public class AddGmasAxisMotionViewAction : IActionBaseExt<IToolModel>
    {
        public void Execute(IToolModel param)
        {
        }

        public void Execute()
        {
        }
    }
}
