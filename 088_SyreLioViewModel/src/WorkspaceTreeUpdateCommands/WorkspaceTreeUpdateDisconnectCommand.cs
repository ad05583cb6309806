/*
 * After the target filter, the item stays visible only while the node's target is connected.
 */
namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateDisconnectCommand : WorkspaceTreeUpdateTargetCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.ShowItem = IsTargetConnected;
            }
        }
    }
}
