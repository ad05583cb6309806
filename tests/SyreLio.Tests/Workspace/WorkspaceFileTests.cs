using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Model;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    public class WorkspaceFileTests
    {
        [Fact]
        public void DriveAndControllerTargetsAreWrittenAndReadBack()
        {
            WpfTypesUnderMono.Register();
            if (EASApplicationContext.Instance.ExtraParamsModel == null)
                EASApplicationContext.Instance.ExtraParamsModel = new ExtraPersonalityParamsModel();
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
    }
}
