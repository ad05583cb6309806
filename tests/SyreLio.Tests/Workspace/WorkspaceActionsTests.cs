using System;
using System.IO;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    public class WorkspaceActionsTests
    {
        [Fact]
        public void AControllerAddedToANewWorkspaceIsSavedAndOpenedAgain()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "workspace-actions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var workspace = MainModel.Instance.Workspace;
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");

                ActionsRepository.Instance.GetIAction(typeof(CreateGmasEtherCATTargetAction)).Execute();
                var controller = (MaestroTargetModel)workspace.Targets.Single();
                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
                Assert.Contains(controller.Name, File.ReadAllText(workspace.Path));

                workspace.RemoveAllTargets();
                workspace.PathToLoad = workspace.Path;
                ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();

                var opened = Assert.IsType<MaestroTargetModel>(workspace.Targets.Single());
                Assert.Equal(controller.Name, opened.Name);
                Assert.Equal(controller.TargetType, opened.TargetType);
            }
            finally { Directory.Delete(folder, true); }
        }

        /// <summary>
        /// A workspace not saved yet, or whose file is gone (the load clears its path), has no
        /// folder: its node's and its drive's Open folder end in the message (WPF), not in a failure
        /// on the missing path.
        /// </summary>
        [Fact]
        public void OpeningTheFolderOfAWorkspaceWithoutAPathDoesNotFailOnThePath()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "workspace-folder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var workspace = MainModel.Instance.Workspace;
            try
            {
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveTargetAction)).Execute();
                var driveNode = new WorkspaceTreeNodeModel { Target = workspace.Targets.Single() };

                workspace.Path = null;
                Assert.IsNotType<ArgumentNullException>(Record.Exception(() => CommandRepository.Instance.GetCommand("OpenTargetFolder").Execute(driveNode)));
                workspace.Path = string.Empty;
                Assert.IsNotType<ArgumentException>(Record.Exception(() =>
                    CommandRepository.Instance.GetCommand("OpenWorkspaceFolder").Execute(new WorkspaceTreeNodeModel { NodeType = TreeNodeType.Workspace })));
            }
            finally { workspace.RemoveAllTargets(); Directory.Delete(folder, true); }
        }

        /// <summary>
        /// A connected controller in a fatal error, reset by the critical error reset as the firmware
        /// download runs it (the tree's item runs it behind a loading window, WPF): the fatal flag
        /// that the controller reports stays cleared.
        /// </summary>
        [Fact]
        public void AControllersCriticalErrorResetStaysReset()
        {
            Definitions.Load();
            string folder = StandInController.Folder("critical-error");
            try
            {
                var controller = StandInController.Add(folder);
                StandInController.Connect(controller);
                var communication = (GMASCommunicationTCP)controller.Communication;
                communication.WriteGlobalBoolParameterBase(1, MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_BOOLEAN_PARAMETER_IS_FATAL_ERROR, 0, 1);

                var reset = new ResetMaestroCriticalErrorAction { ShowErrorMessage = false };
                reset.Execute(controller);

                Assert.Equal(string.Empty, reset.ErrorMessage);
                Assert.False(controller.IsFatalError);
                uint fatal;
                var error = new GMAS_ERROR();
                communication.ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_BOOLEAN_PARAMETER_IS_FATAL_ERROR, 0, out fatal, ref error);
                Assert.Equal(0u, fatal);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
