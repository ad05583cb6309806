/*
 * Copies the open workspace's path into the default-workspace setting, but leaves the setting
 * unchanged when that path is null or empty.
 */
using SyreLio.Controller.Action;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Action
{
    public class UseWorkspaceAsDefaultAction : IActionBase
    {
        public void Execute()
        {
            if (!string.IsNullOrEmpty(MainModel.Instance.Workspace.Path))
            {
                MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace =
                    MainModel.Instance.Workspace.Path;
            }
        }
    }
}
