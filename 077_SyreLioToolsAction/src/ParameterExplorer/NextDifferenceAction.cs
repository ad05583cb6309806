/*
 * Defines the previous-difference and next-difference navigation actions on top of
 * NavigateChanges; the two differ only in scan direction. Both refuse to run while a single-axis
 * target's up-to-date parameter container is not fully loaded, and then they show the
 * UploadSnapshot error message. Otherwise they let the base class move the selection to the
 * neighbouring row flagged different, wrapping around at the ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.ParametersExplorer;
using SyreLio.Tools.Model;
using SyreLio.ErrorProcessing;


namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)SearchNextPrevDiffActionEnum.PrevDiffAction, 
        Name = "Prev Diff", 
        Description = "Prev Diff", 
        Type = typeof(ParametersExplorerModel),
        Category = ActionCategory.ParametersDifferences,
        Order = 1,
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "Prev.png")]
    public class PrevDifferentAction : NavigateChanges, IActionBaseExt<ParametersExplorerModel>
    {

        /// <summary>
        /// The load check applies only when the selected target is a SingleAxisTargetModel; any
        /// other target goes straight to the search.
        /// </summary>
        public override void Execute(ParametersExplorerModel param)
        {
            var targuetModel = param.SelectedTarget as SingleAxisTargetModel;
            if (targuetModel != null && !targuetModel.UpToDateParamsContainer.AllLoaded)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, false, "UploadSnapshot");
                return;
            }
            base.Execute(param);            
        }

        protected override IChildrenContainer GetFirstDifferentRow(IList children)
        {
            // Backward range runs from the last index down to -1, which is excluded, with step -1;
            // four children give indices 3,2,1,0, and an empty list gives -1 to -1, so nothing is
            // scanned.
            return GetFirstDifferentRow(children, children.Count - 1, -1, -1);
        }

        protected override IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, TreeNode selectedItem)
        {
            // For the backward walk both the end bound and the step are -1, so the bound does not
            // depend on the list size.
            return GetNextRow(children, parentItem, selectedItem, -1, -1);
        }

        public void Execute()
        {
        }
    }

    /// <summary>
    /// This action add for preserver after or before item that it`s different
    /// </summary>
    [Action(Id = (int)SearchNextPrevDiffActionEnum.NextDiffAction,
        Name = "Next Diff", 
        Description = "Next Diff", 
        Type = typeof(ParametersExplorerModel),
        Category = ActionCategory.ParametersDifferences,
        Order = 2,
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "Next.png")]
    public class NextDifferenceAction : NavigateChanges, IActionBaseExt<ParametersExplorerModel>
    {
        /// <summary>
        /// Same guard as the previous-difference action: navigation waits until every parameter of
        /// a single-axis target is loaded.
        /// </summary>
        public override void Execute(ParametersExplorerModel param)
        {
            var targuetModel = param.SelectedTarget as SingleAxisTargetModel;
            if (targuetModel != null && !targuetModel.UpToDateParamsContainer.AllLoaded)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, false, "UploadSnapshot");
                return;
            }
            base.Execute(param);            
        }

        protected override IChildrenContainer GetFirstDifferentRow(IList children)
        {
            // Forward range covers indices 0 up to Count, which is excluded, with step 1.
            return GetFirstDifferentRow(children, 0, children.Count, 1);
        }

        protected override IChildrenContainer GetNextRow(IList children, IChildrenContainer parentItem, TreeNode selectedItem)
        {
            // Count is read from the list at this level, so each nested call recomputes its own
            // end bound.
            return GetNextRow(children, parentItem, selectedItem, 1, children.Count);
        }

        public void Execute()
        {
        }
    }
}
