using System;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action;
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
    }
}
