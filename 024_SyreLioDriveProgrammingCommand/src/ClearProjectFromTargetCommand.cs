/*
 * Unlinks the project from the target chosen by right-click in a tree, unless a debug session is
 * running on that target. CanExecute allows the action only when the selection is a target node
 * whose relationship model holds a project, and the debugger is not running against the
 * context-menu target. Execute calls CanExecute first and checks the node type again. It shows a
 * warning instead of unlinking when the active target has the selected name and is the one being
 * debugged.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.Tree;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.ErrorProcessing;
    using SyreLio.Target.Model;

    public class ClearProjectFromTargetCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            if (model.RightClickSelectionResults == null || model.RightClickSelectionResults.SelectedNodeType != TreeNodeType.Target)
            {
                return;
            }

            // The warning needs all four conditions: an active target exists, its name equals the
            // selected node name, the debugger is running, and the debug model's target is that
            // same active target object; otherwise the unlink goes ahead.
            if (model.ActiveTarget != null && 
                model.ActiveTarget.Name == model.RightClickSelectionResults.SelectedNodeName && 
                model.DebugModel.Debugger.IsRunning && 
                model.DebugModel.Target == model.ActiveTarget)
            {
                // The message is given by the key "projectUnableClear", with the selected node
                // name as its only argument.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "projectUnableClear", new string[] { model.RightClickSelectionResults.SelectedNodeName });
                return;
            }
            
            // The unlink is keyed by target name, the same name CanExecute used to find the
            // relationship model.
            model.UserProgramModel.UnlinkProjectFromTarget(model.RightClickSelectionResults.SelectedNodeName);
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            if (model != null && model.RightClickSelectionResults != null)
            {
                // The context-menu target model is fetched before the node type is checked; it is
                // used only in the debugger test further down.
                TargetModel targetModel = DriveProgrammingUtils.GetContextMenuTargetModel(model);
                if (model.RightClickSelectionResults.SelectedNodeType != TreeNodeType.Target)
                {
                    return false;
                }

                // The relationship is looked up by the selected node's name; with no relationship,
                // or one without a project, there is nothing to clear.
                DriveProjectRelationshipModel drvRelationModel = model.UserProgramModel.GetModelByTargetName(model.RightClickSelectionResults.SelectedNodeName);
                if (drvRelationModel == null || drvRelationModel.Project == null)
                {
                    return false;
                }

                // The debug target is compared by reference with the context-menu target; when
                // that target model is null the test is skipped and clearing is allowed.
                if (model != null && targetModel != null && model.DebugModel.Debugger.IsRunning && model.DebugModel.Target == targetModel)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
