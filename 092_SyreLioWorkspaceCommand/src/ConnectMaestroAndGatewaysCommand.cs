/*
 * Restricts ConnectDeviceCommand to Maestro targets. After running the inherited Action, Execute
 * also runs GatewaysAction for the same target when the target's ConnectWithGateway flag is false.
 */
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class ConnectMaestroAndGatewaysCommand : ConnectDeviceCommand
    {
        public override bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            return base.CanExecute(parameter) && node.Target.IsMaestro();
        }

        public override void Execute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return;
            }
            base.Execute(parameter);

            if (!node.Target.ConnectWithGateway)
            {
                // GatewaysAction runs only if it implements IActionBaseExt<TargetModel>; otherwise
                // it is skipped without error.
                if (GatewaysAction != null && GatewaysAction is IActionBaseExt < TargetModel>)
                {
                    (GatewaysAction as IActionBaseExt<TargetModel>).Execute(node.Target);
                }
            }
        }

        public IActionBase GatewaysAction { get; set; }
    }
}
