using System;
using System.Linq;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.ToolContainer;
using SyreLio.Core.UI.Tree;
using SyreLio.Perspectives.Action;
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
        /// The status monitor put in the third panel from the Views tab, after its layout button gave
        /// the current toolset three panels: the second stays empty.
        /// </summary>
        [Fact]
        public void APickSetsTheTargetOfEveryToolShownPastAnEmptyPanel()
        {
            InDomainOfItsOwn(() => InOpenWorkspace((toolset, tree, drives) =>
            {
                ((SetLayoutAction)ActionsRepository.Instance.GetIAction(typeof(SetLayoutAction))).Execute(ToolLayout.TripleHorizontalSplittedBottom);
                ((AssignToolAction)ActionsRepository.Instance.GetIAction(typeof(AssignToolAction))).Execute(new AssignToolProperties("StatusMonitorToolModel", 2));
                tree.GetTreeNode(drives[0]).Selected = true;
                Assert.Null(toolset.Tools[1]);
                Assert.All(toolset.Tools.Where(t => t != null), tool => Assert.Same(drives[0], tool.SelectedTarget));
            }));
        }

        /// <summary>
        /// The drive multi-axes motion tool, whose tree picks several drives, put in the first panel of
        /// the current toolset by the Views tab's assignment.
        /// </summary>
        [Fact]
        public void EachNodePickedInAMultiSelectTreeJoinsTheToolsSelectedTargets()
        {
            InDomainOfItsOwn(() => InOpenWorkspace((toolset, tree, drives) =>
            {
                ((AssignToolAction)ActionsRepository.Instance.GetIAction(typeof(AssignToolAction))).Execute(new AssignToolProperties("DriveMultiAxesMotionToolModel", 0));
                var tool = (DriveMultiAxesMotionToolModel)toolset.MainTool;
                TreeNodeModel first = tree.GetTreeNode(drives[0]), second = tree.GetTreeNode(drives[1]);

                // As the tree passes on its selected nodes, with the one picked last.
                tree.ApplySelection(new[] { first }, first);
                tree.ApplySelection(new[] { first, second }, second);

                Assert.Equal(drives, tool.SelectedTargets);
                Assert.Equal(new[] { "Drive01", "Drive02" }, tool.AxesList.Skip(1).Select(a => a.Name));
            }));
        }

        /// <summary>
        /// A ribbon made in the tests' domain (the start test makes each defined object) follows the
        /// current toolset for as long as the domain lives, and the tools tab's removal of a panel needs
        /// WPF: a test that changes the current toolset's tools runs in a domain of its own.
        /// </summary>
        static void InDomainOfItsOwn(CrossAppDomainDelegate test)
        {
            var domain = AppDomain.CreateDomain("TargetPick", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(test);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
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
