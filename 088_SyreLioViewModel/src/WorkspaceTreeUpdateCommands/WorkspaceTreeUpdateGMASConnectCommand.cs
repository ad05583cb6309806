/*
 * Visibility comes from the GMAS node filter; a visible item is enabled only while the node's
 * target is disconnected.
 */
using SyreLio.Target.Model;
namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateGMASConnectCommand : WorkspaceTreeUpdateGMASCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.Enabled = !(_node.Target.Connected);
            }
        }
    }
}
