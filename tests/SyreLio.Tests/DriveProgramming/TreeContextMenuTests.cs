using System;
using System.IO;
using System.Linq;
using DriveStandIn;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.DriveProgramming
{
    /// <summary>
    /// A right-click on the device and solution trees of the drive programming toolset: their menus
    /// come from the definitions through the toolset, and each item runs its command on the
    /// right-clicked node. Three jobs stop at WPF windows under Mono and are followed through the code:
    /// the connect item's action waits on its loading window (its worker's steps run here,
    /// Tools/StandInDrive), and the attach and link items ask for the drive or the project in a
    /// list window (the project is linked as they link it once the list closes).
    /// </summary>
    public class TreeContextMenuTests
    {
        [Fact]
        public void TheTreesMenusConnectADriveAndDetachTheProjectLinkedToIt()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "drive-tree-menu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var workspace = MainModel.Instance.Workspace;
            using (var listener = new DriveListener(0, "1"))
            try
            {
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveTargetAction)).Execute();
                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
                workspace.RemoveAllTargets();
                workspace.PathToLoad = workspace.Path;
                ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();
                var drive = workspace.Targets.OfType<SingleAxisTargetModel>().Single();

                // The start's settings step gives the activity its current toolset, the first where
                // the settings name none; selecting the activity makes it current.
                var activity = ActivityModelRepository.Instance[typeof(DriveProgrammingActivityModel)];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
                ActionsRepository.Instance.GetIAction(typeof(DriveProgrammingSelectionAction)).Execute();
                IToolsetModel toolset = MainModel.Instance.CurrentActivity.CurrentToolset;
                Assert.Equal("DriveProgramming", toolset.Name);
                var tool = (DriveUPtoolModel)toolset.MainTool;
                var devices = (DeviceTreeModel)toolset.TreeModels[0];
                var solution = (SolutionTreeModel)toolset.TreeModels[1];
                // As the tool's view does when the toolset view hands it the trees.
                devices.ToolModel = tool;
                solution.ToolModel = tool;
                Func<TreeNodeModel, string[]> rightClick = node =>
                {
                    (node is DeviceTreeNodeModel ? devices.UpdateContextMenuCommand : solution.UpdateContextMenuCommand).Execute(node);
                    return node.ContextMenuList.Select(i => i.Name).ToArray();
                };
                Func<TreeNodeModel, string, MenuItemModel> item = (node, name) => node.ContextMenuList.Single(i => i.Name == name);
                var driveNode = devices.GetTreeNode(drive);

                var shown = rightClick(driveNode);
                Assert.Contains("DriveUP_ConnectDrive", shown);
                Assert.DoesNotContain("DriveUP_DisConnectDrive", shown);
                Assert.True(item(driveNode, "DriveUP_ConnectDrive").Enabled);
                StandInDrive.Connect(drive, listener);
                shown = rightClick(driveNode);
                Assert.Contains("DriveUP_DisConnectDrive", shown);
                Assert.DoesNotContain("DriveUP_ConnectDrive", shown);
                // An item run on a node type it does not list (the workspace node) does nothing.
                Assert.Empty(rightClick(devices.Root));
                devices.ContextMenuList.Single(i => i.Name == "DriveUP_DisConnectDrive").MenuItemCommand.Execute(null);
                Assert.True(drive.Connected);

                var project = new DriveProjectModel("Axis", Path.Combine(folder, "Axis"));
                tool.Solution.AddProject(project);
                var projectNode = solution.Root.Children.Single();
                Assert.Contains("DriveUP_AttachProject", rightClick(projectNode));
                Assert.True(item(projectNode, "DriveUP_AttachProject").Enabled);
                Assert.True(item(projectNode, "DriveUP_ChangeEntryPoint").Enabled);
                Assert.Contains("DriveUP_LinkProject", rightClick(driveNode));
                Assert.True(item(driveNode, "DriveUP_LinkProject").Enabled);
                // Linked as the link item links it to the right-clicked drive once its list closes on the project.
                tool.UserProgramModel.LinkProjectToTarget(drive.Name, project.GetLink());
                Assert.Equal("Axis", driveNode.Children.Single().Text);

                Assert.Contains("DriveUP_DetachProject", rightClick(driveNode));
                Assert.True(item(driveNode, "DriveUP_DetachProject").Enabled);
                item(driveNode, "DriveUP_DetachProject").MenuItemCommand.Execute(null);
                Assert.Null(tool.UserProgramModel.GetModelByTargetName(drive.Name).Project);
                Assert.Empty(driveNode.Children);
                item(driveNode, "DriveUP_DisConnectDrive").MenuItemCommand.Execute(null);
                Assert.False(drive.Connected);
            }
            finally
            {
                foreach (var target in workspace.Targets.ToList()) target.Disconnect();
                workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }
    }
}
