/*
 * Disconnects the target chosen by right-click in a tree when it exists and is connected. Execute
 * and CanExecute resolve the node name the same way. A name containing a dot is a gateway child:
 * the text before the first dot is passed as gateway name, and the full name as child name. Any
 * other name is looked up directly with GetTarget. Execute repeats the lookup, raises a
 * Disconnecting communication event on the target, and only then calls Disconnect.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Communication.Base;
    using SyreLio.Core.UI.Tree;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using System.Linq;

    public class DisconnectDeviceCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            // The same selection rules as CanExecute: a target node with a non-empty name.
            if (model.RightClickSelectionResults == null || model.RightClickSelectionResults.SelectedNodeType != TreeNodeType.Target || string.IsNullOrEmpty(model.RightClickSelectionResults.SelectedNodeName))
            {
                return;
            }

            TargetModel tm = null;
            if (model.RightClickSelectionResults.SelectedNodeName.Contains('.'))
            {
                // For example "GW1.Axis2" gives gateway name "GW1", and the child is then looked
                // up with the whole "GW1.Axis2".
                string gatewayName = model.RightClickSelectionResults.SelectedNodeName.Substring(0, model.RightClickSelectionResults.SelectedNodeName.IndexOf('.'));
                tm = model.Workspace.Targets.GetMaestroGatewayChild(gatewayName, model.RightClickSelectionResults.SelectedNodeName);
            }
            else
            {
                tm = model.Workspace.Targets.GetTarget(model.RightClickSelectionResults.SelectedNodeName);
            }
            // Nothing happens when no target was found or it is already disconnected.
            if (tm != null && tm.Connected)
            {
                // The Disconnecting event goes out before Disconnect, so listeners hear about it
                // while the target is still connected.
                tm.InvokeCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.Disconnecting));
                tm.Disconnect();
            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            if (model != null)
            {
                // Anything other than a target node with a non-empty name disables the command.
                if (model.RightClickSelectionResults == null || model.RightClickSelectionResults.SelectedNodeType != TreeNodeType.Target || string.IsNullOrEmpty(model.RightClickSelectionResults.SelectedNodeName))
                {
                    return false;
                }

                TargetModel tm = null;
                // Same name resolution as in Execute, so both methods agree on which target is
                // meant.
                if (model.RightClickSelectionResults.SelectedNodeName.Contains('.'))
                {
                    string gatewayName = model.RightClickSelectionResults.SelectedNodeName.Substring(0, model.RightClickSelectionResults.SelectedNodeName.IndexOf('.'));
                    tm = model.Workspace.Targets.GetMaestroGatewayChild(gatewayName, model.RightClickSelectionResults.SelectedNodeName);
                }
                else
                {
                    tm = model.Workspace.Targets.GetTarget(model.RightClickSelectionResults.SelectedNodeName);
                }
                // Enabled only for an existing, connected target, the opposite of the connect
                // command's test.
                if (tm != null && tm.Connected)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
