using System;
using System.IO;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The program keeps its compiler folders and personalities under the user's local application
    /// data (Mono: XDG_DATA_HOME). The tests point it at a folder of their own, emptied at each
    /// run, holding the empty personalities folder that an installation creates.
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
            Root = Path.Combine(Path.GetTempPath(), "syrelio-tests-data");
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            Directory.CreateDirectory(Personalities);
        }
    }
}
