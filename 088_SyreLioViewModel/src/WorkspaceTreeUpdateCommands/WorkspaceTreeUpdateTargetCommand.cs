/*
 * A visible item stays shown only if the node has a target. The drive, connect and disconnect
 * commands build their checks on this result.
 */
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateTargetCommand : WorkspaceTreeUpdateCommandBase
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {                
                _model.ShowItem = HasTarget;             
            }
        }
    }
}
