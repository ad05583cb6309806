/*
 * Shows the menu item only when the open workspace's path equals the default workspace in the file
 * location settings, the inverse of ShowIfDontUseAsDefault.
 */
using SyreLio.Main.Model;
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.HideShowFunctions
{
    public class ShowIfUseWorkspaceAsDefault : IShowFunction
    {
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            if (MainModel.Instance.Workspace.Path == MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace)
                return true;

            return false;
        }
    }
}
