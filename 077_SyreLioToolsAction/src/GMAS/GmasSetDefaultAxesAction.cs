/*
 * Asks a multi-axes tool model to raise its set-default-axes event, leaving the handling to its
 * subscribers. A null parameter or a tool model of any other type is ignored silently, and the
 * parameterless Execute throws.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.GMAS
{
    public class GmasSetDefaultAxesAction : IActionBaseExt<IToolModel>
    {
        public void Execute( IToolModel param )
        {
            GmasMultiAxesBaseToolModel gmasMultiAxesBaseToolModel = param as GmasMultiAxesBaseToolModel;
            if (gmasMultiAxesBaseToolModel == null)
            {
                return;
            }
            gmasMultiAxesBaseToolModel.RaiseSetDefaultAxesEvent();
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
