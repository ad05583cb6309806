/*
 * Tree model that carries one arbitrary content object and wraps its assignment in before and
 * after hooks for subclasses. It also handles node selection, per-node context-menu copying and
 * clearing the tree.
 */
using SyreLio.Controller.Action;
using SyreLio.GmasIEC61131Programming.Helper.Base;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class TreeModelWithContent : Core.UI.Tree.TreeModel, IContentOwner
    {
        private object content;

        /// <summary>
        /// A tree model that contains an object.
        /// </summary>
        public TreeModelWithContent()
        {
            AllowRightButtonSelection = true;
            AllowHighlightSelection = false;
            AllowDragDrop = true;
        }

        public RelayCommand<Core.UI.Tree.TreeNodeModel> UpdateContextMenuCommand { get; set; }

        /// <summary>
        /// Gives the node its own copy of ContextMenuList, so changes made through the node do not
        /// alter the model's list. Nothing happens with a null node or a null list.
        /// </summary>
        public override void UpdateContextMenuExecute(Core.UI.Tree.TreeNodeModel node)
        {
            if (node != null && ContextMenuList != null)
            {
                node.updatecontextMenuList(new System.Collections.Generic.List<Core.UI.ContextMenus.MenuItemModel>(ContextMenuList));
            }
        }

        /// <summary>
        /// Node's content.
        /// </summary>
        public object Content
        {
            get
            {
                return content;
            }
            // The before hook runs while the field still holds the old value, and the after hook
            // once it holds the new one. The change notification is raised last, even when the
            // same object is assigned again.
            set
            {
                object oldValue = content;
                BeforeContentUpdate(oldValue, value);
                content = value;
                AfterContentUpdate(oldValue, value);
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Called before node's content is changed.
        /// </summary>
        /// <param name="oldVal">Old content.</param>
        /// <param name="newVal">New content.</param>
        public virtual void BeforeContentUpdate(object oldVal, object newVal)
        {
        }

        /// <summary>
        /// Called after node's content is changed.
        /// </summary>
        /// <param name="oldVal">Old content.</param>
        /// <param name="newVal">New content.</param>
        public virtual void AfterContentUpdate(object oldVal, object newVal)
        {
        }

        /// <summary>
        /// A null node is ignored; otherwise its Selected and Marked flags are set before the
        /// selection model is told to select it.
        /// </summary>
        public void SelectNode(Core.UI.Tree.TreeNodeModel nodeModel, bool selected = true, bool marked = true)
        {
            if (nodeModel == null)
              {
                 return;
              }

            nodeModel.Selected = selected;
            nodeModel.Marked = marked;
            TreeSelectionModel.SelectItem(nodeModel, true, false);
        }

        public void ClearTree()
        {
            // Disposes the root node when there is one; a tree without a root is left untouched.
            if (_root == null)
                return;

            _root.Dispose();
        }
    }
}
