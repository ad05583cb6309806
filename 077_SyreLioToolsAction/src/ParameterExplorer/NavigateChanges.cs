/*
 * Base class for tree navigation actions that move the selection to the next or previous row
 * meeting a condition. Execute starts from the selected tree row. With no selection it searches
 * all data from the start of the subclass's direction; otherwise it looks past the selected row
 * and wraps to the first match when nothing follows. Subclasses fix the direction by implementing
 * the two abstract hooks with the protected index-range overloads, and IsMatch decides what
 * counts, defaulting to rows flagged different. Headers containing a match are loaded through
 * FillExpandedRows and expanded so the match is reachable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.ParametersExplorer;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    public abstract class NavigateChanges
    {
        /// <summary>
        /// Direction hooks: implementations call the protected overloads with their own start
        /// index, end index and step, and the recursive calls go back through these hooks.
        /// </summary>
        protected abstract IChildrenContainer GetFirstDifferentRow(IList children);
        protected abstract IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, TreeNode selectedItem);

        /// <summary>
        /// Set at each Execute and read later by Expand and by IsMatch overrides during the same
        /// search.
        /// </summary>
        public ParametersExplorerModel ToolModel { get; set; }

        public virtual void Execute(ParametersExplorerModel param)
        {
            ToolModel = param;
            TreeNode item = param.SelectedModel.SelectedRow;
            IChildrenContainer childToSelect;
            if (item == null)
            {
                childToSelect = GetFirstDifferentRow(param.SelectedModel.Data);
            }
            else
            {
                // The top-level call passes null as the parent, so the search first locates the
                // selected row's ancestor among the top-level Data items; if nothing follows, the
                // search wraps to the first match in direction order.
                childToSelect = GetNextRow(param.SelectedModel.Data, null, param.SelectedModel.SelectedRow);
                if (childToSelect == null)
                    childToSelect = GetFirstDifferentRow(param.SelectedModel.Data);
            }
            
            // When no row matches anywhere, null is assigned as the selected item.
            param.SelectedModel.SelectedItem = childToSelect;
        }

        /// <summary>
        /// Scans children from index from toward to, which is excluded, stepping by mone. It
        /// returns the first matching TargetRow at this level or the first match inside an item's
        /// subtree. Example: three children forward gives from=0, to=3, mone=1 and visits 0,1,2;
        /// backward gives from=2, to=-1, mone=-1 and visits 2,1,0.
        /// </summary>
        protected IChildrenContainer GetFirstDifferentRow(IList children, int from, int to, int mone)
        {
            for (int i = from; i != to; i += mone)
            {
                IChildrenContainer tmp = children[i] as IChildrenContainer;

                TargetRow targetRow = tmp as TargetRow;
                if (targetRow != null && IsMatch(targetRow))
                    return targetRow;

                // Every entry is read as an IChildrenContainer, and nested lists are searched
                // through the abstract hook, so they are scanned in the same direction.
                IList innerChildren = tmp.Children;
                if (innerChildren != null)
                {
                    IChildrenContainer row = GetFirstDifferentRow(tmp.Children);
                    TargetRow targetRwoOfTmp = row as TargetRow;
                    // Expand runs only after a nested match is found, so only headers on the way
                    // to the chosen row are loaded and opened; a header that cannot load makes the
                    // scan move on to the next sibling.
                    if (row != null && (!(tmp is ParametersExplorerHeader) || Expand(tmp as ParametersExplorerHeader)) && targetRwoOfTmp != null && IsMatch(targetRwoOfTmp))
                    {
                        return row;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Loads a header's rows on demand through FillExpandedRows, which is given the header
        /// through CurrentFillingHeader, so that property is set before the call. The header is
        /// expanded, and true returned, only if Loaded is set afterwards. An unloaded header needs
        /// the selected model to be a DriveParametersModel.
        /// </summary>
        private bool Expand(ParametersExplorerHeader item)
        {
            if (!item.Loaded)
            {
                var action = ActionsRepository.Instance.GetIAction(typeof(FillExpandedRows)) as FillExpandedRows;
                (this.ToolModel.SelectedModel as DriveParametersModel).CurrentFillingHeader = item;
                action.Execute(this.ToolModel);
            }
            if (item.Loaded)
            {
                item.IsExpanded = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default match is a target row flagged as different; SearchNextAction replaces this with
        /// a name search.
        /// </summary>
        public virtual bool IsMatch(TargetRow row)
        {
            return row.IsDifferent;
        }

        /// <summary>
        /// Climbs Parent links from node and returns the ancestor whose parent's Tag is child, or
        /// the topmost node when no such parent exists; recursion depth equals the distance to that
        /// ancestor.
        /// </summary>
        private TreeNode GetRootNode(TreeNode node, IChildrenContainer child)
        {
            if (node.Parent == null)
            {
                return node;
            }
            else
            {
                if (node.Parent.Tag == child)
                {
                    return node;
                }
                else
                {
                    return GetRootNode(node.Parent, child);
                }

            }
        }

        /// <summary>
        /// Finds the next match after selectedItem within children, the child list of parentItem.
        /// If the selection lies below this level, its ancestor here is located and searched first
        /// by recursion. The scan then continues with the siblings after that ancestor in direction
        /// mone, up to to, which is excluded, searching each sibling's subtree too.
        /// </summary>
        protected IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, TreeNode selectedItem, int mone, int to)
        {
            int currentIndex = mone > 0 ? -1 : 0;
            // When the selected node itself lives at this level, the forward scan starts at index 0.
            // For the backward walk the start index is -1, which equals "to", so
            // nothing is scanned.
            if (parentItem != selectedItem.Tag)
            {
                // GetRootNode yields the selected node's ancestor directly under parentItem; its
                // Tag is the data item looked up in this list.
                currentIndex = children.IndexOf(GetRootNode(selectedItem, parentItem).Tag);
                IChildrenContainer rootChild = children[currentIndex] as IChildrenContainer;
                if (rootChild.Children != null)
                {
                    IChildrenContainer row = GetNextRow(rootChild.Children, rootChild, selectedItem);
                    // A later match inside the ancestor's own subtree wins; if the ancestor is a
                    // header it must also load, expand and pass IsMatch, otherwise the sibling
                    // scan follows.
                    if (row != null)
                    {
                        ParametersExplorerHeader header = rootChild as ParametersExplorerHeader;
                        TargetRow targetRwoOfTmp = row as TargetRow;

                        if (header == null || (Expand(rootChild as ParametersExplorerHeader) && targetRwoOfTmp != null && IsMatch(targetRwoOfTmp)))
                        {
                            return row;
                        }
                    }
                }

            }
            // Steps past the ancestor so it is not visited again: with the ancestor at index 2 a
            // forward scan starts at 3 and a backward one at 1.
            currentIndex = currentIndex + mone;

            for (int i = currentIndex; i != to; i += mone)
            {
                TargetRow targetRow = children[i] as TargetRow;
                if (targetRow != null && IsMatch(targetRow))
                    return targetRow;

                // Each sibling must be an IChildrenContainer; its subtree is searched from its own
                // start, and a header holding the match must expand before the row is returned.
                IList innerChildren = (children[i] as IChildrenContainer).Children;
                if (innerChildren != null)
                {
                    IChildrenContainer row = GetFirstDifferentRow(innerChildren);
                    if (row != null)
                    {
                        TargetRow targetRwoOfTmp = row as TargetRow;
                        ParametersExplorerHeader header = children[i] as ParametersExplorerHeader;
                        if ((header == null || Expand(header)) && targetRwoOfTmp != null && IsMatch(targetRwoOfTmp))
                        {
                            return row;
                        }
                    }
                }
            }
            return null;
        }

    }
}
