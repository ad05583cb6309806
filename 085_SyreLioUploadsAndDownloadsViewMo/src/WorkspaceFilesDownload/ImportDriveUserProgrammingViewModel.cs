/*
 * A view model for drive targets that lists the projects of the current programming solution,
 * compiles the selected one and copies its built image into a folder for download. The constructor
 * runs the "GetSolutionInfoCommand" object from the class factory and then uses that same object
 * as the solution provider to fill Projects. Choosing a project makes both commands check again
 * whether they can run. A compile hands the provider settings built from the project, the target
 * and the LoadSavePath of the tool settings. Import copies the image to a path that
 * UserProgramUtils builds from those same inputs. Every status line goes through SetText, which
 * logs it and adds it to CompilationOutput on the UI thread.
 */
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using DraleLix.Common.EASComponents;
using SyreLio.Common.Interfaces;
using SyreLio.Core.Base;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using DraleLix.Drive.EASComponents;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// ViewModel for programming files management for drive target.
    /// </summary>
    internal class ImportDriveUserProgrammingViewModel : ObservableObject
    {
        /// <summary>
        /// Shared by all instances; SetText picks the log level from each status item's type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ImportDriveUserProgrammingViewModel));

        /// <summary>
        /// Its LoadSavePath is the root for both the compiler settings and the destination image
        /// path. It is set in the constructor after the commands are created, but the commands only
        /// read it when they run.
        /// </summary>
        private ToolSettingsModel _settingsModel;

        /// <summary>
        /// Interface for solution related functions
        /// </summary>
        private IProgrammingSolutionProvider _solutionProvider;

        /// <summary>
        /// Filled once in the constructor. It stays empty if the solution command is missing,
        /// cannot execute, or has no solution info.
        /// </summary>
        private BetterObservableCollection<IProgramModel> _Projects = new BetterObservableCollection<IProgramModel>();

        private IProgramModel _selectedProject;

        private TargetModel _targetModel;
        private bool _IsShowCompilationOutput;
        /// <summary>
        /// Created at the end of the constructor. OnImport clears it and SetText appends to it.
        /// </summary>
        private ObservableCollection<ProgressListItemModel> _compilationOutput;
        #region Properties

        /// <summary>
        /// Gets or sets Projects
        /// </summary>
        public BetterObservableCollection<IProgramModel> Projects
        {
            get { return _Projects; }
            set
            {
                _Projects = value;
                RaisePropertyChanged("Projects");
            }
        }

        /// <summary>
        /// Gets or sets SelectedProject
        /// </summary>
        public IProgramModel SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                RaisePropertyChanged("SelectedProject");
                // Both CanExecute checks depend on the selection, so bound controls must query
                // them again whenever it changes.
                cmdImport.RaiseCanExecuteChanged();
                cmdCompileAndImport.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets TargetModel
        /// </summary>
        public TargetModel TargetModel
        {
            get { return _targetModel; }
            set
            {
                _targetModel = value;
            }
        }
        /// <summary>
        /// Gets or sets IsShowCompilationOutput
        /// </summary>
        public bool IsShowCompilationOutput
        {
            get { return _IsShowCompilationOutput; }
            set
            {
                _IsShowCompilationOutput = value;
                RaisePropertyChanged("IsShowCompilationOutput");
            }
        }

        /// <summary>
        /// Gets or sets CompilationOutput
        /// </summary>
        public ObservableCollection<ProgressListItemModel> CompilationOutput
        {
            get { return _compilationOutput; }
            set
            {
                _compilationOutput = value;
                RaisePropertyChanged("CompilationOutput");
            }
        }
        #endregion


        #region Commands

        /// <summary>
        /// Gets command for importing the selected project image
        /// </summary>
        public DelegateCommand<IProgramModel> cmdImport { get; private set; }

        /// <summary>
        /// Checks whether the image of the selected project exists
        /// </summary>
        /// <param name="arg"></param>
        private bool canImport(IProgramModel arg)
        {
            // Import is enabled only if the selected project has a non-empty ProjectPath and its
            // image for the current target exists on disk. The file check runs on every query, so
            // a project that has not been compiled yet gives false.
            if (SelectedProject != null && !string.IsNullOrEmpty(SelectedProject.ProjectPath))
            {
                string prjPath = SelectedProject.GetImageForTarget(_targetModel);
                if (!string.IsNullOrEmpty(prjPath) && File.Exists(prjPath))
                {
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Copies the image of the selected project to the download environment
        /// </summary>
        /// <param name="obj"></param>
        private void OnImport(IProgramModel obj)
        {
            // Starts empty so the error message in the catch block still has a value if the
            // failure happens before the name is read.
            string projectName = string.Empty;
            try
            {
                // empty previous logs

                CompilationOutput.Clear();
                // The source is the project's built image for this target. The destination is
                // derived from the same project and target under LoadSavePath.
                string projImagePath = SelectedProject.GetImageForTarget(_targetModel);
                string destinationImagePath = UserProgramUtils.GetImagePath(SelectedProject, TargetModel, _settingsModel.LoadSavePath);
                SetText(new ProgressListItemModel(string.Format(Resource.ImportDriveUserProgramFolderExist,
                                                      Path.GetDirectoryName(destinationImagePath)),
                                                      StatusDescriptionType.Action));
                projectName = Path.GetFileNameWithoutExtension(SelectedProject.ProgramName);
                // Creates any missing parent folders and does nothing if the folder already
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(destinationImagePath));
                SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCopyingProjectToEnviroment,
                                                      projectName),
                                                      StatusDescriptionType.Action));
                // Overwrite is true, so an image copied earlier for the same destination is
                // replaced.
                File.Copy(projImagePath, destinationImagePath, true);
            }
            catch (Exception ex)
            {
                // Copy failures are written to the log only; no entry is added to
                // CompilationOutput.
                log.Error(string.Format("Copying project files to the download environment : '{0}' failed: '{1}'", projectName, ex.Message));
            }
        }

        /// <summary>
        /// Gets command for compiling the selected project
        /// </summary>
        public DelegateCommand<IProgramModel> cmdCompileAndImport { get; private set; }

        /// <summary>
        /// Compiles the selected project
        /// </summary>
        /// <param name="obj"></param>
        private void OnCompileAndImport(IProgramModel obj)
        {
            // Returns without output when nothing is selected or no provider was obtained.
            // canCompileAndImport checks only the selection, so the command can be enabled while
            // the provider is null.
            if (SelectedProject != null && _solutionProvider != null)
            {
                SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCompilingProject,
                                                      SelectedProject.ProgramName),
                                                      StatusDescriptionType.Action));

                var compilerSettings = UserProgramUtils.CreateCompilerSettings(SelectedProject, TargetModel, _settingsModel.LoadSavePath);
                // The output panel is shown before the compile call, so the "compiling" line is
                // visible while it runs.
                IsShowCompilationOutput = true;

                string Result;
                // Compile runs on the calling thread. Its Result text is not added to the output;
                // only the success or failure message is.
                bool resultCompile = _solutionProvider.ProgrammingSolutionInfo.Compile(compilerSettings, out Result);
                if (resultCompile)
                {
                    SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCompileCompletedSuccessfully,
                                                          SelectedProject.ProgramName),
                                                          StatusDescriptionType.Action));
                    // A successful compile may have just produced the image that canImport looks
                    // for, so the import command's state is checked again.
                    cmdImport.RaiseCanExecuteChanged();
                }
                else
                {
                    SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCompileFailed,
                                                          SelectedProject.ProgramName), StatusDescriptionType.Error));
                }
            }
        }

        /// <summary>
        /// Checks whether a project is selected
        /// </summary>
        /// <param name="obj"></param>
        private bool canCompileAndImport(IProgramModel obj)
        {
            if (SelectedProject != null)
                return true;
            else
                return false;
        }
        #endregion Commands

        #region Logic

        public ImportDriveUserProgrammingViewModel(TargetModel targetModel, ToolSettingsModel settingModel)
        {
            TargetModel = targetModel;
            // Looked up by string key. If the object is not an ICommand, the cast gives null and
            // no projects are loaded.
            var solutionCommand = ClassFactory.Instance.GetObject("GetSolutionInfoCommand") as ICommand;
            if (solutionCommand != null && solutionCommand.CanExecute(null))
            {
                // The command is executed before its solution info is read, and the same object is
                // then used as the solution provider.
                solutionCommand.Execute(null);
                _solutionProvider = solutionCommand as IProgrammingSolutionProvider;
                if (_solutionProvider != null && _solutionProvider.ProgrammingSolutionInfo != null)
                {
                    // Cleared first so the list holds exactly the solution's current projects.
                    Projects.Clear();
                    foreach (var prog in _solutionProvider.ProgrammingSolutionInfo.Projects)
                    {
                        Projects.Add(prog);
                    }
                }
            }
            // Initialize the commands. 
            cmdImport = new DelegateCommand<IProgramModel>(OnImport, canImport);
            cmdCompileAndImport = new DelegateCommand<IProgramModel>(OnCompileAndImport, canCompileAndImport);
            _settingsModel = settingModel;
            IsShowCompilationOutput = false;
            // CompilationOutput is assigned last, but command handlers can only run after the
            // constructor returns, so SetText always has a list to add to.
            CompilationOutput = new ObservableCollection<ProgressListItemModel>();

        }



        /// <summary>
        /// Maps Error to error logging, Action to debug, and Warning and Message to info; any other
        /// type is only added to the list. The add goes through the application dispatcher, so
        /// callers off the UI thread can use it.
        /// </summary>
        public void SetText(ProgressListItemModel StatusModel)
        {
            switch (StatusModel.StatusDescriptionType)
            {
                case StatusDescriptionType.Error:
                    log.Error(StatusModel.StatusDescripton);
                    break;
                case StatusDescriptionType.Action:
                    log.Debug(StatusModel.StatusDescripton);
                    break;
                case StatusDescriptionType.Warning:
                case StatusDescriptionType.Message:
                    log.Info(StatusModel.StatusDescripton);
                    break;
            }
            // Invoke is synchronous: the caller waits until the item has been added on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() => CompilationOutput.Add(StatusModel));
        }

        #endregion Logic
    }

}
