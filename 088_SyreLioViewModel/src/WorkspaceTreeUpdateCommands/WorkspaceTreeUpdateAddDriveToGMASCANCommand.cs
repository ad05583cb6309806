/*
 * Starting from the GMAS node filter, the item stays visible only for a CAN Maestro target and is
 * enabled only while that target is disconnected.
 */
namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateAddDriveToGMASCANCommand : WorkspaceTreeUpdateGMASCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.ShowItem = _node.Target.IsCanMaestro();
                if (_model.ShowItem) _model.Enabled = !(_node.Target.Connected);
            }
        }
    }
}
