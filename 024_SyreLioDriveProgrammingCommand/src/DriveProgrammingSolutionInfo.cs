namespace SyreLio.DriveProgramming.Command
{
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using SyreLio.Common.Interfaces;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using DraleLix.Drive.EASComponents.DriveCompiler;

    /// <summary>
    /// The drive projects of the solution, as the workspace import lists and compiles them. Each
    /// project file added through AddPath is loaded into a drive project model.
    /// </summary>
    public class DriveProgrammingSolutionInfo : IProgrammingSolutionInfo
    {
        /// <summary>
        /// A compile that has not finished within this time (the compiler's lock time) fails.
        /// </summary>
        private const int CompileTimeout = 60000;

        private readonly List<IProgramModel> _projects = new List<IProgramModel>();

        public List<IProgramModel> Projects
        {
            get { return _projects; }
        }

        /// <summary>
        /// Loads the project file and adds it; a file that is no drive project is skipped.
        /// </summary>
        public void AddPath(string path)
        {
            DriveProjectModel project = DriveProjectModel.LoadDriveProjectModel(path);
            if (project != null)
            {
                project.ProjectPath = path;
                _projects.Add(project);
            }
        }

        /// <summary>
        /// Settings are the drive compiler's settings. Waits for the compiler to finish; output
        /// holds every compiler message, one a line. Fails when any message is an error or no
        /// success was reported.
        /// </summary>
        public bool Compile(object settings, out string output)
        {
            CompilerSettings compilerSettings = settings as CompilerSettings;
            if (compilerSettings == null)
            {
                output = "Invalid compilation parameters";
                return false;
            }

            StringBuilder text = new StringBuilder();
            bool error = false;
            bool success = false;
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                DriveCompiler.CompileResponseCallback callback = response =>
                {
                    lock (text)
                    {
                        if (response.Response != ResponseType.Progress)
                        {
                            text.AppendLine(response.ToString());
                        }
                        error |= response.Response == ResponseType.Error;
                        success |= response.Response == ResponseType.Success;
                    }
                    if (response.Response == ResponseType.Finish)
                    {
                        finished.Set();
                    }
                };

                CompileResponse result = DriveCompiler.Build(compilerSettings, callback);
                if (result.Response == ResponseType.InProcess)
                {
                    finished.WaitOne(CompileTimeout);
                }
                else
                {
                    callback(result);
                    success |= result.Response == ResponseType.NothingToBuild;
                }

                lock (text)
                {
                    output = text.ToString();
                    return success && !error;
                }
            }
        }

        public bool Download(string project, TargetModel target)
        {
            return false;
        }

        public bool Import(string project, TargetModel target)
        {
            return false;
        }

        /// <summary>
        /// Drive projects are linked to targets in the drive programming tool, not here.
        /// </summary>
        public Dictionary<TargetModel, string> GetAssociatedProjects()
        {
            return null;
        }
    }
}
