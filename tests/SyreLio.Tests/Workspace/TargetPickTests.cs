using System.Linq;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Workspace.ViewModel;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    /// <summary>
    /// Targets picked in the workspace tree of the drive activity's current toolset: the tree's
    /// selection, its main tool's, tells the toolset's tools the targets of the picked nodes.
    /// </summary>
    public class TargetPickTests
    {
        [Fact]
        public void ANodePickedInTheWorkspaceTreeIsTheTargetOfTheToolsetsToolsUntilTheNextPick()
        {
            InOpenWorkspace((toolset, tree, drives) =>
            {
                // As the WPF tree's click does: the node's model is marked selected.
                tree.GetTreeNode(drives[0]).Selected = true;
                Assert.NotEmpty(toolset.Tools);
                Assert.All(toolset.Tools, tool => Assert.Same(drives[0], tool.SelectedTarget));

                tree.GetTreeNode(drives[1]).Selected = true;
                Assert.All(toolset.Tools, tool => Assert.Same(drives[1], tool.SelectedTarget));
            });
        }

        /// <summary>
        /// The drive multi-axes motion tool, whose tree picks several drives, put in the first panel of
        /// the drive activity's motion toolset as the Views tab puts it, and the toolset made active as
        /// the activity makes it when it becomes current (the ribbon's answer to these changes of the
        /// current toolset needs WPF).
        /// </summary>
        [Fact]
        public void EachNodePickedInAMultiSelectTreeJoinsTheToolsSelectedTargets()
        {
            InOpenWorkspace((tuning, tree, drives) =>
            {
                var motion = MainModel.Instance.CurrentActivity.GetToolsets().Single(t => t.Name == "Motion");
                motion.AssignTool(ToolModelFactory.Instance.GetToolModel("DriveMultiAxesMotionToolModel"), 0);
                motion.Activate();
                try
                {
                    var tool = (DriveMultiAxesMotionToolModel)motion.MainTool;
                    TreeNodeModel first = tree.GetTreeNode(drives[0]), second = tree.GetTreeNode(drives[1]);

                    // As the tree passes on its selected nodes, with the one picked last.
                    tree.ApplySelection(new[] { first }, first);
                    tree.ApplySelection(new[] { first, second }, second);

                    Assert.Equal(drives, tool.SelectedTargets);
                    Assert.Equal(new[] { "Drive01", "Drive02" }, tool.AxesList.Skip(1).Select(a => a.Name));
                }
                finally
                {
                    motion.Deactivate();
                    motion.ResetPerspective();
                }
            });
        }

        /// <summary>
        /// Two drives of the stand-in in a workspace opened as the start opens one, with the drive
        /// activity's toolset current (Tools/StandInDrive) and its workspace tree.
        /// </summary>
        static void InOpenWorkspace(System.Action<IToolsetModel, WorkspaceTreeModel, SingleAxisTargetModel[]> job)
        {
            Definitions.Load();
            string folder = StandInController.Folder("target-pick");
            try
            {
                StandInController.Open(folder);
                StandInDrive.InWorkspace((toolset, drives) => job(toolset, (WorkspaceTreeModel)toolset.TreeModels[0], drives), "Drive01", "Drive02");
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
