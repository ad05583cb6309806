/*
 * Shows the menu item only while the open workspace's path differs from the default workspace
 * stored in the file location settings.
 */
using SyreLio.Main.Model;
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.HideShowFunctions
{
    public class ShowIfDontUseAsDefault : IShowFunction
    {
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            if (MainModel.Instance.Workspace.Path != MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace) return true;
            return false;
        }
    }
}
