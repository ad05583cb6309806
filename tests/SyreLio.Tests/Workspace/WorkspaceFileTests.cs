using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.TargetCreation;
using SyreLio.Workspace.Model;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    public class WorkspaceFileTests
    {
        [Fact]
        public void DriveAndControllerTargetsAreWrittenAndReadBack()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "workspace-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var workspace = new WorkspaceModel { Path = Path.Combine(folder, "Test.GallerexWS") };
                var controller = new MaestroTargetModel("Maestro01") { TargetType = TargetType.GMAS };
                controller.Parameters.CycleTime = 1000;
                var drive = new SingleAxisTargetModel("Drive01") { TargetType = TargetType.DriveNG };
                workspace.AddTarget(controller, true);
                workspace.AddTarget(drive, false);
                Assert.True(workspace.Save());

                // As the load action does: read the file, then copy it into the open workspace.
                var loaded = new WorkspaceModel();
                using (var reader = XmlReader.Create(workspace.Path))
                using (var read = (WorkspaceModel)new XmlSerializer(typeof(WorkspaceModel)).Deserialize(reader))
                {
                    read.Path = workspace.Path;
                    loaded.CopyWorkspace(read);
                }

                Assert.Equal(2, loaded.Targets.Count);
                Assert.Equal(1000u, ((MaestroTargetModel)loaded.Targets.Single(t => t.Name == "Maestro01")).Parameters.CycleTime);
                Assert.IsType<SingleAxisTargetModel>(loaded.Targets.Single(t => t.Name == "Drive01"));
            }
            finally { Directory.Delete(folder, true); }
        }

        /// <summary>
        /// A group of the controller's two drives, made by the workspace's actions as its menu items
        /// run them, keeps its axes when the workspace is saved and opened again.
        /// </summary>
        [Fact]
        public void AGroupIsWrittenAndReadBackWithItsAxes()
        {
            Definitions.Load();
            string folder = StandInController.Folder("workspace-test");
            try
            {
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateTargetGroupAction))).Execute(controller.Name);
                var workspace = MainModel.Instance.Workspace;
                string group = workspace.Targets.OfType<GMASGroupTargetModel>().Single().Name;
                var axes = workspace.Targets.OfType<GMASNetworkTargetModel>().Select(axis => axis.Name).ToList();
                foreach (string axis in axes)
                    ((IActionBaseExt<Tuple<string, string, string>>)ActionsRepository.Instance.GetIAction(typeof(CreateGroupChildTargetAction))).Execute(Tuple.Create(controller.Name, group, axis));

                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
                workspace.PathToLoad = workspace.Path;
                ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();

                var loaded = workspace.Targets.OfType<GMASGroupTargetModel>().Single(g => g.Name == group);
                Assert.Equal(axes, loaded.Axes.Values.OrderBy(a => a.NumberAxis).Select(a => a.Name));
                Assert.Equal(axes, workspace.Targets.OfType<GMASNetworkTargetModel>().Select(axis => axis.Name));
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void OldWorkspaceFileIsReadTargetByTarget()
        {
            Definitions.Load();
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<Workspace><Targets>" +
                "<Target Name='Drive01' Type='EASSingleAxis'/>" +
                "<Target Name='Maestro01' Type='Maestro_MB' ID='2' CycleTime='1000'/>" +
                "<Target Name='Broken' Type='Maestro_CAN'/>" +
                "</Targets></Workspace>");
            try
            {
                var reader = new WorkspaceModelXmlWrapper { Workspace = new WorkspaceModel(), XmlResolver = null };
                reader.Load(path);

                Assert.False(reader.IsNewVersion);
                Assert.Equal(3, reader.GetTargetsNumber());
                Assert.IsType<SingleAxisTargetModel>(reader.GetTarget(0));
                var controller = Assert.IsType<MaestroTargetModel>(reader.GetTarget(1));
                Assert.Equal(2, controller.ID);
                Assert.Equal(1000u, controller.Parameters.CycleTime);
                Assert.Equal(5000u, controller.Parameters.MBCycleTime);
                Assert.False(controller.Parameters.CAN);
                Assert.Null(reader.GetTarget(2)); // no CycleTime: the target is not loaded
            }
            finally { File.Delete(path); }
        }
    }
}
