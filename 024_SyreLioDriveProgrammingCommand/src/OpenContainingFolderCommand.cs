/*
 * Opens Windows Explorer on the folder behind a right-clicked solution-tree node. For a project
 * item node the folder is the project's directory. For downloaded-program nodes it is the folder
 * of the parent project's active program. CanExecute admits only those three node types, and
 * OpenFolder does nothing when the folder does not exist.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Windows.Forms;
    using SyreLio.Core.UI.Tree;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.SolutionTree;
    using SyreLio.ErrorProcessing;
    using System.IO;
    using System.Diagnostics;

    public class OpenContainingFolderCommand : CommandImpl
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var editorModel = parameter as DriveUPtoolModel;
            DriveProjectModel project = null;
            // No default branch is needed because CanExecute has already rejected every other node
            // type.
            switch (editorModel.RightClickSelectionResults.SelectedNodeType)
            {
                case TreeNodeType.TreeNodeProjectItem:
                    // The node name doubles as the project name; an unknown name opens nothing.
                    project = editorModel.Solution.GetProjectByName(editorModel.RightClickSelectionResults.SelectedNodeName);
                    if (project != null)
                    {
                        OpenFolder(project.ProjectDirectory);
                    }
                    break;
                case TreeNodeType.TreeNodeDownloadedProg:
                case TreeNodeType.TreeNodeCurrentDownloadedProg:
                    // Program nodes sit under their project, so the parent node's name identifies
                    // the project.
                    project = editorModel.Solution.GetProjectByName(editorModel.RightClickSelectionResults.ParentNodeName);
                    if (project != null)
                    {
                        OpenFolder(System.IO.Path.GetDirectoryName(project.ActiveProgramPath));
                    }
                    break;
            }
        }

        private void OpenFolder(string folder)
        {
            // Directory.Exists returns false for null, empty or missing paths, so a project
            // without a resolvable folder launches nothing.
            if (!Directory.Exists(folder))
            {
                return;
            }
            // The folder is passed as explorer.exe's command-line argument.
            Process.Start("explorer.exe", folder);
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var editorModel = parameter as DriveUPtoolModel;

            if (editorModel == null)
            {
                return false;
            }

            // The command needs right-click results and one of the three node types handled in
            // Execute.
            if (editorModel.RightClickSelectionResults == null || (editorModel.RightClickSelectionResults.SelectedNodeType != TreeNodeType.TreeNodeProjectItem &&
                editorModel.RightClickSelectionResults.SelectedNodeType != TreeNodeType.TreeNodeDownloadedProg && editorModel.RightClickSelectionResults.SelectedNodeType != TreeNodeType.TreeNodeCurrentDownloadedProg))
            {
                return false;
            }

            return true;
        }
    }
}
