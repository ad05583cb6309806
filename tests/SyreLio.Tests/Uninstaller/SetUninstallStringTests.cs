using System;
using Microsoft.Win32;
using Xunit;

namespace SyreLio.Tests.Uninstaller
{
    public class SetUninstallStringTests
    {
        [Fact]
        public void WritesTheUninstallCommandUnderTheProductCode()
        {
            string code = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string key = UninstallerRun.UninstallKey + "\\" + code;
            using (var run = new UninstallerRun())
            {
                try
                {
                    Assert.Equal(0, run.Run("/U" + code, "Product", "Maker", "/opt/app/"));
                    using (var written = Registry.LocalMachine.OpenSubKey(key))
                    {
                        Assert.Equal("\"/opt/app/UninstallEAS.exe\" /X" + code + " \"Product\" \"/opt/app/\\\"", written.GetValue("UninstallString"));
                        Assert.Equal(0, written.GetValue("SystemComponent"));
                    }
                    Assert.Contains("WritingUninstallString", run.LogText);
                }
                finally { Registry.LocalMachine.DeleteSubKeyTree(key, false); }
            }
        }
    }
}
