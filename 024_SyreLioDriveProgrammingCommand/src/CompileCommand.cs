/*
 * Builds the current project's active program with the drive compiler and reports progress through
 * the model's build state machine. CanExecute asks for a model, a state machine that can move to
 * Compiling, and a project whose active program file exists on disk. For a connected single-axis
 * target, it also asks that the debugger is not running on that target while it debugs this
 * project or loads data. Execute picks a personality, and whether personality info is applied,
 * from the target type and connection state. It then saves the program's editor if it has unsaved
 * changes, fills CompilerSettings and calls DriveCompiler.Build with the model's
 * OnCompilerResponse as callback. Exceptions inside are logged, not rethrown, and the finally
 * block always logs the exit.
 */
namespace SyreLio.DriveProgramming.Command
{
    using global::Common.Logging;
    using SyreLio.Controller.Command;
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;
    using SyreLio.Target.Model;
    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.Drive.EASComponents.DriveCompiler;
    using DraleLix.Drive.EASComponents.Personality;
    using SyreLio.Target.Model.TargetDevices;
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Input;

    public class CompileCommand : CommandImpl
    {
        /// <summary>
        /// One logger is shared by all instances of the command.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CompileCommand));

        public override void Execute(object parameter)
        {
            try
            {
                log.Debug("Strat CompileCommand");
                DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
                if (!this.CanExecute(parameter))
                {
                    log.Debug("CanExecute(parameter) == false");
                    return;
                }

                if (driveModel != null)
                {
                    DriveProjectModel projectModel = null;
                    try
                    {
                        // The project model is looked up again here and is not carried over from
                        // CanExecute.
                        projectModel = DriveProgrammingUtils.GetProjectModel(driveModel);
                        
                        if (projectModel != null)
                        {
                            // The compiler folder depends on the active target; whether it exists
                            // on disk decides applyPersonalityInfo below.
                            string compilerFolder = PersonalityUtils.GetCompilerPath(driveModel.ActiveTarget);
                            DrivePersonalityModel personality = null;
                            bool applyPersonalityInfo = false;

                            // TargetType.Unknown stays in place when there is no active target,
                            // which sends control to the default-personality branch.
                            TargetType targetType = TargetType.Unknown;
                            if (driveModel.ActiveTarget != null)
                            {
                                targetType = driveModel.ActiveTarget.TargetType;
                                // Only a single-axis target has its own personality.
                                SingleAxisTargetModel singleAxisTarget = driveModel.ActiveTarget as SingleAxisTargetModel;
                                if (singleAxisTarget != null)
                                {
                                    personality = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(singleAxisTarget);
                                }
                            }

                            // Plain and complex simulated targets compile without a personality:
                            // any personality fetched above is dropped and applyPersonalityInfo
                            // stays false.
                            if (targetType == TargetType.SimulatedTarget || targetType == TargetType.ComplexSimulatedTarget)
                            {
                                personality = null;
                            }
                            else if (driveModel.ActiveTarget == null || !driveModel.ActiveTarget.Connected && targetType != TargetType.SimulatedTarget)
                            {
                                // Reached with no active target or a disconnected one (simulated
                                // types took the first branch), so the repository's default
                                // motion-device personality replaces the target's own.
                                personality = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.MOTION_DEVICE);
                                if (!Directory.Exists(compilerFolder))
                                {
                                    applyPersonalityInfo = true; // If no default folders, make sure a new one is generated.
                                }
                            }
                            else
                            {
                                // For a connected, non-simulated target, its own personality is
                                // kept, and personality info is applied only when the compiler
                                // folder does not exist yet.
                                applyPersonalityInfo = !Directory.Exists(compilerFolder);
                            }
                            
                            IProgramEditorModel di = null;

                            ICommand caller;
                            // Only the editor showing the active program path is saved, so unsaved
                            // edits in other open editors are not written before the build.
                            di = driveModel.ProgramTabsModel.GetEditorModel(projectModel.ActiveProgramPath);
                            if (di != null && di.IsChanged)
                            {
                                // SaveFileCommand is resolved from the command repository; if it
                                // cannot be found, an error is logged and the build goes on with
                                // the file as it is on disk.
                                caller = CommandRepository.Instance.GetCommand(typeof(SaveFileCommand));
                                if (caller != null)
                                {
                                    caller.Execute(di);
                                }
                                else
                                {
                                    log.Error("Can not create [SaveFileCommand] command");
                                }
                            }

                            // ForceRecreationOfCompilerFiles starts out false and is computed in
                            // the next step from the finished settings.
                            CompilerSettings settings = new CompilerSettings()
                            {
                                ProgramPath = projectModel.ActiveProgramPath,
                                ProgramImagePath = DriveProgrammingUtils.GetImagePath(projectModel, driveModel.ActiveTarget),
                                Personality = personality,
                                CompilerFolder = compilerFolder,
                                ForceRecreationOfCompilerFiles = false,
                                ApplyPersonalityInfo = applyPersonalityInfo,
                                Tag = projectModel.ProjectName,
                                Verbose = true,
                                DebugMode = projectModel.Mode == CompilationMode.DEBUG,
                            };
                                
                            // NeedToCreateCompilerFiles receives the complete settings, so it sees
                            // the folder, personality and paths chosen above.
                            settings.ForceRecreationOfCompilerFiles = CompilerSettings.NeedToCreateCompilerFiles(settings);

                            // When the compiler files are recreated, personality info is always
                            // applied, even if the branches above left it false.
                            if (settings.ForceRecreationOfCompilerFiles)
                            {
                                settings.ApplyPersonalityInfo = true;
                            }

                            // The state moves to Compiling before Build; CanExecute has already
                            // checked that this transition is allowed.
                            driveModel.BuildSM.ChangeState(BuildStates.Compiling);

                            CompileResponse result = DriveCompiler.Build(settings, new DriveCompiler.CompileResponseCallback(driveModel.OnCompilerResponse));

                            // For NothingToBuild, Execute forwards the response itself and walks
                            // the state machine through CompilingFinish back to Idle; for any
                            // other response this method leaves the state at Compiling.
                            if (result.Response == ResponseType.NothingToBuild)
                            {
                                driveModel.OnCompilerResponse(result);
                                driveModel.BuildSM.ChangeState(BuildStates.CompilingFinish);
                                driveModel.BuildSM.ChangeState(BuildStates.Idle);
                            }
                        }
                        else
                        {
                            MessagePanel.ShowErrorMessagePanel("Compile Command", "Invalid source detected. Project " + projectModel.ProjectName + " not contain program path.", MessageBoxButtons.OK);
                        }
                    }
                    catch(Exception ex)
                    {
                        // An exception during personality selection, saving or building is logged
                        // here, and the build state is not reset.
                        log.Error(ex.ToString());
                    }
                }
            }
            finally
            {
                log.Debug("Exit CompileCommand");
            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;

            if (driveModel == null)
            {
                return false;
            }

            // The state-machine gate is applied only when BuildSM is not null.
            if (driveModel.BuildSM != null)
            {
                if (!driveModel.BuildSM.CanChangeState(BuildStates.Compiling))
                {
                    return false;
                }
            }

            DriveProjectModel projectModel = DriveProgrammingUtils.GetProjectModel(driveModel);
            // Compiling needs a non-empty active program path that points to an existing file.
            if (projectModel == null || string.IsNullOrEmpty(projectModel.ActiveProgramPath) || !File.Exists(projectModel.ActiveProgramPath))
            {
                return false;
            }

            SingleAxisTargetModel target = driveModel.ActiveTarget as SingleAxisTargetModel;
            // Without a single-axis target, compiling is allowed; Execute then builds without a
            // target's own personality (none for a simulated target, the default one offline).
            if (target == null)
            {
                return true;
            }

            /// Check if compilation is enabled
            if (!driveModel.BuildSM.CanChangeState(BuildStates.Compiling))
            {
                return false;
            }

            // For a connected target, compiling is refused when the debugger is running on this
            // same target and either the debug session uses this project or data loading is on.
            if (target != null && target.Connected)
            {
                if ((driveModel.DebugModel != null && driveModel.DebugModel.ProjectModel == projectModel && driveModel.DebugModel.IsRunning()) || target.DataLoadOn)
                {
                    // on Debug and is running
                    if (driveModel.DebugModel.IsRunning() && driveModel.DebugModel.Target == target)
                    {
                        return false;
                    }
                }
            }

            // Every other combination, including a disconnected single-axis target, allows
            // compiling.
            return true;
        }
    }
}
