/*
 * Holds three dirty-tracked collections of user programs and builds the file paths and compiler
 * settings used for them. Each collection setter moves the DirtyChanged subscription from the old
 * collection to the new one, so only the current collection calls OnDirtyChanged. UserProgramUtils
 * builds the images folder from a base path, the user programs directory name from
 * WFDEnvironmentMainItemsContext and the target type. It then adds the project name with an .img
 * extension. CreateCompilerSettings combines these paths with the target's compiler folder and
 * personality.
 */
using System.IO;
using SyreLio.Core.Base;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model.Properties;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;
using DraleLix.Drive.EASComponents.DriveCompiler;
using DraleLix.Drive.EASComponents.Personality;
using SyreLio.Common.Interfaces;
using SyreLio.Common.Interfaces.DriveProgramming;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class UserProgramsModel : WFDPageModelBase
    {
        #region Fields

        private NotifyDirtyCollection<UserProgramBase> _drivePrograms;
        private NotifyDirtyCollection<UserProgramBase> _gmasIECPrograms;
        private NotifyDirtyCollection<UserProgramBase> _gmasC_CPP_Programs;

        #endregion

        #region Properties

        public NotifyDirtyCollection<UserProgramBase> DrivePrograms
        {
            get { return _drivePrograms; }
            // Assigning the same instance again does nothing, so there is no second subscription
            // and no extra change notification.
            set
            {
                if (_drivePrograms != value)
                {
                    // Unsubscribing here stops a replaced collection from still calling
                    // OnDirtyChanged.
                    if (_drivePrograms != null)
                        _drivePrograms.DirtyChanged -= OnDirtyChanged;

                    _drivePrograms = value;

                    // Null is accepted; it clears the collection and leaves no subscription.
                    if (_drivePrograms != null)
                        _drivePrograms.DirtyChanged += OnDirtyChanged;

                    // The notification is raised after the swap, so listeners that read the
                    // property see the new collection.
                    OnPropertyChanged("DrivePrograms");
                }
            }
        }

        /// <summary>
        /// Uses the same swap-and-resubscribe steps as DrivePrograms, for GMAS IEC programs.
        /// </summary>
        public NotifyDirtyCollection<UserProgramBase> GmasIECPrograms
        {
            get { return _gmasIECPrograms; }
            set
            {
                if (_gmasIECPrograms != value)
                {
                    if (_gmasIECPrograms != null)
                        _gmasIECPrograms.DirtyChanged -= OnDirtyChanged;

                    _gmasIECPrograms = value;

                    if (_gmasIECPrograms != null)
                        _gmasIECPrograms.DirtyChanged += OnDirtyChanged;

                    OnPropertyChanged("GmasIECPrograms");
                }
            }
        }

        /// <summary>
        /// Uses the same swap-and-resubscribe steps as DrivePrograms, for GMAS C/C++ programs.
        /// </summary>
        public NotifyDirtyCollection<UserProgramBase> GmasC_CPP_Programs
        {
            get { return _gmasC_CPP_Programs; }
            set
            {
                if (_gmasC_CPP_Programs != value)
                {
                    if (_gmasC_CPP_Programs != null)
                        _gmasC_CPP_Programs.DirtyChanged -= OnDirtyChanged;

                    _gmasC_CPP_Programs = value;

                    if (_gmasC_CPP_Programs != null)
                        _gmasC_CPP_Programs.DirtyChanged += OnDirtyChanged;

                    OnPropertyChanged("GmasC_CPP_Programs");
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Helper class for path handling of user programs
    /// </summary>
    public static class UserProgramUtils
    {
        /// <summary>
        /// Returns the complete folder path.
        /// </summary>
        public static string GetProjectsImagesFolder(TargetModel target, string basePath)
        {
            // Single-axis targets get one folder per firmware version. For example, basePath "ws"
            // and FirmwareVersion "1.2" give ws, then the user programs directory, then the drive
            // program directory, then 1.2.
            if (target is SingleAxisTargetModel && !string.IsNullOrEmpty(basePath))
            {
                return Path.Combine(basePath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.UserPrograms), Resources.DriveUserProgramDirectory, (target as SingleAxisTargetModel).FirmwareVersion);
            }

            if (target is MaestroTargetModel && !string.IsNullOrEmpty(basePath))
            {
                // Maestro targets share one GMAS program folder with no version level.
                return Path.Combine(basePath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.UserPrograms), Resources.GmasUserProgramDirectory);
            }
            
            // Any other target, or a null or empty base path, gives an empty string rather than
            // null.
            return string.Empty;
        }

        public static string GetImagePath(IProgramModel programModel, TargetModel targetModel, string basePath)
        {
            string fileName = null;
            // When the folder is empty, Path.Combine returns only the file name, so the result is
            // relative, for example "Prog.img".
            fileName = Path.Combine(GetProjectsImagesFolder(targetModel, basePath), GetProjectName(programModel) + ".img");
            
            return fileName;
        }

        public static string GetProgramPath(IProgramModel programModel)
        {
            string path = null;

            // Only drive projects carry an active program path; any other model gives null.
            if (programModel is IDriveProjectModel)
                path = (programModel as IDriveProjectModel).ActiveProgramPath;

            return path;
        }

        public static string GetProjectName(IProgramModel programModel)
        {
            // Drops both the directory and the extension: a ProgramName of "dir\Prog.prg" gives
            // "Prog".
            return (Path.GetFileNameWithoutExtension(programModel.ProgramName));
        }

        public static string GetUserProgramImagePath(IProgramModel programModel, string basePath)
        {
            string path = string.Empty;

            // Returns the full name of ProgramProp only for a ProgramModel whose name is not the
            // None notation. In every other case it returns an empty string, and basePath is not
            // used.
            if (programModel != null && programModel is ProgramModel)
            {
                var userProgram = programModel as ProgramModel;
                if (userProgram != null && userProgram.ProgramProp != null && 
                    userProgram.ProgramProp != null && userProgram.ProgramName != Core.Base.Strings.NotationConventions.None)
                    path = userProgram.ProgramProp.FullName;
            }

            return path;
        }



        /// <summary>
        /// Builds one CompilerSettings from the program path, the image path under loadSavePath,
        /// the target's personality and its compiler folder.
        /// </summary>
        public static CompilerSettings CreateCompilerSettings(IProgramModel project, TargetModel target, string loadSavePath)
        {
            var compilerFolderPath = target.GetCompilerPath();
            // For a target that is not a SingleAxisTargetModel, the cast gives null, and that null
            // is what the personality repository receives.
            var compilerSettings = new CompilerSettings
                                   {
                                       ProgramPath = GetProgramPath(project),
                                       ProgramImagePath = GetImagePath(project, target, loadSavePath),
                                       Personality = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(target as SingleAxisTargetModel),
                                       CompilerFolder = compilerFolderPath,
                                       ForceRecreationOfCompilerFiles = false,
                                       ApplyPersonalityInfo = true,
                                       Tag = GetProjectName(project),
                                       Verbose = true,
                                       DebugMode = false
                                   };

            // Replaces the initial false with the result of NeedToCreateCompilerFiles, which
            // receives the fully filled settings object.
            compilerSettings.ForceRecreationOfCompilerFiles = CompilerSettings.NeedToCreateCompilerFiles(compilerSettings);

            return compilerSettings;
        }
    }
}
