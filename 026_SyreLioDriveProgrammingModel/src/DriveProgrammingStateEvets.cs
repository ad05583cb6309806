/*
 * Holds the guard, enter and exit handlers for two state machines of the drive programming tool:
 * one for debugging, attaching and running, one for building, compiling and downloading. Each
 * instance is built for a single machine, so only the matching machine field is set, and handlers
 * reach the other machine through the tool model's DebugSM and BuildSM. Target fields carry the
 * chain between states: Build_OnEnter records a download target, CompilingFinish moves on to
 * Downloading, and DownloadingFinish ends in Idle or hands off to the debug machine. Debug starts
 * that need a build wait in AttachWaitForCompilation or WaitForDownloadFinish until the build
 * handlers advance them.
 */
#region

using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Programs;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

#endregion

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// Class used to group Event handlers of a drive programming state machine
    /// </summary>
    internal class DriveProgrammingStateEvets
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveProgrammingStateEvets));

        #region Member variables

        /// <summary>
        /// Set only by the debug-machine constructor; null in an instance built for the build
        /// machine.
        /// </summary>
        private readonly StateMachine<SmPayload, DebugStates> _smDebug;
        /// <summary>
        /// Set only by the build-machine constructor; null in an instance built for the debug
        /// machine.
        /// </summary>
        private readonly StateMachine<SmPayload, BuildStates> _smBuild;
        private readonly DriveUPtoolModel _toolModel;

        /// <summary>
        /// Set on entering Compiling and cleared on CompilingFinish.
        /// </summary>
        private TargetModel _compileTarget;
        /// <summary>
        /// Non-null from Build_OnEnter until the download ends; CompilingFinish reads it to decide
        /// whether to go on to Downloading, and the finish and failure handlers clear it.
        /// </summary>
        private TargetModel _downloadTarget;
        /// <summary>
        /// Set when a debug start or attach begins and cleared on Detach; Detach_CanChangeState and
        /// DownloadingFinish test it.
        /// </summary>
        private TargetModel _debugTarget;
        /// <summary>
        /// Set when a program starts or stops running and cleared on leaving StartProgram; the
        /// payload's Target mirrors it.
        /// </summary>
        private TargetModel _startProgramTarget;

        #endregion


        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="sm">drive state machine</param>
        /// <param name="tm"> Drive UP tool</param>
        public DriveProgrammingStateEvets(StateMachine<SmPayload, DebugStates> sm, DriveUPtoolModel tm)
        {
            this._smDebug = sm;
            this._toolModel = tm;

            // Only the debug-machine instance listens to communication events, so it can reset
            // when the debugged drive drops.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(OnCommunicationEvent); // required for watch the communication state
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="sm">compile state machine</param>
        /// <param name="tm"> Drive UP tool</param>
        public DriveProgrammingStateEvets(StateMachine<SmPayload, BuildStates> sm, DriveUPtoolModel tm)
        {
            this._smBuild = sm;
            this._toolModel = tm;
        }

        #region Communication

        /// <summary>
        /// Called on communication media status change
        /// </summary>
        /// <param name="data"></param>
        private void OnCommunicationEvent(CommunicationEventData data)
        {
            //if communication disconnected and target under debugger
            if (data.TargetModel != null && data.TargetModel == _toolModel.DebugModel.Target && data.CommunicationEventType == Communication.Base.CommunicationEventType.Disconnect)
            {
                // Only a Disconnect of the very target under debug resets the machine; other
                // targets and other event types are ignored.
                log.Warn("Compunication disconnected. reseting Debug StateMachine");
                _smDebug.ChangeState(DebugStates.Idle); // Reset drive code recording machine
            }
        }
        #endregion Communication

        #region Debug

        /// <summary>
        /// Debug can start only with an active target that is connected.
        /// </summary>
        internal bool StartDebugging_CanChangeState(SmPayload payload)
        {
            if (_toolModel.ActiveTarget != null && _toolModel.ActiveTarget.Connected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes one of three paths. While the debugger is in an attach window (AttachReady,
        /// AttachStart or AttachFinished) it only calls GoDebugger. If the project needs
        /// recompiling for this target, or the program status is -2, it runs the build command and
        /// parks in WaitForDownloadFinish, so DownloadingFinish_OnEnter later moves on to
        /// StartDebuggingFinish. Otherwise it starts the debug session directly.
        /// </summary>
        internal void StartDebugging_OnEnter(SmPayload payload)
        {
            // Stored before the early return so Detach_CanChangeState sees a debug target even on
            // the attach-window path.
            if (_debugTarget != _toolModel.ActiveTarget)
                _debugTarget = _toolModel.ActiveTarget; // store the debug tagret

            var singleAxisTargetModel = _toolModel.ActiveTarget as SingleAxisTargetModel;
            var progStatus = singleAxisTargetModel.ProgramStatus;
            var debugStatus = _toolModel.DebugModel.DebuggerStatus;

            // if we are in a timewindow of self debug we don't continue to process
            if (debugStatus == DebuggerStatuses.AttachReady ||
                debugStatus == DebuggerStatuses.AttachStart ||
                debugStatus == DebuggerStatuses.AttachFinished)
            {
                _toolModel.GoDebugger();
                return;
            }

            // compilation needed when ConfigID or TargetType properties changed
            if (_toolModel.IsCompilationNeeded(_toolModel.ActiveProject, _toolModel.ActiveTarget) || progStatus == -2) 
            {
                //Actually it should be compile command, but in this special case we just need compilation and customers don't want to call build command for it.
                var buildCommand = ClassFactory.Instance.GetObject("DriveUPBuildCommand") as ICommand;
                if (buildCommand != null)
                {
                    // A disabled build command, or an active recording or data load, sends the
                    // machine back to Idle with an error message instead of building.
                    if (!buildCommand.CanExecute(_toolModel))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MAJOR, true, "StartDebugNeedBuildAndBuildNotEnabled"); // Project NOT compiled. Start Debugging failed
                        _toolModel.DebugSM.ChangeState(DebugStates.Idle);
                    }
                    else if (!DriveProgrammingUtils.IsInRecordingOrDataLoadOn(_toolModel.ActiveSingleAxisTargetModel))
                    {
                        // The state is changed before Execute, so the machine is already waiting
                        // if the build's finish handlers run during Execute.
                        _toolModel.DebugSM.ChangeState(DebugStates.WaitForDownloadFinish);
                        buildCommand.Execute(_toolModel);                                       // compile current active program
                    }
                    else
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MAJOR, true, "StartDebugNeedBuild");      // Project NOT compiled. Start Debugging failed
                        _toolModel.DebugSM.ChangeState(DebugStates.Idle);
                    }
                }
                else
                    log.Error("Can not create build command");
            }
            else // program compiled and  no change in source since compilation
            {
                if (!_toolModel.StartDebugSession(singleAxisTargetModel, _toolModel.ActiveProject)) // start debugging failed
                {
                    // The communication layer's last error text is parsed; only a numeric 42 gets
                    // its own message, and every failure goes to StartDebuggingError.
                    string error = _toolModel.ActiveTarget.Communication.GetInfo().LastError;

                    if (!string.IsNullOrEmpty(error))
                    {
                        int err = 0;
                        if (int.TryParse(error, out err))
                        {
                            if (err == 42) //Error code 42: program main was not found in the running program.
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MAJOR, true, "nomain");
                            }
                        }
                    }
                    _toolModel.DebugSM.ChangeState(DebugStates.StartDebuggingError); // goto start debug with errors state
                }
            }
        }

        /// <summary>
        /// Reached after a build and download started from StartDebugging; starts the session on
        /// the active target and moves to RunUnderDebug, or to StartDebuggingError on failure.
        /// </summary>
        internal void StartDebuggingFinish_OnEnter(SmPayload payload)
        {
            if (_toolModel.StartDebugSession(_toolModel.ActiveTarget, _toolModel.ActiveProject))
            {
                _toolModel.DebugSM.ChangeState(DebugStates.RunUnderDebug);
                DriveProgrammingUtils.OutputDebugMessage(_toolModel, "Program '{0}' on drive '{1}' started debug");
            }
            else
            {
                _toolModel.DebugSM.ChangeState(DebugStates.StartDebuggingError);
            }
        }

        /// <summary>
        /// An error break returns the debug machine straight to Idle.
        /// </summary>
        internal void DebugBreakOnError_OnEnter(SmPayload payload)
        {
            _smDebug.ChangeState(DebugStates.Idle);
        }

        #endregion

        #region Run

        internal bool StartProgram_CanChangeState(SmPayload payload)
        {
            if (_toolModel.ActiveTarget != null && _toolModel.ActiveTarget.Connected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the running target both here and in the payload; StartProgram_OnExit clears
        /// both.
        /// </summary>
        internal void StartProgram_OnEnter(SmPayload payload)
        {
            _startProgramTarget = _toolModel.ActiveTarget;
            payload.Target = _toolModel.ActiveTarget;
            DriveProgrammingUtils.OutputDebugMessage(_toolModel, "Program '{0}' on drive '{1}' started running");
        }

        internal void StartProgram_OnExit(SmPayload payload)
        {
            _startProgramTarget = null;
            payload.Target = null;
        }

        #endregion

        #region Attach debugger

        internal bool AttachStart_CanChangeState(SmPayload payload)
        {
            if (_toolModel.ActiveTarget != null && _toolModel.ActiveTarget.Connected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compiles first when the debug project is in Flash mode, when the active project is
        /// linked to the active target and needs recompiling, or when the drive program no longer
        /// matches the source. The machine then waits in AttachWaitForCompilation until
        /// CompilingFinish_OnEnter moves it to AttachFinish. Otherwise it goes straight to
        /// AttachFinish. If the compile command is missing or cannot execute, no state change is
        /// made here, and with no debug model nothing happens.
        /// </summary>
        internal void AttachStart_OnEnter(SmPayload payload)
        {
            _debugTarget = _toolModel.ActiveTarget; // store the debug tagret
            DebugModel debugModel = _toolModel.DebugModel;

            if (debugModel != null)
            {
                bool needCompile = (debugModel.ProjectModel != null && debugModel.ProjectModel.Mode == CompilationMode.Flash) || // in flash project need compile every time
                                    (_toolModel.ActiveProject != null && _toolModel.IsLinked(_toolModel.ActiveProject, _toolModel.ActiveTarget) && _toolModel.IsCompilationNeeded(_toolModel.ActiveProject, _toolModel.ActiveTarget))  // compilation needed when ConfigID or TargetType properties changed
                                    || !_toolModel.CheckDriveProgramCorrespondToSourceCode(); // If program was changed, automaticly compile via dual port memory

                // if compilation required do it and start attach process immediate after finish of compilation
                if (needCompile)
                {
                    var compileCommand = ClassFactory.Instance.GetObject("DriveUPCompileCommand") as ICommand;
                    if (compileCommand != null && compileCommand.CanExecute(_toolModel))
                    {
                        compileCommand.Execute(_toolModel);
                        _toolModel.DebugSM.ChangeState(DebugStates.AttachWaitForCompilation);
                    }
                }
                else // compilation and download are not required just start attach process
                {
                    _toolModel.DebugSM.ChangeState(DebugStates.AttachFinish);
                }
            }
        }

        /// <summary>
        /// Performs the attach through the tool model, whether it is reached directly or after
        /// compilation or download.
        /// </summary>
        internal void AttachFinish_onEnter(SmPayload payload)
        {
            _toolModel.AttachDebugger();
        }

        #endregion

        #region Detach debugger

        /// <summary>
        /// Detach is allowed only after a debug or attach start has stored a debug target in this
        /// instance.
        /// </summary>
        internal bool Detach_CanChangeState(SmPayload payload)
        {
            if (_debugTarget != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the debug target so a later download finish no longer hands off to AttachFinish,
        /// then returns the machine to Idle.
        /// </summary>
        internal void Detach_OnEnter(SmPayload payload)
        {
            _debugTarget = null;
            _smDebug.ChangeState(DebugStates.Idle);
        }

        #endregion Detach debugger

        #region Attach debugger

        /// <summary>
        /// Clears the payload's target; a null payload is tolerated.
        /// </summary>
        internal void Idle_OnEnter(SmPayload payload)
        {
            if (payload != null)
                payload.Reset();
        }

        #endregion

        #region Build

        /// <summary>
        /// Records the compile target and moves straight on to CompilingStarted.
        /// </summary>
        internal void Compiling_OnEnter(SmPayload payload)
        {
            _compileTarget = _toolModel.ActiveTarget; // store the compilation tagret

            _smBuild.ChangeState(BuildStates.CompilingStarted);
        }

        /// <summary>
        /// Goes on to download only when Build_OnEnter left a download target; a compile with no
        /// download target returns the build machine to Idle. Separately, a debug machine waiting
        /// in AttachWaitForCompilation is moved on to AttachFinish.
        /// </summary>
        internal void CompilingFinish_OnEnter(SmPayload payload)
        {
            _compileTarget = null;

            if (_downloadTarget != null)               // target for download exist so go to download
            {
                // A refused download (drive no longer connected) drops the target, so a later
                // compile does not download.
                if (!_smBuild.ChangeState(BuildStates.Downloading))
                    _downloadTarget = null;
            }
            else
                _smBuild.ChangeState(BuildStates.Idle);

            /* Debug */
            if (_toolModel.DebugSM.IsCurrentState(DebugStates.AttachWaitForCompilation))
            {
                _toolModel.DebugSM.ChangeState(DebugStates.AttachFinish);
            }
        }

        /// <summary>
        /// Drops any pending download and sends a debug start that was waiting for the build back
        /// to Idle; the build machine's state is not changed here.
        /// </summary>
        internal void CompilingError_OnEnter(SmPayload payload)
        {
            _downloadTarget = null;

            if (_toolModel.DebugSM.IsCurrentState(DebugStates.WaitForDownloadFinish))
            {
                _toolModel.DebugSM.ChangeState(DebugStates.Idle);
            }
        }
        #endregion
        #region download
        internal bool Downloading_CanChangeState(SmPayload payload)
        {
            if (_toolModel.ActiveTarget != null && _toolModel.ActiveTarget.Connected)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A single-axis target is prepared before downloading: status 0 or 1 sends KL with a 500
        /// ms timeout and then CP with 15 s, any other status above -2 sends only CP, and -2 or
        /// lower sends nothing. For example status 1 gives KL then CP, and status -1 gives CP only.
        /// The image path from the active project and target is then passed to DownloadProgram.
        /// </summary>
        internal void Downloading_OnEnter(SmPayload payload)
        {
            SingleAxisTargetModel am = _toolModel.ActiveTarget as SingleAxisTargetModel;
            string st;
            string err;
            if (am != null)
            {
                // kill program if running and continue program counter if debuging
                if (am.ProgramStatus == 0 || am.ProgramStatus == 1) // STOPPED,RUNNING
                {
                    am.SendCommandCheckErr("KL", out st, out err, 500);
                    am.SendCommandCheckErr("CP", out st, out err, 15000); //15 sec continue program
                }
                else if (am.ProgramStatus > -2) // not FeedBack Auto Phasing, Power Auto Phasing
                {
                    am.SendCommandCheckErr("CP", out st, out err, 15000); //15 sec continue program
                }
            }
            string path = DriveProgrammingUtils.GetImagePath(_toolModel.ActiveProject, am);
            _toolModel.DownloadProgram(path);
        }

        internal void DownloadingStarted_OnEnter(SmPayload payload)
        {
        }

        /// <summary>
        /// Clears the download target, then hands off to the debug machine's AttachFinish when a
        /// debug target is stored, and otherwise returns the build machine to Idle. A debug start
        /// parked in WaitForDownloadFinish is then moved on to StartDebuggingFinish.
        /// </summary>
        internal void DownloadingFinish_OnEnter(SmPayload payload)
        {
            _downloadTarget = null;

            if (_debugTarget != null)               // target for debug
                _toolModel.DebugSM.ChangeState(DebugStates.AttachFinish);
            else
                _smBuild.ChangeState(BuildStates.Idle);

            /* Debug */
            if (_toolModel.DebugSM.IsCurrentState(DebugStates.WaitForDownloadFinish))
            {
                _toolModel.DebugSM.ChangeState(DebugStates.StartDebuggingFinish);
            }
        }

        /// <summary>
        /// Drops the pending download and returns the build machine to Idle; a debug machine
        /// waiting for the download is not changed here.
        /// </summary>
        internal void DownloadFailed_OnEnter(SmPayload payload)
        {
            log.Error("download failed");
            _downloadTarget = null;
            _smBuild.ChangeState(BuildStates.Idle);
        }
        #endregion download

        #region Build

        /// <summary>
        /// Building needs a connected single-axis active target, an active project with a program
        /// path, and SelectedIsActive() returning true.
        /// </summary>
        internal bool Build_CanChangeState(SmPayload payload)
        {
            SingleAxisTargetModel am = _toolModel.ActiveTarget as SingleAxisTargetModel;
            DriveProjectModel prj = _toolModel.ActiveProject;

            if (am == null || !am.Connected || prj == null || string.IsNullOrEmpty(prj.ActiveProgramPath) || !_toolModel.SelectedIsActive())
                return false;

            // Verify that there is no operation on the project
            if (am.CurrentStatus.ProgramStatus != ProgramStatus.PowerAutoPhasing && am.CurrentStatus.ProgramStatus != ProgramStatus.Stopped)
                return false;
            return true;
        }

        /// <summary>
        /// Records the active target as the download target before compiling, so CompilingFinish
        /// continues into Downloading. If a recording or data load is on, it shows an error, clears
        /// that target and returns the build machine to Idle. A missing compile command is only
        /// logged, and the state is left unchanged.
        /// </summary>
        internal void Build_OnEnter(SmPayload payload)
        {
            var am = _toolModel.ActiveTarget as SingleAxisTargetModel;

            _downloadTarget = _toolModel.ActiveTarget;

            var compileCommand = ClassFactory.Instance.GetObject("DriveUPCompileCommand") as ICommand;

            if (compileCommand != null)
            {
                if (!DriveProgrammingUtils.IsInRecordingOrDataLoadOn(am))
                    compileCommand.Execute(_toolModel);
                else
                {
                    // Project NOT compiled. Start Debugging failed
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MAJOR, true, "StartDebugNeedBuild");
                    _downloadTarget = null;
                    _toolModel.BuildSM.ChangeState(BuildStates.Idle);
                }
            }
            else
                log.Error("Can not create compiler command");
        }
        #endregion Build

        #region Debugging

        internal void DebugPauseStart_OnEnter(SmPayload payload)
        {
        }
        #endregion Debugging

        #region stop run

        /// <summary>
        /// Returns the build machine to Idle, records the stopped target in the field and the
        /// payload, then writes the stop message.
        /// </summary>
        internal void StopRun_OnEnter(SmPayload payload)
        {
            _toolModel.BuildSM.ChangeState(BuildStates.Idle);
            _startProgramTarget = _toolModel.ActiveTarget;
            payload.Target = _toolModel.ActiveTarget;
            DriveProgrammingUtils.OutputDebugMessage(_toolModel, "Program '{0}' on drive '{1}' stopped running");
        }

        #endregion
    }
}
