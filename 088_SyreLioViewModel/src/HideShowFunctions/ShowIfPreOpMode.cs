/*
 * Shows the item when the node's Maestro target is connected but not in operational mode.
 * Disconnected targets match neither this nor ShowIfOperational.
 */
using SyreLio.Target.Model.TargetDevices;
using SyreLio.View.Model.WorkspaceTree;
using SyreLio.Target.Model;
using SyreLio.Main.Model;

namespace SyreLio.View.Model.HideShowFunctions
{
    public class ShowIfPreOpMode : IShowFunction
    {
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            MaestroTargetModel targetMod = (MaestroTargetModel)nodeModel.Target;
            return (targetMod.Connected) && !(targetMod.IsOperationalMode);
        }
    }
}
