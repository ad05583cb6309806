/*
 * Generic tree-node command. CanExecute matches the node's type against RelevantNodeType, and
 * Execute calls the injected Action, passing the node's target when the action accepts one.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class WorkspaceTreeNodeCommand : ICommand
    {
        public virtual bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;

            return node != null && node.NodeType == RelevantNodeType;
        }

        public event EventHandler CanExecuteChanged;
        public virtual void Execute(object parameter)
        {
            if (Action != null)
            {
                // An action that takes a TargetModel receives node.Target. If the parameter is not
                // a WorkspaceTreeNodeModel, execution falls through to the parameterless call. A
                // plain IActionBase always gets the parameterless Execute.
                if (Action is IActionBaseExt<TargetModel>)
                {
                    WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
                    if (node != null)
                    {
                        TargetModel target = node.Target;
                        (Action as IActionBaseExt<TargetModel>).Execute(target);
                        return;
                    }
                }
                Action.Execute();
            }
        }
        public IActionBase Action { get; set; }
        public TreeNodeType RelevantNodeType { get; set; }
    }
}
