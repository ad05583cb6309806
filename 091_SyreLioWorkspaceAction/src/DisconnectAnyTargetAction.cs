using SyreLio.Controller.Action;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Disconnects the given target, whatever its type; a target that is not connected is left as
    /// it is.
    /// </summary>
    public class DisconnectAnyTargetAction : IActionBaseExt<TargetModel>
    {
        public void Execute(TargetModel targetModel)
        {
            if (targetModel != null && targetModel.Connected)
            {
                targetModel.Disconnect();
            }
        }

        public void Execute()
        {
            // The target to disconnect must be given; use Execute(TargetModel).
            throw new System.NotSupportedException();
        }
    }
}
