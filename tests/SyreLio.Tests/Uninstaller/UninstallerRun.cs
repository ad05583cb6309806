using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using UninstallEAS;

namespace SyreLio.Tests.Uninstaller
{
    /// <summary>Runs the built uninstaller under Mono with its own log folder, as a user would.</summary>
    sealed class UninstallerRun : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "uninstall-test-" + Guid.NewGuid().ToString("N"));
        string LogFolder => Path.Combine(Folder, "localdata");
        public string LogText => File.Exists(Path.Combine(LogFolder, "UninstallEAS.log")) ? File.ReadAllText(Path.Combine(LogFolder, "UninstallEAS.log")) : "";
        public static string UninstallKey => Environment.Is64BitOperatingSystem ? RegistryHelper.UninstallKey64 : RegistryHelper.UninstallKey32;

        public UninstallerRun() { Directory.CreateDirectory(LogFolder); }

        public int Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + typeof(RegistryHelper).Assembly.Location + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in args) start.Arguments += " \"" + arg + "\"";
            start.EnvironmentVariables["XDG_DATA_HOME"] = LogFolder;
            using (var process = Process.Start(start))
            {
                // With no arguments a message box waits for a click: the log holds what the test needs.
                for (int i = 0; i < 300 && !process.HasExited && !(args.Length == 0 && LogText.Contains("Invalid")); i++)
                    process.WaitForExit(100);
                if (!process.HasExited) { process.Kill(); return -1; }
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }
}
