/*
 * Backward search for the parameters explorer, built on the NavigateChanges walk: it passes the
 * last child index and -1 arguments to the base helpers and matches rows whose name contains the
 * model's search text.
 */
#region Using Directives

using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System;
using System.Collections;

#endregion Using Directives

namespace SyreLio.Tools.Action.ParameterExplorer
{
	public class SearchPrevAction : NavigateChanges, IActionBaseExt<ParametersExplorerModel>
	{
		public override void Execute(ParametersExplorerModel param)
		{
			// Without search text nothing can match, so the base navigation is skipped.
			if (string.IsNullOrEmpty(param.SearchText))
			{
				return;
			}

			base.Execute(param);
		}

		protected override IChildrenContainer GetFirstDifferentRow(IList children)
		{
			// Starts from children.Count - 1, which is -1 for an empty list.
			return GetFirstDifferentRow(children, children.Count - 1, -1, -1);
		}

		protected override IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, Core.UI.WPF.TreeGrid.Tree.TreeNode selectedItem)
		{
			return GetNextRow(children, parentItem, selectedItem, -1, -1);
		}

		public override bool IsMatch(TargetRow row)
		{
			// ToolModel and SearchText must both be set; the match is a current-culture,
			// case-insensitive substring test, so "gain" matches "VelocityGain".
			return ToolModel != null &&
				   ToolModel.SearchText != null &&
				   !(row.Name.IndexOf(ToolModel.SearchText, StringComparison.CurrentCultureIgnoreCase) == -1);
		}

		public void Execute()
		{
		}
    }
}
