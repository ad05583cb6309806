using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    /// <summary>
    /// Saves the open workspace to its file. A failed save leaves the workspace marked as changed,
    /// with the reason in LastSaveError.
    /// </summary>
    public class SaveWorkspaceAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SaveWorkspaceAction));

        public void Execute()
        {
            WorkspaceModel workspace = MainModel.Instance.Workspace;
            if (workspace == null)
            {
                return;
            }
            if (!workspace.Save())
            {
                log.Error("Can not save the workspace " + workspace.Path + ": " + workspace.LastSaveError);
            }
        }
    }
}
