/*
 * Backs the Debug panel of the programming ribbon with thirteen RelayCommands, bindable button
 * labels, a hex/decimal display flag and a flag that enables the display-mode toggle. Each
 * command's CanExecute and Execute pass a task command type to the base class methods
 * IsCommandCanBeExecuted and ExecuteCommand. The active project is held through a weak reference,
 * and the panel subscribes to that project's status event. Each status event runs
 * UpdateStartButtons on the UI thread, which switches the labels between Start and Continue and
 * then re-evaluates command availability. Programming model events turn accessibility off when the
 * last project is removed and back on when a project is created.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming
{
    /// <summary>
    /// View for Programming View Panel, Debug panel.
    /// </summary>
    class GmasProgrammingDebugPanelVM : GmasProgrammingPanelBaseVM
    {
        // Fields
        private bool _isHexMode;
        /// <summary>
        /// Starts true, but the first CheckAccessibility or AccessDenied call resets it, and it
        /// only becomes true again when the tool model is visible and either display command can
        /// execute.
        /// </summary>
        private bool _isDisplayModeChangeEnabled = true;
        /// <summary>
        /// The four label fields start with the Start variants; UpdateStartButtons swaps them to
        /// the Continue variants while a run is in progress.
        /// </summary>
        private string _startDebuggingText = Properties.Resources.ProgrammingToolStripPanelDebugStartDebuggingName;
        private string _startDebuggingToolTipText = Properties.Resources.ProgrammingToolStripPanelDebugStartDebuggingComment;
        private string _startProjectText = Properties.Resources.ProgrammingToolStripPanelBuildStartProjectName;
        private string _startProjectToolTipText = Properties.Resources.ProgrammingToolStripPanelBuildStartProjectComment;

        /// <summary>
        /// Holds the active project without keeping it alive for the garbage collector; null means
        /// no active project has been set.
        /// </summary>
        private WeakReference weakRef;

        // Constructor
        /// <summary>
        /// Programming View Panel, Debug panel - Constructor
        /// </summary>
        public GmasProgrammingDebugPanelVM()
            : base()
        {
            // The initial text is the bare panel name; UpdatePanelText adds the project suffix
            // once an active project exists.
            Text = Properties.Resources.ProgrammingToolStripPanelDebugName;

            // Must run in the constructor, because RaiseCanExecuteChanged dereferences every
            // command property and would throw on any that is still null.
            InitCommands();
        }

        #region Init Commands

        /// <summary>
        /// Initialize Commands
        /// </summary>
        private void InitCommands()
        {
            // Each pair of Exec and CanExec delegates maps to the same task command type, so the
            // base class decides by type both whether a command is enabled and what runs.
            StartDebuggingCommand = new RelayCommand(StartDebuggingExec, StartDebuggingCanExec);
            StartProjectCommand = new RelayCommand(StartProjectExec, StartProjectCanExec);
            PauseDebuggingCommand = new RelayCommand(PauseDebuggingExec, PauseDebuggingCanExec);
            StopProjectCommand = new RelayCommand(StopProjectExec, StopProjectCanExec);
            SingleCycleStepCommand = new RelayCommand(SingleCycleStepExec, SingleCycleStepCanExec);
            StepIntoCommand = new RelayCommand(StepIntoExec, StepIntoCanExec);
            StepOverCommand = new RelayCommand(StepOverExec, StepOverCanExec);
            StepOutCommand = new RelayCommand(StepOutExec, StepOutCanExec);
            CycleTimingCommand = new RelayCommand(CycleTimingExec, CycleTimingCanExec);
            HexDisplayModeCommand = new RelayCommand(HexDisplayModeExec, HexDisplayModeCanExec);
            DecDisplayModeCommand = new RelayCommand(DecDisplayModeExec, DecDisplayModeCanExec);
            AttachToProjectCommand = new RelayCommand(AttachToProjectExec, AttachToProjectCanExec);
            DetachFromProjectCommand = new RelayCommand(DetachFromProjectExec, DetachFromProjectCanExec);
        }

        #endregion

        #region Command CanExec

        /// <summary>
        /// The base class answers by command type; bound controls ask again only after
        /// RaiseCanExecuteChanged raises CanExecuteChanged.
        /// </summary>
        private bool StartDebuggingCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StartDebuggingProjectTaskCommand));
        }

        private bool StartProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StartProjectTaskCommand));
        }

        private bool PauseDebuggingCanExec()
        {
            return IsCommandCanBeExecuted(typeof(PauseDebuggingProjectIECCommand));
        }

        private bool StopProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StopProjectTaskCommand));
        }

        private bool SingleCycleStepCanExec()
        {
            return IsCommandCanBeExecuted(typeof(SingleCycleProjectTaskCommand));
        }

        private bool StepIntoCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StepIntoProjectTaskCommand));
        }

        private bool StepOverCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StepOverProjectTaskCommand));
        }

        private bool StepOutCanExec()
        {
            return IsCommandCanBeExecuted(typeof(StepOutProjectTaskCommand));
        }
        private bool CycleTimingCanExec()
        {
            return IsCommandCanBeExecuted(typeof(CycleTimingRuntimeIECCommand));
        }

        /// <summary>
        /// Besides enabling the Hex command, CheckAccessibility also uses this result to decide
        /// IsDisplayModeChangeEnabled.
        /// </summary>
        private bool HexDisplayModeCanExec()
        {
            return IsCommandCanBeExecuted(typeof(HexadecimalDisplayIECCommand));
        }

        private bool DecDisplayModeCanExec()
        {
            return IsCommandCanBeExecuted(typeof(DecimalDisplayIECCommand));
        }
        private bool AttachToProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(AttachToProjectTaskCommand));
        }

        private bool DetachFromProjectCanExec()
        {
            return IsCommandCanBeExecuted(typeof(DetachFromProjectIECCommand));
        }

        #endregion

        #region Command Exec
        /// <summary>
        /// Execute Command: "Start Debugging" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StartDebuggingExec()
        {
            // Each Exec method hands only a type to the base ExecuteCommand and passes no
            // arguments.
            ExecuteCommand(typeof(StartDebuggingProjectTaskCommand));
        }
        
        /// <summary>
        /// Execute Command: "Start Project" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StartProjectExec()
        {
            ExecuteCommand(typeof(StartProjectTaskCommand));
        }
        
        /// <summary>
        /// Execute Command: "Pause Debugging" inside GMAS Programming view, Debug panel
        /// </summary>
        private void PauseDebuggingExec()
        {
            ExecuteCommand(typeof(PauseDebuggingProjectIECCommand));
        }
        
        /// <summary>
        /// Execute Command: "Stop Project" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StopProjectExec()
        {
            ExecuteCommand(typeof(StopProjectTaskCommand));
        }
        
        /// <summary>
        /// Execute Command: "Single Cyle Step" inside GMAS Programming view, Debug panel
        /// </summary>
        private void SingleCycleStepExec()
        {
            ExecuteCommand(typeof(SingleCycleProjectTaskCommand));
        }
        
        /// <summary>
        /// Execute Command: "Step Into" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StepIntoExec()
        {
            ExecuteCommand(typeof(StepIntoProjectTaskCommand));
        }

        /// <summary>
        /// Execute Command: "Step Over" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StepOverExec()
        {
            ExecuteCommand(typeof(StepOverProjectTaskCommand));
        }
        
        /// <summary>
        /// Execute Command: "Step Out" inside GMAS Programming view, Debug panel
        /// </summary>
        private void StepOutExec()
        {
            ExecuteCommand(typeof(StepOutProjectTaskCommand));
        }

        /// <summary>
        /// Execute Command: "Cycle Timing" inside GMAS Programming view, Debug panel
        /// </summary>
        private void CycleTimingExec()
        {
            ExecuteCommand(typeof(CycleTimingRuntimeIECCommand));
        }

        /// <summary>
        /// Execute Command: "HexDisplayMode" inside GMAS Programming view, Debug panel
        /// </summary>
        private void HexDisplayModeExec()
        {
            ExecuteCommand(typeof(HexadecimalDisplayIECCommand));
            // The flag is set only after ExecuteCommand returns; if that call throws, IsHexMode
            // keeps its previous value.
            IsHexMode = true;
        }

        /// <summary>
        /// Execute Command: "DecDisplayModeExec" inside GMAS Programming view, Debug panel
        /// </summary>
        private void DecDisplayModeExec()
        {
            ExecuteCommand(typeof(DecimalDisplayIECCommand));
            // Mirrors the hex handler: the flag is cleared after the decimal command call returns.
            IsHexMode = false;
        }

        private void AttachToProjectExec()
        {
            ExecuteCommand(typeof(AttachToProjectTaskCommand));
        }

        private void DetachFromProjectExec()
        {
            ExecuteCommand(typeof(DetachFromProjectIECCommand));
        }

        #endregion

        #region Utilities

        /// <summary>
        /// The override has an empty body, so event parameters are ignored and this panel changes
        /// no command data here.
        /// </summary>
        public override void CommandDataFromEventData(object[] parameters)
        {
        }

        /// <summary>
        /// Gets this panel's tooltip text.
        /// </summary>
        public override string GetToolTipText()
        {
            // With an active project named Conveyor, the result is the panel name followed by "
            // [Conveyor]"; without one, it is just the panel name.
            if (ActiveProject != null)
            {
                return Properties.Resources.ProgrammingToolStripPanelDebugName + " [" + ToolModel.ActiveProject.Name + "]";
            }
            return Properties.Resources.ProgrammingToolStripPanelDebugName;
        }

        /// <summary>
        /// UpdatePanelText
        /// </summary>
        private void UpdatePanelText()
        {
            // Uses the same "name [project]" format as the tooltip, but writes the result to the
            // bound Text property.
            Text = ActiveProject == null ? Properties.Resources.ProgrammingToolStripPanelDebugName : Properties.Resources.ProgrammingToolStripPanelDebugName + " [" + ActiveProject.Name + "]";
        }

        /// <summary>
        /// UpdateStartButtons
        /// </summary>
        private void UpdateStartButtons()
        {
            // Start debugging
            if (IsActiveProjectRunWithDebuging())
            {
                // A project running with debugging turns the Start Debugging button into Continue
                // Debugging, with matching tooltip text.
                StartDebuggingText = Properties.Resources.ProgrammingToolStripPanelDebugContinueDebuggingName;
                StartDebuggingToolTipText = Properties.Resources.ProgrammingToolStripPanelDebugContinueDebuggingComment;
            }
            else
            {
                StartDebuggingText = Properties.Resources.ProgrammingToolStripPanelDebugStartDebuggingName;
                StartDebuggingToolTipText = Properties.Resources.ProgrammingToolStripPanelDebugStartDebuggingComment;
            }

            // Start project
            if (IsActiveProjectRunWithoutDebuging())
            {
                // A plain run relabels the Start Project button to Continue Running in the same
                // way.
                StartProjectText = Properties.Resources.ProgrammingToolStripPanelBuildContinueRunningProjectName;
                StartProjectToolTipText = Properties.Resources.ProgrammingToolStripPanelBuildContinueRunningProjectComment;
            }
            else
            {
                StartProjectText = Properties.Resources.ProgrammingToolStripPanelBuildStartProjectName;
                StartProjectToolTipText = Properties.Resources.ProgrammingToolStripPanelBuildStartProjectComment;
            }

            // Labels are set first, and then availability is refreshed, so command enabled states
            // match the new run state.
            UpdateAccessibility();
        }

        /// <summary>
        /// Returns true only if a project exists, its application runs, and either the debug flag
        /// is set or the last activated task was StartDebuggingProjectTask. For example, with the
        /// application running, the debug flag false and that last task, the result is true.
        /// </summary>
        public bool IsActiveProjectRunWithDebuging()
        {
            if (ActiveProject == null) return false;
            if (!ActiveProject.IsProjectApplicationRun) return false;
            return ActiveProject.IsProjectApplicationRunDebug || ActiveProject.LastActivatedTask == typeof(GmasIEC61131Programming.Tasks.Tasks.StartDebuggingProjectTask);
        }

        /// <summary>
        /// The last-task check means a project last started through StartDebuggingProjectTask never
        /// counts as a plain run here, even if IsProjectApplicationRunWithoutDebuging is true.
        /// </summary>
        public bool IsActiveProjectRunWithoutDebuging()
        {
            if (ActiveProject == null) return false;
            if (!ActiveProject.IsProjectApplicationRun) return false;
            return ActiveProject.IsProjectApplicationRunWithoutDebuging && ActiveProject.LastActivatedTask != typeof(GmasIEC61131Programming.Tasks.Tasks.StartDebuggingProjectTask);
        }

        /// <summary>
        /// Resubscribing comes first, so the text, tooltip and accessibility steps that follow all
        /// read the new project.
        /// </summary>
        public override void ActiveProjectChanged()
        {
            ActiveProjectSubscribtion();
            UpdatePanelText();
            FireUpdateToolTipText();
            UpdateAccessibility();
        }

        private void ActiveProjectSubscribtion()
        {
            if (ActiveProject != null)
            {
                // Detaches from the outgoing project so its status events stop reaching this
                // panel. If that project was already collected, the getter returns null and
                // nothing is detached.
                ActiveProject.ProjectStatusEvent -= OnActiveProjectStatus;
            }
            // Falls back to null when either ToolModel or its active project is missing, which
            // clears the weak reference.
            ActiveProject = null == ToolModel || ToolModel.ActiveProject == null ? null : ToolModel.ActiveProject;
            if (ActiveProject != null)
            {
                // Only the current project is subscribed, because the previous handler was removed
                // above.
                ActiveProject.ProjectStatusEvent += OnActiveProjectStatus;
            }
        }

        private void OnActiveProjectStatus(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams)
        {
            // The sender, status and debugging arguments are ignored. Dispatcher.Invoke runs
            // UpdateStartButtons on the UI thread and blocks the raising thread until it finishes,
            // since that method sets bound properties and raises CanExecuteChanged.
            Application.Current.Dispatcher.Invoke(UpdateStartButtons);
        }

        public ProjectModel ActiveProject
        {
            get
            {
                // Returns null both when no project was set and when the project has been
                // garbage-collected.
                if(this.weakRef == null || !this.weakRef.IsAlive)
                {
                    return null;
                }

                return (ProjectModel)this.weakRef.Target;
            }
            set
            {
                // A null value clears the reference; any other value is wrapped in a new
                // WeakReference.
                this.weakRef = ( value == null ) ? null : new WeakReference(value);
            }

        }

        #endregion

        #region Programming Panels Accessibility
        /// <summary>
        /// ProgrammingModelEvent
        /// </summary>
        public override void ProgrammingModelEvent(ProgrammingModelEventType eventType)
        {
            // Removing the last project disables the panel, and that state persists until a
            // ProjectCreated event arrives.
            if (eventType == ProgrammingModelEventType.LastProjectRemoved)
            {
                AccessibleForProgrammingEvents = false;
                AccessDenied();
                return;
            }

            if (eventType == ProgrammingModelEventType.ProjectCreated)
            {
                // Creating a project re-enables the panel and immediately re-evaluates every
                // command.
                AccessibleForProgrammingEvents = true;
                UpdateAccessibility();
                return;
            }

            // Do not update access for others Model events
            if (AccessibleForProgrammingEvents)
            {
                // After the last project is removed, other event types are ignored until
                // ProjectCreated sets the flag again.
                UpdateAccessibility();
            }
        }

        /// <summary>
        /// UpdateAccessibility
        /// </summary>
        private void UpdateAccessibility()
        {
            //1.check if active project
            if (IsCommandDataEmpty)
            {
                // With no command data in the base class, the display toggle is disabled and
                // commands are only re-queried.
                AccessDenied();
                return;
            }

            CheckAccessibility();
        }

        /// <summary>
        /// CheckAccessibility
        /// </summary>
        private void CheckAccessibility()
        {
            // The flag is reset first, so it stays false whenever ToolModel is null or hidden, or
            // when neither display command can execute.
            IsDisplayModeChangeEnabled = false;
            if (null != ToolModel && ToolModel.Visible)
            {
                if (HexDisplayModeCanExec() || DecDisplayModeCanExec())
                {
                    IsDisplayModeChangeEnabled = true;
                }
            }

            // Notifies bound controls so each command's CanExec is evaluated again against the
            // current state.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// AccessDenied
        /// </summary>
        private void AccessDenied()
        {
            // Only the display-mode toggle is forced off; the enabled state of each command still
            // comes from its own CanExec when re-queried.
            IsDisplayModeChangeEnabled = false;
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// RaiseCanExecuteChanged
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            // Every command created in InitCommands is listed here. A command added there but not
            // here would keep a stale enabled state.
            StartDebuggingCommand.RaiseCanExecuteChanged();
            StartProjectCommand.RaiseCanExecuteChanged();
            PauseDebuggingCommand.RaiseCanExecuteChanged();
            StopProjectCommand.RaiseCanExecuteChanged();
            SingleCycleStepCommand.RaiseCanExecuteChanged();
            StepIntoCommand.RaiseCanExecuteChanged();
            StepOverCommand.RaiseCanExecuteChanged();
            StepOutCommand.RaiseCanExecuteChanged();
            CycleTimingCommand.RaiseCanExecuteChanged();
            HexDisplayModeCommand.RaiseCanExecuteChanged();
            DecDisplayModeCommand.RaiseCanExecuteChanged();
            AttachToProjectCommand.RaiseCanExecuteChanged();
            DetachFromProjectCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets True or False if the DisplayMode mode is on
        /// </summary>
        public bool IsHexMode
        {
            get
            {
                return _isHexMode;
            }
            set
            {
                // PropertyChanged is raised on every set, even when the value does not change.
                _isHexMode = value;
                OnPropertyChanged("IsHexMode");
            }
        }

        /// <summary>
        /// IsDisplayModeChangeEnabled
        /// </summary>
        public bool IsDisplayModeChangeEnabled
        {
            get
            {
                return _isDisplayModeChangeEnabled;
            }
            set
            {
                // Like IsHexMode, this setter raises PropertyChanged unconditionally.
                // CheckAccessibility can therefore raise it twice in one pass: once when resetting
                // to false and again when setting true.
                _isDisplayModeChangeEnabled = value;
                OnPropertyChanged("IsDisplayModeChangeEnabled");
            }
        }

        /// <summary>
        /// The bound label of the Start Debugging button, which UpdateStartButtons rewrites after
        /// each status event.
        /// </summary>
        public string StartDebuggingText
        {
            get
            {
                return _startDebuggingText;
            }
            set
            {
                _startDebuggingText = value;
                OnPropertyChanged("StartDebuggingText");
            }
        }

        public string StartDebuggingToolTipText
        {
            get
            {
                return _startDebuggingToolTipText;
            }
            set
            {
                _startDebuggingToolTipText = value;
                OnPropertyChanged("StartDebuggingToolTipText");
            }
        }

        /// <summary>
        /// The bound label of the Start Project button, which switches to Continue Running while
        /// the project runs without debugging.
        /// </summary>
        public string StartProjectText
        {
            get
            {
                return _startProjectText;
            }
            set
            {
                _startProjectText = value;
                OnPropertyChanged("StartProjectText");
            }
        }

        public string StartProjectToolTipText
        {
            get
            {
                return _startProjectToolTipText;
            }
            set
            {
                _startProjectToolTipText = value;
                OnPropertyChanged("StartProjectToolTipText");
            }
        }

        /// <summary>
        /// Gets or sets StartDebuggingCommand
        /// </summary>
        public RelayCommand StartDebuggingCommand { get; set; }

        /// <summary>
        /// Gets or sets StartProjectCommand
        /// </summary>
        public RelayCommand StartProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets PauseDebuggingCommand
        /// </summary>
        public RelayCommand PauseDebuggingCommand { get; set; }

        /// <summary>
        /// Gets or sets StopProjectCommand
        /// </summary>
        public RelayCommand StopProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets SingleCycleStepCommand
        /// </summary>
        public RelayCommand SingleCycleStepCommand { get; set; }

        /// <summary>
        /// Gets or sets StepIntoCommand
        /// </summary>
        public RelayCommand StepIntoCommand { get; set; }

        /// <summary>
        /// Gets or sets StepOverCommand
        /// </summary>
        public RelayCommand StepOverCommand { get; set; }

        /// <summary>
        /// Gets or sets StepOutCommand
        /// </summary>
        public RelayCommand StepOutCommand { get; set; }

        /// <summary>
        /// Gets or sets CycleTimingCommand
        /// </summary>
        public RelayCommand CycleTimingCommand { get; set; }

        /// <summary>
        /// Gets or sets HexDisplayModeCommand
        /// </summary>
        public RelayCommand HexDisplayModeCommand { get; set; }

        /// <summary>
        /// Gets or sets DecDisplayModeCommand
        /// </summary>
        public RelayCommand DecDisplayModeCommand { get; set; }

        /// <summary>
        /// Gets or sets AttachToProjectCommand
        /// </summary>
        public RelayCommand AttachToProjectCommand { get; set; }

        /// <summary>
        /// Gets or sets DetachFromProjectCommand
        /// </summary>
        public RelayCommand DetachFromProjectCommand { get; set; }

        #endregion
    }
}
