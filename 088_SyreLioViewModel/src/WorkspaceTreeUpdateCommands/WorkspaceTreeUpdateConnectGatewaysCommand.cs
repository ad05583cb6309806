/*
 * Applies only to Maestro targets; all others are hidden. Enabled always follows the command's
 * CanExecute result, which is checked against the menu item's own Node.
 */
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateConnectGatewaysCommand : WorkspaceTreeUpdateTargetCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                if (_node.Target.IsMaestro())
                {
                    // Visibility usually follows canExecute. A disconnected CAN Maestro with more
                    // than one child stays visible even when the command cannot execute. For
                    // example, such a Maestro with two children and a false CanExecute is shown
                    // but disabled.
                    bool canExecute = _model.Command.CanExecute(_model.Node);
                    //CAN Maestro does not have "ConnectGateway" command
                    if (_node.Target.IsCanMaestro() && !_node.Target.Connected && _node.Children.Count > 1)
                        _model.ShowItem = true;
                    else
                        _model.ShowItem = canExecute;

                    _model.Enabled = canExecute;
                }
                else
                {
                    _model.ShowItem = false;
                }
            }
        }
    }
}
