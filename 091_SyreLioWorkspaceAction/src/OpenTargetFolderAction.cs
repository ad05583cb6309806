/*
 * Opens, in the system shell, the folder that belongs to a selected workspace tree node. The
 * folder is the directory of the workspace's saved path, extended with Targets\<target name> when
 * the node carries a target. A missing node, an unsaved workspace or a shell failure each end in
 * an error panel rather than an exception.
 */
using System.IO;
using Common.Logging;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Main.Model;
using SyreLio.Core.Base.Elements;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using SyreLio.Core.UI;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Workspace.Action.Properties;


namespace SyreLio.Workspace.Action
{
    public class OpenTargetFolderAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(OpenTargetFolderAction));

        public void Execute(object parameter)
        {
            string tmpPath = MainModel.GetInstance().Workspace.Path;
            string rootPath = String.IsNullOrEmpty(tmpPath) ? null : Path.GetDirectoryName(tmpPath);

            WorkspaceTreeNodeModel tnode = parameter as WorkspaceTreeNodeModel;
            if (tnode == null)
            {
                MessagePanel.ShowErrorMessagePanel(Resources.FailedToOpenFolder, Resources.FailedToOpenFolder, MessageBoxButtons.OK);
                return;
            }

            // Nodes without a target open the workspace directory itself.
            if (tnode.Target != null && rootPath != null)
            {
                rootPath = Path.Combine(rootPath, "Targets");
                rootPath = Path.Combine(rootPath, tnode.Target.Name);
            }

            // A workspace without a saved path has no folder, for the workspace and its targets.
            if (rootPath == null)
            {
                // rootPath is null on this branch, so the message is just the FolderNotFound text.
                string message = Resources.FolderNotFound + rootPath;
                MessagePanel.ShowErrorMessagePanel(Resources.FailedToOpenFolder, message, MessageBoxButtons.OK);
                return;
            }
            try
            {
                // The directory is not checked before Process.Start, so a folder that does not
                // exist surfaces as the exception caught below.
                Process.Start(rootPath);
            }
            catch (Exception ex)
            {
                MessagePanel.ShowErrorMessagePanel(Resources.FailedToOpenFolder, ex.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// This overload does nothing, because the folder can only be resolved from a tree node.
        /// </summary>
        public void Execute()
        {
            return;
        }
    }
}
