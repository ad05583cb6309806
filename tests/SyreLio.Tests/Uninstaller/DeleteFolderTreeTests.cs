using System.IO;
using Xunit;

namespace SyreLio.Tests.Uninstaller
{
    public class DeleteFolderTreeTests
    {
        [Fact]
        public void DeletesTheTreeWithItsReadOnlyFiles()
        {
            using (var run = new UninstallerRun())
            {
                string tree = Path.Combine(run.Folder, "tree");
                Directory.CreateDirectory(Path.Combine(tree, "a", "b"));
                File.WriteAllText(Path.Combine(tree, "a", "b", "locked.txt"), "x");
                File.SetAttributes(Path.Combine(tree, "a", "b", "locked.txt"), FileAttributes.ReadOnly);
                File.WriteAllText(Path.Combine(tree, "top.txt"), "x");

                Assert.Equal(0, run.Run("/A" + tree));

                Assert.False(Directory.Exists(tree));
                Assert.Contains("/A" + tree, run.LogText);
            }
        }
    }
}
