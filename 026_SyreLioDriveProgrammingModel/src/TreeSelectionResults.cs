/*
 * Reads the selected tree node and its parent and gives each one's name and node type. When the
 * node or parent is missing, it returns null or the enum's default value.
 */
using SyreLio.Core.UI.Tree;

namespace SyreLio.DriveProgramming.Model
{
    public class TreeSelectionResults
    {
        #region SGLoader

        public DriveUPTreeNodeModel NodeModel { get; set; }

        public string SelectedNodeName
        {
            get
            {
                return NodeModel != null ? NodeModel.Name : null;
            }
        }
        public TreeNodeType SelectedNodeType
        {
            get
            {
                return NodeModel != null ? NodeModel.NodeType : default(TreeNodeType);
            }
        }
        public string ParentNodeName
        {
            get
            {
                if (NodeModel != null)
                {
                    // A parent that is not a DriveUPTreeNodeModel makes this cast throw; a null
                    // parent stays null and leads to a null name.
                    var parentNode = (DriveUPTreeNodeModel)NodeModel.ParentNode;
                    if (parentNode != null)
                    {
                        return parentNode.Name;
                    }
                }
                return null;
            }
        }
        public TreeNodeType ParentNodeType
        {
            get
            {
                return NodeModel != null && NodeModel.ParentNode != null ? NodeModel.ParentNode.NodeType : default(TreeNodeType);
            }
        }

        #endregion
    }
}
