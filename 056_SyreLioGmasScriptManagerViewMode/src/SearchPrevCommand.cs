/*
 * Drives the shared search in SearchBaseCommand backward, mirroring SearchNextCommand with a step
 * of -1 and -1 as the bound.
 */
namespace SyreLio.GmasScriptManager.ViewModel
{
    using System.Collections;

    using SyreLio.GmasScriptManager.ViewModel.CommandTree;

    public class SearchPrevCommand : SearchBaseCommand
    {
        #region Protected Methods

        protected override CommandTreeNodeModel GetFirstMatchRow(IList children)
        {
            // Starts at the last index, children.Count - 1. With no children that is -1, the same
            // as the bound.
            return this.GetFirstMatchRow(children, children.Count - 1, -1, -1);
        }

        protected override CommandTreeNodeModel GetNextRow(IList children, CommandTreeNodeModel parentItem, CommandTreeNodeModel selectedItem)
        {
            return this.GetNextRow(children, parentItem, selectedItem, -1, -1);
        }

        #endregion
    }
}
