/*
 * Two complementary commands, both starting from the Workspace node filter. They compare the open
 * workspace's path with the default workspace setting. On a visible Workspace node exactly one of
 * them stays shown: IsDefault when the paths match, IsNotDefault when they differ.
 */
using SyreLio.Main.Model;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateIsDefaultCommand : WorkspaceTreeUpdateWorkspaceNodeCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.ShowItem = (MainModel.Instance.Workspace.Path == MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace);
            }
        }
    }

    public class WorkspaceTreeUpdateIsNotDefaultCommand : WorkspaceTreeUpdateWorkspaceNodeCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.ShowItem = (MainModel.Instance.Workspace.Path != MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace);
            }
        }
    }
}
