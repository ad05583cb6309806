/*
 * Search logic shared by the command tree search commands, which subclasses specialize through
 * GetFirstMatchRow and GetNextRow. Execute takes the model from its parameter and starts from the
 * selected node. It selects the next match, or the first match when nothing is selected, and sets
 * IsTextFound. Only leaf nodes are matched, while nodes with children are descended into. The
 * ranged helpers walk a children list by a signed step, and they expand the ancestors of a found
 * node so it becomes visible.
 */
namespace SyreLio.GmasScriptManager.ViewModel
{
    using System;
    using System.Collections;
    using System.Windows.Input;
    using SyreLio.GmasScriptManager.ViewModel.CommandTree;
    using SyreLio.Controls.ViewModel;

    public abstract class SearchBaseCommand : ICommand
    {
        protected abstract CommandTreeNodeModel GetFirstMatchRow(IList children);

        protected abstract CommandTreeNodeModel GetNextRow(IList children, CommandTreeNodeModel parentItem, CommandTreeNodeModel selectedItem);

        #region ICommand Members

        public CommandTreeModel Model { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Model is reassigned from the parameter on every call, and the helpers below read it.
            Model = parameter as CommandTreeModel;
            Model.IsTextFound = false;
            var node = Model.GetSelectedNode();
            CommandTreeNodeModel result = null;

            // Nothing selected, select the first match
            if (node == null)
            {
                result = GetFirstMatchRow(Model.RootNodes);
            }
            else
            {
                result = Search(node);
            }

            if (result != null)
            {
                result.IsSelected = true;
                Model.IsTextFound = true;
            }
        }

        protected virtual CommandTreeNodeModel Search(CommandTreeNodeModel selected)
        {
            // The old selection is cleared first. If no node matches anywhere, the tree is left
            // with nothing selected and IsTextFound false.
            selected.IsSelected = false;

            // Find next match
            CommandTreeNodeModel result = GetNextRow(Model.RootNodes, null, selected);
            if (result != null)
            {
                return result;
            }
            else
            {
                // Didn't find any new match, return the first match
                return GetFirstMatchRow(Model.RootNodes);
            }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Climbs until it reaches the ancestor whose Parent is root, or the top-level ancestor
        /// when root is null. A node directly under root returns itself.
        /// </summary>
        private CommandTreeNodeModel GetParentNode(TreeNodeViewModel node, CommandTreeNodeModel root)
        {
            // don't include the root node
            if (node.Parent == null)
            {
                return node as CommandTreeNodeModel;
            }

            if (node.Parent == root)
            {
                return node as CommandTreeNodeModel;
            }

            return GetParentNode(node.Parent, root);
        }

        private void Expand(TreeNodeViewModel node)
        {
            if (node != null)
            {
                // Ancestors are expanded before the node, and the recursion stops at the first
                // ancestor that is already expanded, so the whole path down is open.
                if (node.Parent != null && !node.Parent.IsExpanded)
                {
                    this.Expand(node.Parent);
                }

                node.IsExpanded = true;
            }
        }

        protected bool IsMatch(CommandTreeNodeModel row)
        {
            // Null or empty SearchText never matches. Otherwise a Name that contains the text in
            // any letter case matches, so "move" matches "MoveAbsolute".
            return (Model != null
                   && !string.IsNullOrEmpty(Model.SearchText)
                   && row.Name.IndexOf(Model.SearchText, StringComparison.CurrentCultureIgnoreCase) != -1);
        }

        protected bool IsHeader(CommandTreeNodeModel row)
        {
            return row.Children != null && row.Children.Count > 0;
        }

        #endregion

        protected CommandTreeNodeModel GetFirstMatchRow(IList children, int from, int to, int factor)
        {
            // The loop stops when i equals to, so to is exclusive. From 0 to Count with factor 1
            // scans forward, and from Count-1 to -1 with factor -1 scans backward.
            for (int i = from; i != to; i += factor)
            {
                var item = children[i] as CommandTreeNodeModel;
                if (item != null)
                {
                    var list = item.Children;
                    if (list != null && list.Count > 0)
                    {
                        var result = GetFirstMatchRow(list);
                        if (result != null)
                        {
                            // Nodes with children are never matched themselves. A match found
                            // inside one is returned after its parent chain has been opened.
                            Expand(result.Parent);
                            return result;
                        }
                    }
                    else if (IsMatch(item))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <param name="factor">Next or Prev</param>
        protected CommandTreeNodeModel GetNextRow(IList children, CommandTreeNodeModel rootItem, CommandTreeNodeModel selectedItem, int factor, int to)
        {
            int i = 0;

            // The search first continues inside the selected node's top branch under rootItem, and
            // only then moves on among that branch's siblings.
            if (rootItem != selectedItem)
            {
                // find the parent and get the siblings
                var parent = GetParentNode(selectedItem, rootItem);
                if (IsHeader(parent))
                {
                    var sibling = GetNextRow(parent.Children, parent, selectedItem);
                    if (sibling != null)
                    {
                        Expand(sibling.Parent);
                        return sibling;
                    }
                }

                // Scanning resumes after the branch's position: with the branch at index 2, factor
                // 1 and to 5, indices 3 and 4 are scanned. When rootItem equals selectedItem, i
                // stays 0.
                i = children.IndexOf(parent);
            }

            return GetFirstMatchRow(children, i + factor, to, factor);
        }
    }
}
