/*
 * Flips the VisibleExtended flag of the SmartTerminalToolModel passed in, so each call toggles the
 * extended view; a null parameter is ignored, and the parameterless Execute does nothing.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Action.CustomCommands
{
    public class ShowExtendedPrametersAction : IActionBaseExt<IToolModel>
    {
        #region IActionBase Members

        public void Execute()
        {

        }

        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                (param as SmartTerminalToolModel).VisibleExtended = !(param as SmartTerminalToolModel).VisibleExtended;
            }
        }

        #endregion
    }
}
