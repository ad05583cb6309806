/*
 * Base for nodes of the drive programming tree that adds an abstract display name and a settable
 * link to the owning tree model, through which subclasses reach the tool model.
 */
#region

using SyreLio.Core.UI.Tree;

#endregion

namespace SyreLio.DriveProgramming.Model
{
    public abstract class DriveUPTreeNodeModel : TreeNodeModel
    {
        #region Private Properties

        private DriveUPTreeModel _treeModel;

        #endregion

        #region Public Properties

        public abstract string Name { get; }

        public DriveUPTreeModel TreeModel
        {
            get { return _treeModel; }
            set { _treeModel = value; }
        }

        #endregion
    }
}
