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

        /// <summary>
        /// The personality that the controller stand-in (firmware 2.0.0.0) uploads when it is first
        /// connected: it has the process image manager, two axis recorder signals and the axes'
        /// motion limits and software position limits.
        /// </summary>
        public static void WriteControllerPersonality()
        {
            File.WriteAllText(Path.Combine(Personalities, "GmasPersonality_2.0.0.0.xml"),
                "<Personality Version='2.0.0.0'><Feature Name='PI_MANAGER2' Version='2.0'/>" +
                "<Signal Index='1' Size='8' Type='1' Name='Actual Position' Group='Motion' Protocols='0' Scope='Axis'/>" +
                "<Signal Index='2' Size='8' Type='1' Name='Target Position' Group='Motion' Protocols='0' Scope='Axis'/>" +
                "<Parameter Name='MAX_VEL' Default='10000' Scope='Axis'/><Parameter Name='MAX_AC' Default='100000' Scope='Axis'/>" +
                "<Parameter Name='MAX_DC' Default='100000' Scope='Axis'/>" +
                "<Parameter Name='SW_LIM_LOW' Number='20' ArraySize='0' Default='-100000' Scope='Axis'/>" +
                "<Parameter Name='SW_LIM_HIGH' Number='21' ArraySize='0' Default='100000' Scope='Axis'/></Personality>");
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
