using System;
using System.Diagnostics;
using System.IO;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The program keeps its compiler folders and personalities under the user's local application
    /// data (Mono: XDG_DATA_HOME). The tests point it at a folder of their own, one for each run
    /// (runs may go on side by side; the folders of runs that have ended are removed), holding the
    /// empty personalities folder that an installation creates.
    /// </summary>
    static class ProgramDataFolder
    {
        public static string Root { get; private set; }

        public static string Personalities
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio", "Application Studio", "Personalities"); }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            if (Root != null) return;
            Root = Path.Combine(Path.GetTempPath(), "syrelio-tests-data-" + Process.GetCurrentProcess().Id);
            foreach (var folder in Directory.GetDirectories(Path.GetTempPath(), "syrelio-tests-data*"))
            {
                // Another run starting at the same moment may be removing the same folder.
                if (folder == Root || !Running(folder.Substring(folder.LastIndexOf('-') + 1)))
                    try { Directory.Delete(folder, true); } catch (IOException) { }
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            Directory.CreateDirectory(Personalities);
        }

        static bool Running(string processId)
        {
            int id;
            if (!int.TryParse(processId, out id)) return false;
            try { return !Process.GetProcessById(id).HasExited; }
            catch (ArgumentException) { return false; }
        }
    }
}
