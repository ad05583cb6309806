using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using System;

namespace SyreLio.Tools.Action.CustomCommands
{
    public class EditCustomCommandsAction : IActionBaseExt<IToolModel>
    {
        /// <summary>
        /// A non-null model that is not a smart-terminal model makes the cast yield null and throws
        /// here.
        /// </summary>
        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                (param as SmartTerminalToolModel).InvokeEditCustomCommandsEvent();
            }
        }

        public void Execute()
        {
        }
    }
}
