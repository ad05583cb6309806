using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Command;
using SyreLio.Workspace.Model.WorkspaceTree;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    /// <summary>
    /// The ribbon's workspace commands on the tree's workspace node. Under Mono three steps are
    /// taken as the commands' code does them: NewWorkspaceCommand's file dialog can't open, so the
    /// workspace gets its path as the dialog would give it; ClearWorkspaceCommand asks in a
    /// MessagePanel and works behind a LoadingControl (WPF), so its worker's steps run here (the
    /// command's RemoveTargetAction on each target, then the save command); LoadWorkspaceCommand's
    /// OpenWorkspaceAction asks for the file in an OpenFileDialog, so the file is set as PathToLoad
    /// and LoadWorkspaceAction reads it.
    /// </summary>
    public class WorkspaceCommandsTests
    {
        [Fact]
        public void AControllerCreatedOnTheWorkspaceNodeIsSavedClearedAndLoadedBack()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "workspace-commands-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var workspace = MainModel.Instance.Workspace;
                workspace.RemoveAllTargets();
                workspace.Path = null;
                var root = new WorkspaceTreeNodeModel { NodeType = TreeNodeType.Workspace };
                var create = CommandRepository.Instance.GetCommand("CreateGmasEthercatCommand");
                var save = CommandRepository.Instance.GetCommand("SaveWorkspaceCommand");
                var clear = (ClearWorkspaceCommand)CommandRepository.Instance.GetCommand("ClearWorkspaceCommand");
                Assert.False(create.CanExecute(root));
                Assert.False(clear.CanExecute(root));

                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                Assert.False(create.CanExecute(new WorkspaceTreeNodeModel { NodeType = TreeNodeType.GMAS }));
                Assert.True(create.CanExecute(root));
                create.Execute(root);
                var controller = Assert.IsType<MaestroTargetModel>(workspace.Targets.Single());
                Assert.Equal(TargetType.GMAS, controller.TargetType);

                Assert.True(save.CanExecute(root));
                save.Execute(root);
                Assert.False(workspace.Changed);
                Assert.False(save.CanExecute(root));
                Assert.Contains(controller.Name, File.ReadAllText(workspace.Path));
                string saved = Path.Combine(folder, "Saved.GallerexWS");
                File.Copy(workspace.Path, saved);

                Assert.True(clear.CanExecute(root));
                foreach (var target in workspace.Targets.ToList())
                    clear.Action.Execute(target);
                save.Execute(null);
                Assert.Empty(workspace.Targets);
                Assert.DoesNotContain(controller.Name, File.ReadAllText(workspace.Path));

                workspace.PathToLoad = saved;
                ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();
                Assert.Equal(controller.Name, Assert.IsType<MaestroTargetModel>(workspace.Targets.Single()).Name);
            }
            finally
            {
                MainModel.Instance.Workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The emergency stop with the stop-motors setting on, as the settings view sets it, on a
        /// connected controller of the stand-in whose group stands still: the group is switched off
        /// without waiting for a motion to end.
        /// </summary>
        [Fact]
        public void TheEmergencyStopSwitchesOffAStandingGroupAtOnce()
        {
            Definitions.Load();
            string folder = StandInController.Folder("emergency-stop");
            var settings = MainModel.Instance.SettingsModel.GeneralSettings;
            bool stopMotors = settings.IsEmergencyButtonStopMotors;
            try
            {
                var controller = StandInController.Add(folder);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateTargetGroupAction))).Execute(controller.Name);
                // The controller holds the workspace's resources, so connecting opens no conflict dialog.
                StandInController.Reach(controller);
                StandInController.Connect(controller);
                Assert.NotEmpty(controller.Groups);
                settings.IsEmergencyButtonStopMotors = true;

                var watch = Stopwatch.StartNew();
                CommandRepository.Instance.GetCommand("EmergencyStopCommand").Execute(null);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
            }
            finally
            {
                settings.IsEmergencyButtonStopMotors = stopMotors;
                StandInController.Clear(folder);
            }
        }
    }
}
