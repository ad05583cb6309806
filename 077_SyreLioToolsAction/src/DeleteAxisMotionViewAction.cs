using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Removes the view only for axis-motion models; any other model or null is ignored.
    /// </summary>
    public class DeleteAxisMotionViewAction : IActionBaseExt<IToolModel>
    {
        public void Execute(IToolModel param)
        {

            if(param != null && param is AxisMotionBaseToolModel) {
                (param as AxisMotionBaseToolModel).RemoveTool();
            }
        }

        public void Execute()
        {
        }
    }
}
