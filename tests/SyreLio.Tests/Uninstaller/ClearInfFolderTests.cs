using System.IO;
using Xunit;

namespace SyreLio.Tests.Uninstaller
{
    public class ClearInfFolderTests
    {
        [Fact]
        public void RemovesOnlyTheThreeDriverFiles()
        {
            using (var run = new UninstallerRun())
            {
                string[] drivers = { "6119.inf", "Gallerex2238.inf", "Gallerex2238_64.inf" };
                foreach (var name in drivers) File.WriteAllText(Path.Combine(run.Folder, name), "x");
                File.SetAttributes(Path.Combine(run.Folder, drivers[0]), FileAttributes.ReadOnly);
                File.WriteAllText(Path.Combine(run.Folder, "other.inf"), "x");

                Assert.Equal(0, run.Run("/R" + run.Folder));

                foreach (var name in drivers) Assert.False(File.Exists(Path.Combine(run.Folder, name)));
                Assert.True(File.Exists(Path.Combine(run.Folder, "other.inf")));
                Assert.Contains("Gallerex2238_64.inf - success!", run.LogText);
            }
        }
    }
}
