using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SyreLio.Tests.Uninstaller
{
    public class ClearAfterUninstallTests
    {
        [Fact]
        public void RemovesTheProductKeyAndTheInstallFolder()
        {
            using (var run = new UninstallerRun())
            {
                string product = "Product" + Path.GetFileName(run.Folder);
                string installed = Path.Combine(run.Folder, "installed");
                Directory.CreateDirectory(Path.Combine(installed, "bin"));
                File.WriteAllText(Path.Combine(installed, "bin", "app.exe"), "x");
                Registry.LocalMachine.CreateSubKey(UninstallerRun.UninstallKey + "\\" + product).Close();

                Assert.Equal(0, run.Run("/Mno_such_installer", product, installed));

                Assert.False(Directory.Exists(installed));
                Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallerRun.UninstallKey + "\\" + product));
                Assert.Contains("No process no_such_installer", run.LogText);
                Assert.Contains("removed!", run.LogText);
            }
        }
    }
}
