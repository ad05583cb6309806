/*
 * Loads the solution model from the settings files folder and collects each listed project path
 * that exists on disk. The paths are gathered in an info object that is exposed through
 * IProgrammingSolutionProvider. CanExecute always returns true.
 */
namespace SyreLio.DriveProgramming.Command
{
    using global::Common.Logging;
    using SyreLio.Common.Interfaces;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Settings.Model;
    using System;
    using System.IO;

    public class GetSolutionInfoCommand : CommandImpl, IProgrammingSolutionProvider
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GetSolutionInfoCommand));

        /// <summary>
        /// One info instance lives as long as the command; every Execute adds to it, and nothing
        /// here clears it.
        /// </summary>
        private DriveProgrammingSolutionInfo _ProgrammingSolutionInfo = new DriveProgrammingSolutionInfo();

        public IProgrammingSolutionInfo ProgrammingSolutionInfo
        {
            get { return _ProgrammingSolutionInfo; }
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            try
            {
                SolutionModel solution = new SolutionModel();
                solution.LoadModel(FileSystemUtility.Instance.SettingsFilesFolder);

                // Create program path list
                foreach (string item in solution.ProjectPaths)
                {
                    // Project paths that no longer exist on disk are skipped.
                    if (File.Exists(item))
                    {
                        _ProgrammingSolutionInfo.AddPath(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Load or read errors are only logged; paths added before the exception stay in
                // the info object.
                log.Error(ex.ToString());
            }
        }
    }
}
