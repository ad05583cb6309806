/*
 * Clears the stored commands of a DriveCustomCmdToolModel when Execute receives one; any other
 * parameter, including null, leaves everything unchanged, and the parameterless Execute does
 * nothing.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.CustomCommands;

namespace SyreLio.Tools.Action.CustomCommands
{
    public class ClearCommandMacrosAction : IActionBaseExt<IToolModel>
    {
        #region IActionBase Members

        public void Execute(IToolModel param)
        {
            DriveCustomCmdToolModel toolModel = param as DriveCustomCmdToolModel;
            if (toolModel == null) return;          
            toolModel.ClearCommands(); 
        }

        public void Execute()
        {
        }
        #endregion
    }
}
