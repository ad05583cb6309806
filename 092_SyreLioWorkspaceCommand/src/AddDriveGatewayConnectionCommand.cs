/*
 * Decides when a drive on a CAN Maestro network may get its own gateway connection, and hands the
 * drive's target to the injected Action. CanExecute walks a chain of refusals: the node must carry
 * a DriveNG or SimpleIQ GMAS-network target, and its parent GMAS node must exist, be a CAN Maestro
 * and be disconnected. The drive's Nnc must not be External, and no gateway already listed under
 * that Maestro may carry the drive's name after its prefix.
 */
using System;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class AddDriveGatewayConnectionCommand : ICommand
    {
        public static string AddDriveGatewayConnectionId = "AddDriveGatewayConnectionCommand";
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return false;
            }

            if (node.Target.TargetType != TargetType.DriveNGGMASNetwork && node.Target.TargetType != TargetType.DriveSimpleIQGMASNetwork)
            {
                return false;
            }

            WorkspaceTreeNodeModel nodeMaestro = WorkspaceCommandUtils.GetParentGmasNode(node);

            if (nodeMaestro == null)
            {
                return false;
            }

            if (!nodeMaestro.Target.IsCanMaestro())
            {
                return false;
            }

            if (nodeMaestro.Target.Connected)
            {
                return false;
            }

            if (node.Target.Parameters.Nnc == NNC.External)
            {
                return false;
            }

            TargetModelsCollection gateways = new TargetModelsCollection();

            MainModel.Instance.Workspace.Targets.GetMaestroGatewayCANTargets(nodeMaestro.Target.Name,ref gateways, true);

            // Gateway names are compared after skipping the Maestro name plus one more character.
            // For Maestro "M1" the offset is 3, so gateway "M1_D4" yields "D4", which blocks a
            // second gateway for drive "D4".
            int GatewayCount = nodeMaestro.Target.Name.Length + 1;

            string driveName = node.Target.Name;

            foreach (TargetModel gateway in gateways)
            {
                if (driveName.Equals(gateway.Name.Substring(GatewayCount)))
                {
                    return false;
                }
            }
            return true;
        }


        public event EventHandler CanExecuteChanged;



        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return;
            }

            // Action is expected to be assigned before Execute runs, because this call does not
            // check it.
            this.Action.Execute(node.Target);

        }



        public IActionBaseExt<TargetModel> Action { get; set; }
    }
}
