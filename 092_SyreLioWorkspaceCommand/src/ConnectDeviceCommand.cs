/*
 * Decides whether a workspace node's device can be connected. Execute is inherited from
 * WorkspaceTreeNodeCommand, which hands the node's target to the injected Action. CanExecute is
 * overridden without calling the base, so RelevantNodeType plays no part here.
 */
using SyreLio.Communication.Base;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class ConnectDeviceCommand : WorkspaceTreeNodeCommand
    {
        public static string ConnectDeviceId = "ConnectDeviceCommand";
        public override bool CanExecute(object parameter)
        {
            
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (!WorkspaceCommandUtils.IsTargetConnectable(node))
            {
                return false;
            }

            if (node.Target.CommunicationInfo == null)
            {
                return false;
            }
            SenderTypes type = node.Target.CommunicationInfo.Type;
            if (type == SenderTypes.Offline)
            {
                return false;
            }

            // For these two single-gateway sender types, the parent GMAS target must exist, looked
            // up by name, and must have communication info that is not Offline.
            if (type == SenderTypes.SerialSingleGw || type == SenderTypes.IPSingleGw)
            {
                TargetModel targetModelParent = MainModel.Instance.Workspace.Targets.GetTarget(node.Target.ParentGMASName);
                if (targetModelParent == null || targetModelParent.CommunicationInfo == null || targetModelParent.CommunicationInfo.Type == SenderTypes.Offline)
                {
                    return false;
                }
            }

            return !node.Target.Connected;
        }
    }
}
