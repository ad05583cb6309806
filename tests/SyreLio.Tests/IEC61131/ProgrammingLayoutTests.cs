using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Tools.Model;
using SyreLio.Tests.Tools;
using Xunit;

namespace SyreLio.Tests.IEC61131
{
    public class ProgrammingLayoutTests
    {
        static ProgrammingModel NewTool()
        {
            return (ProgrammingModel)ToolModelFactory.Instance.GetToolModel("GmasProgrammingToolModel");
        }

        [Fact]
        public void LayoutIsKeptInTheWorkspaceAndNamesAProjectOfTheToolWithItsFolders()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "iec-layout-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                StandInController.Open(folder);
                string projectFolder = Path.Combine(folder, "Line1");
                var tool = NewTool();
                var project = new ProjectModel(projectFolder);
                tool.AddProject(project);
                Assert.Same(project, tool.GetProjectByName("Line1"));

                var layout = tool.LayoutModel;
                layout.InsertSelectedTabIndexData(2);
                layout.InsertOutputSplitterDistanceData(0.6);
                layout.InsertDictionaryData(project);
                layout.SaveLayoutParameters();
                Assert.Equal(Path.Combine(folder, "Configuration"), Path.GetDirectoryName(layout.LayoutParametersFile));

                // The tool of the next session, on the same workspace and project list.
                var again = NewTool();
                again.AddProject(new ProjectModel(projectFolder));
                var read = again.LayoutModel;
                Assert.Equal(2, read.GetSelectedTabIndexData());
                Assert.Equal(0.6, read.GetOutputSplitterDistanceData());
                var entry = read.LayoutParameters.Single(p => read.IsDictionaryData(p));
                Assert.Same(again.GetProjectByName("Line1"), read.GetProjectByProperty(entry));

                // The project's folder tree, written and read as its serialization attributes say.
                var programs = new FolderModel("Programs", project);
                var tree = new Folders { programs, new FolderModel("Motion", project, programs) };
                string treeFile = Path.Combine(folder, "Folders.xml");
                var serializer = new XmlSerializer(typeof(Folders));
                using (var stream = File.Create(treeFile)) serializer.Serialize(stream, tree);
                Folders readTree;
                using (var stream = File.OpenRead(treeFile)) readTree = (Folders)serializer.Deserialize(stream);

                Assert.Equal(new[] { "Programs", "Motion" }, readTree.Select(f => f.Name));
                Assert.True(readTree[0].ParentIsRoot);
                Assert.Equal("Programs", readTree[1].Parent.Name);
                Assert.Equal("Line1", readTree[1].Project.Name);
                Assert.Equal(projectFolder, readTree[1].Project.Folder);
            }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void WithoutALayoutFileTheDefaultsHoldAndAnEntryOfAnAbsentProjectFindsNone()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "iec-layout-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                StandInController.Open(folder);
                var layout = NewTool().LayoutModel;
                Assert.False(File.Exists(layout.LayoutParametersFile));
                Assert.Equal(0.75, layout.GetOutputSplitterDistanceData());
                Assert.Equal(0, layout.GetSelectedTabIndexData());

                layout.InsertDictionaryData(new ProjectModel(Path.Combine(folder, "Gone")));
                var entry = layout.LayoutParameters.Single(p => layout.IsDictionaryData(p));
                Assert.Null(layout.GetProjectByProperty(entry));
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
