using System;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.Activity.Action;
using SyreLio.Activity.Action.Toolset;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.ViewModel;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    /// <summary>
    /// A right-click on a node of the workspace tree of the system configuration toolset: the tree's
    /// menu comes from the definitions through the toolset, and each item runs as the menu runs it.
    /// </summary>
    public class WorkspaceTreeContextMenuTests
    {
        [Fact]
        public void TheMenuOfTheWorkspaceAControllerAndItsDriveRunsTheirJobsOnTheRightClickedNode()
        {
            Definitions.Load();
            string folder = StandInController.Folder("tree-menu");
            try
            {
                var workspace = MainModel.Instance.Workspace;
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                ActionsRepository.Instance.GetIAction(typeof(CreateGmasCANTargetAction)).Execute();
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(workspace.Targets.Single().Name);
                // Opened as the start opens the workspace the settings name.
                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
                workspace.RemoveAllTargets();
                workspace.PathToLoad = workspace.Path;
                ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();
                var controller = workspace.Targets.OfType<MaestroTargetModel>().Single();
                var drive = workspace.Targets.OfType<GMASNetworkTargetModel>().Single();
                StandInController.Reach(controller);

                var tree = Tree();
                WorkspaceTreeNodeModel controllerNode = tree.GetTreeNode(controller), driveNode = tree.GetTreeNode(drive);
                Func<WorkspaceTreeNodeModel, string[]> rightClick = node =>
                {
                    tree.UpdateContextMenuCommand.Execute(node);
                    return node.ContextMenuList.Select(i => i.Name).ToArray();
                };
                Func<WorkspaceTreeNodeModel, string, MenuItemModel> item = (node, name) => node.ContextMenuList.Single(i => i.Name == name);

                // The opened workspace became the default; its node's item stops that.
                Assert.Contains("SystemConfig_DontUseWorkspaceAsDefault", rightClick((WorkspaceTreeNodeModel)tree.Root));
                item((WorkspaceTreeNodeModel)tree.Root, "SystemConfig_DontUseWorkspaceAsDefault").MenuItemCommand.Execute(null);
                Assert.Null(MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace);
                Assert.Contains("SystemConfig_UseWorkspaceAsDefault", rightClick((WorkspaceTreeNodeModel)tree.Root));

                // Disconnected: the items that need a connection are not shown.
                var shown = rightClick(controllerNode);
                Assert.Equal(new[] { "SystemConfig_AddGoldDrive", "SystemConfig_AddSimplIQDrive", "ConnectDevice", "SystemConfiguration_GMAS_ConnectGmasAndGateways",
                    "SystemConfiguration_GMAS_AddIODeviceToCANNetwork", "SystemConfiguration_GMAS_AddVirtualDevice", "SystemConfiguration_GMAS_AddGroup",
                    "RemoveTarget", "SystemConfig_OpenTargetFolder" }, shown);
                Assert.True(item(controllerNode, "SystemConfiguration_GMAS_ConnectGmasAndGateways").Enabled);

                item(controllerNode, "SystemConfiguration_GMAS_ConnectGmasAndGateways").MenuItemCommand.Execute(null);
                Assert.True(controller.Connected);
                shown = rightClick(controllerNode);
                Assert.Contains("SystemConfiguration_GMAS_DisconnectGmasAndGateways", shown);
                Assert.False(item(controllerNode, "SystemConfiguration_GMAS_ConnectGmasAndGateways").Enabled);
                Assert.DoesNotContain("SystemConfiguration_ResetAllAxesErrorCommand", shown);

                // In OP mode (set on the controller: the mode item asks a WPF confirmation first),
                // the bulk reading brings the status of the drive that reports a fault.
                StandInController.ToOperationMode(controller);
                drive.MmcNode.DownloadSDO(0x6041, 0, 0x8u, 0);
                Assert.True(SpinWait.SpinUntil(() => rightClick(controllerNode).Contains("SystemConfiguration_ResetAllAxesErrorCommand"), TimeSpan.FromSeconds(10)));
                item(controllerNode, "SystemConfiguration_ResetAllAxesErrorCommand").MenuItemCommand.Execute(null);
                Assert.Equal(0u, drive.MmcNode.ReadStatus() & 0x400);

                item(controllerNode, "SystemConfiguration_GMAS_DisconnectGmasAndGateways").MenuItemCommand.Execute(null);
                Assert.False(controller.Connected);
                Assert.Contains("SystemConfiguration_ChangeAxisToVirtualCaption", rightClick(driveNode));
                item(driveNode, "SystemConfiguration_ChangeAxisToVirtualCaption").MenuItemCommand.Execute(null);
                Assert.Equal(NNC.Vdm, drive.Parameters.Nnc);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>The workspace tree of the system configuration toolset, made current as the activity's button and the toolset's choice do.</summary>
        internal static WorkspaceTreeModel Tree()
        {
            // The start's settings step gives the activity its current toolset before it can be selected.
            var activity = ActivityModelRepository.Instance[typeof(SystemConfigActivityModel)];
            if (activity.CurrentToolset == null)
                activity.CurrentToolset = activity.GetToolsets()[0];
            ActionsRepository.Instance.GetIAction(typeof(SystemConfigurationActivitySelectionAction)).Execute();
            IToolsetModel toolset = MainModel.Instance.CurrentActivity.GetToolsets().Single(t => t.Name == "SystemConfiguration");
            ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction))).Execute(toolset);
            Assert.Same(toolset, MainModel.Instance.CurrentActivity.CurrentToolset);
            return (WorkspaceTreeModel)toolset.TreeModels[0];
        }
    }
}
