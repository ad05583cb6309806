using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model.SolutionTree;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The solution's link to the tree that shows it.
    /// </summary>
    public partial class SolutionModel
    {
        private SolutionTreeModel _treeModel;

        /// <summary>
        /// Called by the solution tree after each rebuild.
        /// </summary>
        public void SetTreeModel(SolutionTreeModel treeModel)
        {
            _treeModel = treeModel;
        }

        /// <summary>
        /// The tree node of the project (matched by name and ID like the tree does), or null when
        /// there is no tree, no project or no such node.
        /// </summary>
        public TreeNodeModel GetTreeNode(DriveProjectModel project)
        {
            if (_treeModel == null || _treeModel.Root == null || _treeModel.Root.Children == null || project == null)
                return null;
            foreach (TreeNodeModel node in _treeModel.Root.Children)
            {
                SolutionTreeNodeModel solutionNode = node as SolutionTreeNodeModel;
                if (solutionNode != null && solutionNode.Model != null &&
                    solutionNode.Model.ProjectName == project.ProjectName && solutionNode.Model.ProjectID == project.ProjectID)
                    return solutionNode;
            }
            return null;
        }
    }
}
