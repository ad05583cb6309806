/*
 * Restricts the item to drive and Maestro targets. It is shown only while the target is
 * disconnected and enabled only when IsTargetOffline is false.
 */
using SyreLio.Target.Model;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateConnectDriveCommand : WorkspaceTreeUpdateTargetCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                // For example, a disconnected DriveNG with Offline communication is shown but
                // disabled, a connected one is hidden, and a target of any unlisted type is always
                // hidden.
                if (_node.Target.TargetType == TargetType.DriveSimpleIQ || _node.Target.TargetType == TargetType.DriveNG ||
                    _node.Target.TargetType == TargetType.DriveNGGMASHost || _node.Target.TargetType == TargetType.DriveSimpleIQGMASHost
                    || _node.Target.IsMaestro())
                {
                    _model.ShowItem = !IsTargetConnected;
                    _model.Enabled = !(IsTargetOffline);
                }
                else
                {
                    _model.ShowItem = false;
                }
            }
        }
    }
}
