/*
 * Moves the selection forward to the next row whose name contains the search text. It reuses the
 * NavigateChanges tree walk but matches on the name instead of the difference flag. An empty or
 * null search text stops before any search, and when no later row matches, the base class wraps to
 * the first match from the top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.ParametersExplorer;
using SyreLio.Tools.Model;


namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)SearchNextPrevDiffActionEnum.SearchNextAction,
        Name="Search Next",
        Description = "SearchNext",
        Type = typeof(ParametersExplorerModel),
        Category = ActionCategory.ParametersDifferences,
        Order = 4,
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "FindNext.png")]
    public class SearchNextAction : NavigateChanges, IActionBaseExt<ParametersExplorerModel>
    {
        public override void Execute(ParametersExplorerModel param)
        {
            if (string.IsNullOrEmpty(param.SearchText))
                return;
            base.Execute(param); 
        }

        protected override IChildrenContainer GetFirstDifferentRow(IList children)
        {
            // Forward only, with the same index range as the next-difference action: 0 up to
            // Count, which is excluded.
            return GetFirstDifferentRow(children, 0, children.Count, 1);
        }

        protected override IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, TreeNode selectedItem)
        {
            return GetNextRow(children, parentItem, selectedItem, 1, children.Count);
        }

        public override bool IsMatch(TargetRow row)
        {
            // Case-insensitive substring test under the current culture; for example, text vel
            // matches a row named MaxVelocity, and a null ToolModel or search text matches
            // nothing.
            return ToolModel != null && ToolModel.SearchText != null && !(row.Name.IndexOf(ToolModel.SearchText, StringComparison.CurrentCultureIgnoreCase) == -1);
        }

        public void Execute()
        {
        }
    }
}
