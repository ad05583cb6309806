/*
 * Imports user programs found on drives by linking each program's target to the solution project
 * named for it in Links. DoWork wraps PerformImports in progress reporting. The base
 * PerformImports handles drive programs: it compiles a project when the image file for its target
 * is not on disk yet, then selects that project in the user program. The GMAS subclass overrides
 * it for IEC programs in two passes: the first copies an existing image or compiles, and the
 * second selects projects. Model, SolutionProvider, Links and WFDViewModel are read during
 * PerformImports, so they must be assigned before the worker starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

using Common.Logging;

using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Common.Interfaces;
using SyreLio.Controller.Command;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.Workspace.Model.KnowlegeBase;
using DraleLix.Drive.EASComponents;
using DraleLix.Common.EASComponents;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Threading;
using SyreLio.Communication.Drive;

using ImportUserProgramStrings = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using System.Windows.Forms;


namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    /// <summary>
    /// Provides a Background thread to Import UserPrograms From Drive Libraries
    /// </summary>
    internal class ImportDriveUserProgramWorker : ProgressiveWorker
    {
        #region LoggerMember
        // create a logger object. 
        private static readonly ILog log = LogManager.GetLogger(typeof(ImportDriveUserProgramWorker));

        #endregion

        #region Properties
        /// <summary>
        /// The scan results, that should be imported
        /// </summary>
        public UserProgramsModel Model
        {
            get { return _model; }
            set { _model = value; }
        }
        /// <summary>
        /// Null makes both import variants return without doing any work.
        /// </summary>
        private UserProgramsModel _model = null;


        /// <summary>
        /// Supplies the project list and the Compile call. The drive import does nothing when this
        /// or its ProgrammingSolutionInfo is null, and the GMAS import also needs the solution info
        /// to be an IECSolutionInfo.
        /// </summary>
        public IProgrammingSolutionProvider SolutionProvider
        {
            get { return _solutionProvider; }
            set { _solutionProvider = value; }
        }
        private IProgrammingSolutionProvider _solutionProvider;


        /// <summary>
        /// Keyed by target. The drive import appends ".GallerexPRJ" to the stored project name,
        /// while the GMAS import compares it with ProgramName unchanged. Targets without an entry
        /// get no import.
        /// </summary>
        public Dictionary<TargetModel, string> Links
        {
            get { return _links; }
            set { _links = value; }
        }
        // target --> project
        private Dictionary<TargetModel, String> _links;

        /// <summary>
        /// Only SettingsModel.LoadSavePath is used from this view model, as the base folder for
        /// target images and compiler settings.
        /// </summary>
        public WorkspaceFilesDownloadViewModel WFDViewModel
        {
            get { return _wfdViewModel; }
            set { _wfdViewModel = value; }
        }
        private WorkspaceFilesDownloadViewModel _wfdViewModel;

        #endregion

        /// <summary>
        /// see <see cref="ProgressiveWorker"/>
        /// </summary>
        /// <param name="data"></param>
        protected override void DoWork(object data)
        {
            // The range is 0 to 100, but no numeric progress is reported in between; the dialog
            // only gets endless-loop increments, texts and errors.
            ProgressAccessor.Begin(0, 100);

            // two empty steps to trigger UI update of progressbar. 
            ProgressAccessor.EndlessLoopIncrement();
            ProgressAccessor.EndlessLoopIncrement();

            // Runs synchronously on the worker thread, so End is reached only if it returns
            // without throwing.
            PerformImports();

            ProgressAccessor.End();
        }


        /// <summary>
        /// Performs the imports.
        /// </summary>
        protected virtual void PerformImports()
        {
            // Either failed guard ends the import silently, with no progress text and no log
            // entry.
            if (SolutionProvider != null && SolutionProvider.ProgrammingSolutionInfo != null)
            {
                List<IProgramModel> projects = _solutionProvider.ProgrammingSolutionInfo.Projects;

                if (this.Model != null)
                {
                    //all eas projects that have a target assigned
                    foreach (UserProgramBase up in Model.DrivePrograms)
                    {
                        if (up == null)
                            continue;

                        // A program without a target is skipped without logging, unlike a target
                        // that has no link.
                        TargetModel target = up.TargetUserPrograms;
                        if (target != null)
                        {

                            IProgramModel project = null;
                            // try to get a project for the target
                            if ((Links != null) && (Links.ContainsKey(target)))
                            {
                                // Links maps each target to a project name without its extension,
                                // while solution projects carry it. A link value of "Axis1" is
                                // therefore looked up as "Axis1.GallerexPRJ".
                                string projectName = Links[target] + ".GallerexPRJ";

                                // Count() and FirstOrDefault() each enumerate this filter, and the
                                // first project with the exact name wins when several match.
                                IEnumerable<IProgramModel> projs = projects.Where(p1 => p1.ProgramName == projectName);
                                if ((projs != null) && (projs.Count() > 0))
                                {
                                    project = projs.FirstOrDefault();
                                }
                                // The name test repeats the filter's condition, so this acts as a
                                // null check: a link naming a project missing from the solution is
                                // skipped with no message.
                                if ((project != null) && (project.ProgramName == projectName))
                                {
                                    string binaryName = UserProgramUtils.GetImagePath(project, target, WFDViewModel.SettingsModel.LoadSavePath);
                                    // An existing image for this project and target counts as
                                    // already compiled, so compilation is skipped and the project
                                    // is only selected.
                                    if (!File.Exists(binaryName))
                                    {
                                        ProgressAccessor.SetText(string.Format(
                                            ImportUserProgramStrings.ImportUserProgramCompilingProject,
                                            project.ProgramName));

                                        // Built from the same project, target and load/save path
                                        // as the image path above.
                                        DraleLix.Drive.EASComponents.DriveCompiler.CompilerSettings compSett = UserProgramUtils.CreateCompilerSettings(project, target, WFDViewModel.SettingsModel.LoadSavePath);

                                        string message;
                                        // On failure, message holds the compiler output; it goes
                                        // only to the log, while the dialog shows the formatted
                                        // failure text.
                                        bool result = _solutionProvider.ProgrammingSolutionInfo.Compile(compSett, out message);
                                        if (result)
                                        {
                                            ProgressAccessor.SetText(string.Format(
                                                ImportUserProgramStrings.ImportUserProgramCompileForTarget,
                                                string.Format(
                                                    ImportUserProgramStrings.ImportUserProgramCompileCompletedSuccessfully,
                                                    project.ProgramName), up.TargetUserPrograms));

                                            // Selection happens only after a successful compile,
                                            // so a failed compile leaves the user program's
                                            // selection unchanged.
                                            SelectProject(up, project);
                                        }
                                        else
                                        {
                                            ProgressAccessor.SetError(
                                                string.Format(
                                                    ImportUserProgramStrings.ImportUserProgramCompileForTarget,
                                                    string.Format(
                                                        ImportUserProgramStrings.ImportUserProgramCompileFailed,
                                                        project.ProgramName),
                                                    up.TargetUserPrograms));
                                            log.Error(string.Format("Compilation failed:\n{0}", message));
                                        }
                                    }
                                    else
                                    {
                                        ProgressAccessor.SetText(string.Format(
                                            ImportUserProgramStrings.ImportUserProgramAssignProjectToTarget,
                                            up.TargetUserPrograms, 
                                            Path.GetFileNameWithoutExtension(project.ProgramName)));
                                        SelectProject(up, project);
                                    }
                                }
                            }
                            else
                            {
                                // A missing link is logged but not shown in the progress dialog.
                                log.Error(string.Format("Project link not found for target='{0}'", target));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Refreshes the user program's project list and selects the entry that matches the
        /// solution project.
        /// </summary>
        private void SelectProject(UserProgramBase up, IProgramModel p)
        {
            if (up != null)
            {
                // The list update goes through DispatchService.Invoke instead of being called
                // directly from the worker thread; it runs before the list is searched below.
                DispatchService.Invoke(() => up.UpdateProjectList(up.TargetUserPrograms));
                // The user program's project list holds names without the extension, so it is
                // stripped again before matching. "Axis1.GallerexPRJ" is matched as "Axis1".
                string projectName = Path.GetFileNameWithoutExtension(p.ProgramName);
                IEnumerable<IProgramModel> temp =
                    up.Projects.Where(p1 => p1.ProgramName == projectName);
                if (temp != null)
                {
                    // FirstOrDefault yields null when no listed project has the stripped name,
                    // which clears any earlier selection.
                    up.SelectedProgram = temp.FirstOrDefault();
                }
            }
        }
    }





    #region GMAS

    /// <summary>
    /// Provides a Background thread to Import UserPrograms From GMAS Libraries
    /// </summary>
    internal class ImportGmasUserProgramWorker : ImportDriveUserProgramWorker
    {

        #region implemantation for ImportUserProgramWorker

        /// <summary>
        /// Performs the imports.
        /// </summary>
        protected override void PerformImports()
        {
            if (this.Model == null)
                return;

            // The cast yields null for a solution that is not an IEC solution, which ends the
            // import without a message.
            IECSolutionInfo solution = SolutionProvider.ProgrammingSolutionInfo as IECSolutionInfo;

            if (solution == null)
                return;

            List<IProgramModel> projects = solution.Projects;

            // First pass: make sure each linked project has an image for its target, either by
            // copying an existing one or by compiling.
            foreach (UserProgramBase up in Model.GmasIECPrograms)
            {
               TargetModel target = up.TargetUserPrograms;

               // The link value is used as the full ProgramName, without the extension that the
               // drive import appends.
               if (target != null && Links.ContainsKey(target))
               {
                   // Can use this because there is no multiselect for the targets in UI for GMAS.
                   string prjName = Links[target];
                   // The as cast also drops a matching project that is not an IECProjectInfo, so
                   // that program is skipped silently.
                   IECProjectInfo info = projects.FirstOrDefault(p => p.ProgramName == prjName) as IECProjectInfo;

                    if (info != null)
                    {
                       // if downloading from device check if its already compiled
                        if(File.Exists(info.GetImageForTarget(target)))
                        {
                            // A failed copy only changes the progress text; SetError is not called
                            // and nothing is logged.
                            if (CopyProject(info, target))
                            {
                                ProgressAccessor.SetText(string.Format(
                                    ImportUserProgramStrings.ImportUserProgramAssignProjectToTarget,
                                    target, info.ProjectName));
                            }
                            else
                            {
                                ProgressAccessor.SetText(string.Format(
                                    ImportUserProgramStrings.ImportUserProgramCannotAssignProjectToTarget,
                                    target, info.ProjectName));
                            }
                        }
                        else
                        {
                            //compile project for usage
                            ProgressAccessor.SetText(string.Format(
                                ImportUserProgramStrings.ImportUserProgramCompilingProject,
                                info.ProjectName));

                            // The compiler receives the project paired with the target's images
                            // folder under the load/save path.
                            var prjInfo = new Tuple<IProgramModel, string>(info,
                                    UserProgramUtils.GetProjectsImagesFolder(target, WFDViewModel.SettingsModel.LoadSavePath));

                            string msg;
                            // Unlike the drive import, nothing is selected here and the compiler
                            // message is discarded; selection is left to the second pass.
                            if (solution.Compile(prjInfo, out msg))
                            {
                                ProgressAccessor.SetText(string.Format(
                                    ImportUserProgramStrings.ImportUserProgramCompileForTarget,
                                    string.Format(
                                        ImportUserProgramStrings.ImportUserProgramCompileCompletedSuccessfully,
                                        info.ProgramName), target));
                            }
                            else
                            {
                                ProgressAccessor.SetError(
                                    string.Format(
                                        ImportUserProgramStrings.ImportUserProgramCompileForTarget,
                                        string.Format(
                                            ImportUserProgramStrings.ImportUserProgramCompileFailed,
                                            info.ProgramName), target));
                            }
                        }
                    }
                }
            }

                // Second pass: select the linked project in every program, whether its image was
                // copied or compiled, and even when that step failed in the first pass.
                foreach (UserProgramBase up in Model.GmasIECPrograms)
                {
                    TargetModel target = up.TargetUserPrograms;

                    if (target != null && Links.ContainsKey(target))
                    {
                        // Can use this because there is no multiselect for the targets in UI for GMAS.
                        string prjName = Links[target];
                        IECProjectInfo project = projects.FirstOrDefault(p => p.ProgramName == prjName) as IECProjectInfo;

                        if (project != null)
                        {
                            SelectProject(up, project);
                        }
                    }
                }
        }


        /// <summary>
        /// Copies the project result from gms folder to ways where dms expect it to be for selection and activation on the device.
        /// Gma Device can only store one Project and as such the content behaves like a single user programsusage
        /// </summary>
        /// <param name="project">The project to use</param>
        /// <param name="target">The used target</param>
        /// <returns><c>true</c> when copy succeeded; otherwise <c>false</c></returns>
        private bool CopyProject(IECProjectInfo project, TargetModel target)
        {
            // Copies the project's image for the target into the target's images folder, under the
            // file name the project reports for that target, and overwrites any existing file.
            try
            {
                string destDir = UserProgramUtils.GetProjectsImagesFolder(target, WFDViewModel.SettingsModel.LoadSavePath);

                DirectoryInfo dir = new DirectoryInfo(destDir);
                // DirectoryInfo.Create also creates any missing parent folders of the path.
                if (!dir.Exists)
                    dir.Create();

                // Throws when the source image cannot be read or the destination cannot be
                // written; the catch below turns that into false.
                File.Copy(project.GetImageForTarget(target), Path.Combine(destDir, project.GetNameForTarget(target)), true);

                return true;
            }
            catch
            {
                // Nothing
            }
            // Reached only when the try block threw; the exception is swallowed without logging.
            return false;
        }


        /// <summary>
        /// Selects the project in the user program.
        /// </summary>
        /// <param name="up">The user program to select the project at.</param>
        /// <param name="prj">The project to be selected.</param>
        private void SelectProject(UserProgramBase up, IProgramModel prj)
        {
            // This private method hides the base version instead of overriding it, so the two GMAS
            // passes call this one.
            if (up == null || prj == null)
                return;

            // Rebuilds the project list for the program's target through DispatchService before
            // the list is searched.
            DispatchService.Invoke(() => up.UpdateProjectList(up.TargetUserPrograms));

            // Names are compared as they are, without removing an extension as the base version
            // does.
            IEnumerable<IProgramModel> temp = up.Projects.Where(p => p.ProgramName == prj.ProgramName);
            // Null when nothing matches, which clears any existing selection.
            up.SelectedProgram = temp.FirstOrDefault();
        }

        #endregion
    }

    #endregion
}
