/*
 * Runs a workspace tree context menu item's Command or Action against the clicked node. For a
 * WorkspaceTreeNodeModel node, a Command takes precedence over an Action, and an Action can
 * receive the node's target. For any other non-null node, the target is found in the current
 * workspace by the node's Text and wrapped in a new node model, and only a Command is run.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Main.Model;

namespace SyreLio.View.Model.WorkspaceTree
{
    public class WorkspaceTreeMenuItemModel : TreeContextMenuItemModel
    {
        protected override void ExecuteItemAction()
        {
            if (Command != null || Action != null)
            {
                if (Node != null && Node is WorkspaceTreeNodeModel)
                {
                    TargetModel tModel = ((WorkspaceTreeNodeModel)Node).Target;

                    // Returning here ensures an item that has both a Command and an Action runs
                    // only the Command.
                    if (Command != null)
                    {
                        Command.Execute(Node);
                        return;
                    }

                    if ((Action is IActionBaseExt<TargetModel>) && (tModel != null))
                    {
                       ((IActionBaseExt<TargetModel>)Action).Execute(tModel);
                    }
                    else
                    {
                        // Action is non-null here, because the outer check passed while Command
                        // was null.
                        Action.Execute();
                    }
                }
                else
                {
                    if (Node != null)
                    {
                        WorkspaceModel workspace = MainModel.Instance.Workspace;
                        // A temporary node model is built so the Command receives a target-bearing
                        // parameter even though the clicked node is of another type; any Action is
                        // ignored in this branch.
                        WorkspaceTreeNodeModel wtnode = new WorkspaceTreeNodeModel();
                        wtnode.Target = workspace.Targets.GetTarget(Node.Text);

                        if (Command != null)
                        {
                            Command.Execute(wtnode);
                            return;
                        }
                    }
                }
            }
        }
    }
}
