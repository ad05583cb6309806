/*
 * A view model for IEC projects on Maestro targets that lists the solution's projects, compiles
 * the selected one into the target's images folder and copies its built application file into that
 * folder. The provider comes from the class factory under "SolutionInfoIECCommand". The Command
 * and SolutionInfo properties expose that same object, so the constructor executes it and then
 * reads its projects. GetFromAndTo is shared by CanImport and OnImport: PMAS targets use the
 * little-endian application file, other targets the big-endian one. Compile and copy results,
 * including copy exceptions, are reported through SetText to the log and to CompilationOutput.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Common.Interfaces;
using SyreLio.Core.Base;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    using System;
    using System.Collections.ObjectModel;

    internal class ImportGMASUserProgrammingViewModel : ObservableObject
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ImportGMASUserProgrammingViewModel));

        private TargetModel _targetModel;
        private IProgramModel _selectedProject;
        private ObservableCollection<ProgressListItemModel> _compilationOutput;
        /// <summary>
        /// Supplies LoadSavePath, the root passed to UserProgramUtils for the images folder.
        /// </summary>
        private readonly ToolSettingsModel _settingsModel;

        /// <summary>
        /// Stays null unless the solution command ran and returned a project list.
        /// </summary>
        private BetterObservableCollection<IProgramModel> _projects;
        private bool _IsShowCompilationOutput;

        public ImportGMASUserProgrammingViewModel(TargetModel targetModel, ToolSettingsModel settingModel)
        {
            TargetModel = targetModel;
            _settingsModel = settingModel;
            _compilationOutput = new ObservableCollection<ProgressListItemModel>();
            // Unlike OnCompileAndImport in the drive view model, which sets this flag later, the
            // output panel is visible from the start.
            IsShowCompilationOutput = true;
            // Initialize the commands. 
            cmdImport = new DelegateCommand<IProgramModel>(OnImport, CanImport);
            cmdCompileAndImport = new DelegateCommand<IProgramModel>(OnCompileAndImport, CanCompileAndImport);

            SolutionProvider = ClassFactory.Instance.GetObject("SolutionInfoIECCommand") as IProgrammingSolutionProvider;
            // If the provider is null or is not an ICommand, nothing is executed and Projects
            // stays null.
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);

                if (SolutionInfo != null)
                {
                    var projectsInfo = SolutionInfo.Projects;
                    if (projectsInfo != null)
                    {
                        // The provider's projects are copied into a new collection that replaces
                        // the property's value.
                        Projects = new BetterObservableCollection<IProgramModel>(projectsInfo);
                    }
                }
            }
        }

        #region Properties

        public TargetModel TargetModel
        {
            get { return _targetModel; }
            set
            {
                _targetModel = value;
                RaisePropertyChanged("TargetModel");
            }
        }
        public IProgramModel SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                RaisePropertyChanged("SelectedProject");
                cmdImport.RaiseCanExecuteChanged();
                cmdCompileAndImport.RaiseCanExecuteChanged();
            }
        }

        public BetterObservableCollection<IProgramModel> Projects
        {
            get { return _projects; }
            set
            {
                _projects = value;
                RaisePropertyChanged("Projects");
            }
        }
        public ObservableCollection<ProgressListItemModel> CompilationOutput
        {
            get { return _compilationOutput; }
            set
            {
                _compilationOutput = value;
                RaisePropertyChanged("CompilationOutput");
            }
        }

        public IProgrammingSolutionProvider SolutionProvider
        {
            get;
            protected set;
        }
        public ICommand Command
        {
            // The provider viewed as a command; null when the provider does not implement
            // ICommand.
            get { return SolutionProvider as ICommand; }
        }

        public IProgrammingSolutionInfo SolutionInfo
        {
            // Null when no provider was obtained, so callers only need one null check.
            get { return SolutionProvider != null ? SolutionProvider.ProgrammingSolutionInfo : null; }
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
        #endregion

        #region Commands

        /// <summary>
        /// Gets command for importing the selected project image
        /// </summary>
        public DelegateCommand<IProgramModel> cmdImport { get; private set; }

        /// <summary>
        /// Enabled only for an IECProjectInfo selection on a MaestroTargetModel whose source
        /// application file exists. For example, on a PMAS target the little-endian file is
        /// checked; the destination path is ignored here.
        /// </summary>
        private bool CanImport(IProgramModel arg)
        {
            var prjInfo = SelectedProject as IECProjectInfo;
            var maestroModel = TargetModel as MaestroTargetModel;

            if (prjInfo == null || maestroModel == null)
                return false;

            string to;
            string from;
            GetFromAndTo(maestroModel, prjInfo, out from, out to);
            return File.Exists(from);
        }

        private void OnImport(IProgramModel obj)
        {
            var prjInfo = SelectedProject as IECProjectInfo;
            var maestroModel = TargetModel as MaestroTargetModel;
            if (prjInfo == null || maestroModel == null)
                return;

            string prjName = prjInfo.ProjectName;
            string to;
            string from; 
            // The returned path is the destination folder, created below if it is missing.
            var path = GetFromAndTo(maestroModel, prjInfo, out from, out to);
            try
            {
                // The folder is created inside the try block, so a failure there is reported in
                // the output list.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Checked again because the file may have disappeared since CanImport last ran; a
                // missing file is reported as an error in the list.
                if(!File.Exists(from))
                {
                    SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramDoesNotExist, from), StatusDescriptionType.Error));
                    return;
                }
                
                // Overwrite is true, so an earlier copy with the same name is replaced.
                File.Copy(from, to, true);
                SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCopyingProjectToEnviroment, prjName), StatusDescriptionType.Action));
            }
            catch (Exception exc)
            {
                // The copying message is nested inside the failure message along with the
                // exception text.
                SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramToEnviromentFailed, string.Format(Resource.ImportUserProgramCopyingProjectToEnviroment, prjName), exc.Message), StatusDescriptionType.Error));
            }
        }

        /// <summary>
        /// Returns the target's images folder under LoadSavePath and sets the copy source and
        /// destination. If IsPMAS is true, from = AppliForLittleEndian and to = folder combined
        /// with NameForLittleEndian; otherwise the big-endian pair is used.
        /// </summary>
        private string GetFromAndTo(MaestroTargetModel maestroModel, IECProjectInfo prjInfo, out string from, out string to)
        {
            var path = UserProgramUtils.GetProjectsImagesFolder(maestroModel, _settingsModel.LoadSavePath);
            if (maestroModel.IsPMAS())
            {
                from = prjInfo.AppliForLittleEndian;
                to = Path.Combine(path, prjInfo.NameForLittleEndian);
            }
            else
            {
                from = prjInfo.AppliForBigEndian;
                to = Path.Combine(path, prjInfo.NameForBigEndian);
            }
            return path;
        }

        public DelegateCommand<IProgramModel> cmdCompileAndImport { get; private set; }


        private bool CanCompileAndImport(IProgramModel arg)
        {
            // Only the selection is checked here; the solution info is checked when the command
            // runs.
            return SelectedProject != null;
        }
        private void OnCompileAndImport(IProgramModel obj)
        {
            // Returns silently, with no output line, when there is no selection or no solution
            // info.
            if (SelectedProject == null || SolutionInfo == null)
                return;
            // The compile input is the project paired with the images folder that GetFromAndTo
            // also uses for Maestro targets.
            var param = new Tuple<IProgramModel, string>(SelectedProject,UserProgramUtils.GetProjectsImagesFolder(TargetModel, _settingsModel.LoadSavePath));
            SetText(new ProgressListItemModel(string.Format(Resource.ImportUserProgramCompilingProject, SelectedProject.ProgramName), StatusDescriptionType.Action));
            string resultString;
            StatusDescriptionType descriptionType = StatusDescriptionType.Action;
            // The text returned by Compile is overwritten below by a fixed success or failure
            // message.
            bool resultCompile = SolutionInfo.Compile(param, out resultString);
            if (resultCompile)
            {
                resultString = string.Format(Resource.ImportUserProgramCompileCompletedSuccessfully, SelectedProject.ProgramName);
            }
            else
            {
                resultString = string.Format(Resource.ImportUserProgramCompileFailed, SelectedProject.ProgramName);
                descriptionType = StatusDescriptionType.Error;
            }
            SetText(new ProgressListItemModel(resultString, descriptionType));
            // Runs after every compile, whatever the result, because the source file may now
            // exist.
            cmdImport.RaiseCanExecuteChanged();
        }

        #endregion

        #region Logic

        /// <summary>
        /// Logs Error as error, Action as debug, and Warning and Message as info; any other type is
        /// only added to the list.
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
            // Adds the item on the UI thread and waits until it has been added.
            Application.Current.Dispatcher.Invoke(() => CompilationOutput.Add(StatusModel));
        }
        #endregion
    }
}
