/*
 * Connects the target chosen by right-click in a tree when it exists and is not connected. Execute
 * and CanExecute resolve the node name the same way. A name containing a dot is a gateway child:
 * the text before the first dot is passed as gateway name, and the full name as child name. Any
 * other name is looked up directly with GetTarget. CanExecute is true only for a found target that
 * is not connected. Execute repeats the same lookup and runs a new ConnectSingleAxisTargetAction
 * on the target.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.Tree;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using System.Linq;
    using SyreLio.Workspace.Action;

    public class ConnectDeviceCommand : CommandImpl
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
            // Nothing happens when no target was found or it is already connected.
            if (tm != null && !tm.Connected)
            {
                // Each call creates its own action instance and passes it the resolved target.
                ConnectSingleAxisTargetAction cstAction = new ConnectSingleAxisTargetAction();
                cstAction.Execute(tm);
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

                // Enabled only for an existing target that is not connected, the opposite of the
                // disconnect command's test.
                if (tm != null && !tm.Connected)
                {
                    return true;
                }

            }

            return false;
        }
    }
}
