/*
 * Drives the shared search in SearchBaseCommand forward. Both overrides pass a step of 1 with
 * children.Count as the bound, and SearchCurrentOrNextCommand first returns the selected node
 * itself when it matches.
 */
namespace SyreLio.GmasScriptManager.ViewModel
{
    using System.Collections;

    using SyreLio.GmasScriptManager.ViewModel.CommandTree;

    public class SearchNextCommand : SearchBaseCommand
    {
        #region Protected Methods

        protected override CommandTreeNodeModel GetFirstMatchRow(IList children)
        {
            // Starts at index 0, so the first child is checked first.
            return this.GetFirstMatchRow(children, 0, children.Count, 1);
        }

        protected override CommandTreeNodeModel GetNextRow(IList children, CommandTreeNodeModel parentItem, CommandTreeNodeModel selectedItem)
        {
            return this.GetNextRow(children, parentItem, selectedItem, 1, children.Count);
        }

        #endregion
    }
    public class SearchCurrentOrNextCommand : SearchNextCommand
    {
        protected override CommandTreeNodeModel Search(CommandTreeNodeModel selected)
        {
            // A matching header is not returned here; it goes to the inherited search instead.
            if (!this.IsHeader(selected) && this.IsMatch(selected))
            {
                return selected;
            }

            return base.Search(selected);
        }
    }
}
