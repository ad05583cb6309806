using SyreLio.Target.Model;

using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// Static helpers that search the workspace tree for Maestro target nodes.
    /// </summary>
    public class WorkspaceCommandUtils
    {
        /// <summary>
        /// Returns the name of the parent (if exists) Maestro of the given node.
        /// In case the given node is not a child of Maestro (or is not a Maestro)
        /// an empty string will be returned.
        /// </summary>
        /// <param name="nodeModel">The node for which the parent Maestro name will be searched.</param>
        /// <returns>The name of the parent  (if exists) Maestro of the given node (including the given node).
        /// An empty string otherwise.
        /// </returns>
        public static string GetParentGmasName(WorkspaceTreeNodeModel nodeModel)
        {
            if (nodeModel != null)
            {
                // Chain and Server nodes are checked on their parent node, which carries the
                // Maestro target; other nodes are checked on themselves.
                if (nodeModel.NodeType == Core.UI.Tree.TreeNodeType.EtherCATNetwork || nodeModel.NodeType == Core.UI.Tree.TreeNodeType.CANNetwork)
                {
                    if (nodeModel.ParentNode != null)
                    {
                        // A parent that is not a WorkspaceTreeNodeModel becomes null after the
                        // cast and is passed on as null to GetGmasName.
                        return GetGmasName(nodeModel.ParentNode as WorkspaceTreeNodeModel);
                    }
                }

                return GetGmasName(nodeModel);
            }

            return string.Empty;
        }

        /// <summary>
        /// The node must not be null; it is dereferenced without a check.
        /// </summary>
        public static string GetGmasName(WorkspaceTreeNodeModel node)
        {
            if ((node.Target != null) && node.Target.IsMaestro())
            {
                return node.Target.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a boolean value indicating if the node is a connectable target.
        /// </summary>
        /// <param name="node">The node we want to check if it is a connectable target.</param>
        /// <returns><code>True</code> if the node is a connectable target, otherwise <code>False</code>.</returns>
        public static bool IsTargetConnectable(WorkspaceTreeNodeModel node)
        {
            if (node == null)
            {
                return false;
            }

            TargetModel target = node.Target;
            if (target == null)
            {
                return false;
            }

            // Only the listed target types count as connectable; any type added later returns
            // false unless it is added here.
            switch (target.TargetType)
            {
                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                case TargetType.DriveNG:
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveSimpleIQGMASHost:
                    return true;

                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Walks up the tree from the parent, so a Gmas node never returns itself. It returns null
        /// when the root is reached with no Gmas node found.
        /// </summary>
        public static WorkspaceTreeNodeModel GetParentGmasNode(WorkspaceTreeNodeModel treeNode)
        {
            if (treeNode == null)
            {
                return null;
            }

            WorkspaceTreeNodeModel parentNode = treeNode.ParentNode as WorkspaceTreeNodeModel;
            if (parentNode == null)
            {
                return null;
            }

            if (parentNode.NodeType == Core.UI.Tree.TreeNodeType.GMAS)
            {
                return parentNode;
            }

            return GetParentGmasNode(parentNode);
        }
    }
}
