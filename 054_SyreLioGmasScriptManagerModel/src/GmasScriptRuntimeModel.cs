namespace SyreLio.GmasScriptManager.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using SyreLio.Communication.GMAS;
    using SyreLio.GmasScriptManager.Model.Commands;
    using SyreLio.Target.Model;

    public class GmasScriptRuntimeModel : INotifyPropertyChanged
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="GmasScriptRuntimeModel"/> class.
        /// </summary>
        /// <param name="scriptModel">GMAS script model.</param>
        public GmasScriptRuntimeModel(GmasScriptModel scriptModel)
        {
            this.ScriptModel = scriptModel;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether running state of GMAS script.
        /// </summary>
        public IsRunningState IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                // The value is stored and notified even when it did not change. The
                // OnIsRunningChanged hook runs before PropertyChanged.
                _isRunning = value;
                this.OnIsRunningChanged();
                this.OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// Gets or sets GMAS communication.
        /// </summary>
        public IGMASCommunication GMASCommunication
        {
            get
            {
                return _GMAScommunication;
            }
            set
            {
                // This is a reference comparison. It raises only CommunicationChangedEvent, not
                // PropertyChanged.
                if (_GMAScommunication != value)
                {
                    _GMAScommunication = value;
                    this.OnGMASCommunicationChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets selected GMAS target.
        /// </summary>
        public TargetModel SelectedGmasTarget
        {
            get
            {
                return _selectedGmasTarget;
            }
            set
            {
                if (_selectedGmasTarget != value)
                {
                    // This event is raised before the new target is stored, so its handlers still
                    // read the old target through SelectedGmasTarget.
                    if (this.SelectedGmasTargetChangedEvent != null)
                    {
                        this.SelectedGmasTargetChangedEvent(this, null);
                    }

                    _selectedGmasTarget = value;

                    // A target change also raises CommunicationChangedEvent, even when the
                    // communication object itself stays the same.
                    this.OnGMASCommunicationChanged(this, null);
                    this.OnPropertyChanged("SelectedGmasTarget");
                }
            }
        }

        /// <summary>
        /// Gets or sets GMAS script model.
        /// </summary>
        public GmasScriptModel ScriptModel
        {
            get
            {
                return _scriptModel;
            }
            set
            {
                if (_scriptModel != value)
                {
                    // The handler is detached from the old model so it can no longer move this
                    // index. The constructor goes through this setter, so the first model is
                    // subscribed too.
                    if (_scriptModel != null)
                    {
                        _scriptModel.CurrentCommandChangedEvent -= ScriptModel_CurrentCommandChangedEvent;
                    }

                    _scriptModel = value;

                    if (_scriptModel != null)
                    {
                        _scriptModel.CurrentCommandChangedEvent += ScriptModel_CurrentCommandChangedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current command index.
        /// </summary>
        public int CurrentCommandIndex
        {
            get
            {
                return _currentCommandIndex;
            }
            // The setter raises no notification, so bound views do not see index changes.
            set
            {
                _currentCommandIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the running script state.
        /// </summary>
        public GmasScriptRunningState RunningState
        {
            get
            {
                return _runningState;
            }
            set
            {
                if (value != _runningState)
                {
                    GmasScriptRunningState oldState = _runningState;
                    _runningState = value;
                    this.OnRuningStateChanged(oldState, _runningState);
                }
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // string.Equals compares ordinally, so null and empty count as different. This
                // raises MessageChangedEvent, not PropertyChanged.
                if (!string.Equals(_errorMessage, value))
                {
                    _errorMessage = value;
                    this.OnMessageChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Gets the info message.
        /// </summary>
        public string InfoMessage
        {
            get
            {
                return _infoMessage;
            }
        }

        /// <summary>
        /// Gets or sets the command to pause on.
        /// </summary>
        public ScriptCommand CommandToPauseOn
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the current loops (which are not ended yet).
        /// </summary>
        public List<LoopCommand> CurrentLoops
        {
            get
            {
                return _currentLoops;
            }
            set
            {
                _currentLoops = value;
            }
        }

        /// <summary>
        /// Gets or sets the current loops (on axes) (which are not ended yet).
        /// </summary>
        public List<LoopOnAxesCommand> CurrentLoopsAxes
        {
            get
            {
                return _currentLoopsAxes;
            }
            set
            {
                _currentLoopsAxes = value;
            }
        }

        /// <summary>
        /// Gets or sets the last executed command.
        /// </summary>
        public ScriptCommand LastExecutedCommand
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current script execution is valid.
        /// </summary>
        public bool IsValidRunning
        {
            get 
            {
                return _isVaildRunning;
            }
            set
            {
                // IsVaildRunningEvent fires on every set, including a repeated value.
                _isVaildRunning = value;

                this.OnIsValidRunningChanged();
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Occurs when running state changed.
        /// </summary>
        public event RunningStateChangedHandler RunningStateChangedEvent;
        public delegate void RunningStateChangedHandler(GmasScriptRunningState oldState, GmasScriptRunningState newState);

        /// <summary>
        /// Occurs when a property value changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when selected gmas target changed.
        /// </summary>
        public event EventHandler SelectedGmasTargetChangedEvent;

        /// <summary>
        /// Occurs when communication changed.
        /// </summary>
        public event EventHandler CommunicationChangedEvent;

        /// <summary>
        /// Occurs when reset was completed.
        /// </summary>
        public event EventHandler ResetCompletedEvent;

        /// <summary>
        /// Occurs when message changed.
        /// </summary>
        public event EventHandler MessageChangedEvent;

        /// <summary>
        /// Occurs when IsValidRunning changed.
        /// </summary>
        public event EventHandler IsVaildRunningEvent;
        #endregion

        #region public methods

        /// <summary>
        /// Gets the current command.
        /// </summary>
        public ScriptCommand GetCurrentCommand()
        {
            int currentIndex = _currentCommandIndex;

            // This returns null for -1, which IndexOf gives when the current command is not in the
            // list, and for an index past the end. It throws if ScriptModel is null.
            if (currentIndex < 0 || currentIndex >= _scriptModel.CommandList.Count)
            {
                return null;
            }

            return this.ScriptModel.CommandList[currentIndex];
        }

        /// <summary>
        /// Resets script commands.
        /// </summary>
        public void ResetCommands()
        {
            this.CommandToPauseOn = null;
            // Emptying the loops before UpdateInfoMessage leaves the info message empty.
            this.CurrentLoops.Clear();
            this.UpdateInfoMessage();

            // The foreach cast cannot fail because the sequence is already filtered to
            // FlowScriptCommand.
            var flowScriptCommands = _scriptModel.CommandList.Where(x => x is FlowScriptCommand);
            foreach (FlowScriptCommand command in flowScriptCommands)
            {
                command.ResetProperties();
            }

            // This is raised only after every flow command has been reset.
            if (this.ResetCompletedEvent != null)
            {
                this.ResetCompletedEvent(this, null);
            }
        }

        /// <summary>
        /// Pauses the execution of current command.
        /// </summary>
        public void PauseCurrentCommand()
        {
            // Only wait commands can be paused here. Any other current command keeps running.
            if (ScriptModel.CurrentCommand is WaitCommand)
            {
                (ScriptModel.CurrentCommand as WaitCommand).PauseWait();
            }
        }

        /// <summary>
        /// Determines whether the specified state is running state (stop state, pause state or error state are not running state).
        /// </summary>
        public static bool IsRunningState(GmasScriptRunningState state)
        {
            // Run and Step are the only running states.
            return (state == GmasScriptRunningState.Run || state == GmasScriptRunningState.Step);
        }

        /// <summary>
        /// Determines whether the specified state is stopped state (such as pause state or error state).
        /// </summary>
        public static bool IsStoppedState(GmasScriptRunningState state)
        {
            // Stop, Pause and Error count as stopped. Any other state is treated as running when
            // IsRunning is derived from it.
            switch (state)
            {
                case GmasScriptRunningState.Stop:
                case GmasScriptRunningState.Pause:
                    return true;
                case GmasScriptRunningState.Error:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Goes to command.
        /// </summary>
        public void GoToCommand(ScriptCommand command)
        {
            // An unknown command sets the index to -1, and GetCurrentCommand then returns null. No
            // change notification is raised here.
            int foundIndex = ScriptModel.CommandList.IndexOf(command);
            this.CurrentCommandIndex = foundIndex;
        }

        /// <summary>
        /// Handles an exception thrown while a command ran: it is logged, and the result says
        /// whether the script halts on it (true) or goes on with the next command (false). Every
        /// command error halts the script.
        /// </summary>
        public bool HandlerError(Exception exception)
        {
            log.Error(SyreLio.GmasScriptManager.Model.Properties.Resources.GmasHandlerErrorExeption, exception);
            return true;
        }

        /// <summary>
        /// Updates the info message.
        /// </summary>
        public void UpdateInfoMessage()
        {
            var infoMessage = new StringBuilder();

            foreach (var loopCommand in this.CurrentLoops)
            {
                infoMessage.Append(loopCommand.GetLoopIterationMessage() + ", ");
            }

            if (infoMessage.Length > 0)
            {
                // This strips the trailing ", " left by the last item. For loops "A" and "B" the
                // text "A, B, " becomes "A, B". With no loops it stays empty.
                infoMessage.Remove(infoMessage.Length - 2, 2);
            }

            _infoMessage = infoMessage.ToString();

            // raise info message changed event
            this.OnMessageChanged(this, null);
        }

        /// <summary>
        /// Changes the target.
        /// </summary>
        /// <param name="communication">The communication.</param>
        /// <param name="scriptModel">The script model.</param>
        /// <param name="newGmasTarget">The new gmas target.</param>
        /// <param name="currentCommandIndex">Index of the current command.</param>
        public void ChangeTarget(IGMASCommunication communication, GmasScriptModel scriptModel, TargetModel newGmasTarget, int currentCommandIndex)
        {
            // The script model is set first so the current-command subscription moves to it. The
            // index is set last and directly, so it overrides any earlier value with no event.
            this.ScriptModel = scriptModel;
            this.SelectedGmasTarget = newGmasTarget;
            this.GMASCommunication = communication;
            this.CurrentCommandIndex = currentCommandIndex;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Called when IsRunning changed - notifies the view model.
        /// </summary>
        protected virtual void OnIsRunningChanged()
        {

        }
        #endregion

        #region private methods

        /// <summary>
        /// Called when running state for the gmas script is changed.
        /// </summary>
        /// <param name="oldState">old state.</param>
        /// <param name="newState">new state.</param>
        private void OnRuningStateChanged(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            if (IsStoppedState(newState))
            {
                this.IsRunning = SyreLio.GmasScriptManager.Model.IsRunningState.NotRunning;
            }
            else
            {
                this.IsRunning = SyreLio.GmasScriptManager.Model.IsRunningState.IsRunning;
            }

            // Every state change clears the error message, so an error text must be set after
            // RunningState, or the change to Error wipes it.
            if (!string.IsNullOrEmpty(this.ErrorMessage))
            {
                this.ErrorMessage = string.Empty;
            }
            
            // Leaving Pause means the user may have moved the position while paused, so the index
            // and the open loops are rebuilt from the script model.
            if (oldState == GmasScriptRunningState.Pause)
            {
                // A wait that was paused and is no longer the current command is reset, so it does
                // not resume with its old remaining time.
                if (this.LastExecutedCommand != ScriptModel.CurrentCommand && this.LastExecutedCommand is WaitCommand)
                {
                    (this.LastExecutedCommand as WaitCommand).ResetProperties();
                }

                // The index must be refreshed before the loops, because UpdateCurrentLoops
                // compares loop positions against CurrentCommandIndex.
                this.UpdateCurrentIndex();
                this.UpdateCurrentLoops();
            }
            
            // fire run state changed event
            if (this.RunningStateChangedEvent != null)
            {
                this.RunningStateChangedEvent(oldState, newState);
            }

            this.OnPropertyChanged("RunningState");
        }

        /// <summary>
        /// Called when gmas communication changed.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the argument.</param>
        private void OnGMASCommunicationChanged(object sender, EventArgs e)
        {
            if (this.CommunicationChangedEvent != null)
            {
                this.CommunicationChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// Called when error message changed.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">the argument.</param>
        private void OnMessageChanged(object sender, EventArgs e)
        {
            if (this.MessageChangedEvent != null)
            {
                this.MessageChangedEvent(sender, e);
            }
        }

        /// <summary>
        /// fires the IsVaildRunning chanded event
        /// </summary>
        private void OnIsValidRunningChanged()
        {
            if (this.IsVaildRunningEvent != null)
            {
                this.IsVaildRunningEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Script model on the current command on changed.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">event arguments.</param>
        private void ScriptModel_CurrentCommandChangedEvent(object sender, EventArgs e)
        {
            this.UpdateCurrentIndex();
        }

        /// <summary>
        /// Updates the current running command index.
        /// </summary>
        private void UpdateCurrentIndex()
        {
            // -1 means there is no current command.
            int currentIndex = -1;

            if (this.ScriptModel.CurrentCommand != null)
            {
                currentIndex = this.ScriptModel.CommandList.IndexOf(ScriptModel.CurrentCommand);
            }

            if (currentIndex != this.CurrentCommandIndex)
            {
                this.CurrentCommandIndex = currentIndex;
            }
        }

        /// <summary>
        /// Updates the current loops.
        /// </summary>
        private void UpdateCurrentLoops()
        {
            // Removals are collected first, because removing from CurrentLoops inside the foreach
            // would throw InvalidOperationException.
            var removedLoopsList = new List<LoopCommand>();

            foreach (var currLoop in CurrentLoops)
            {
                // A loop stays open only while the current index lies between the loop's own
                // position and its label's position, both inclusive. With no current command
                // (index -1), every loop found in the list is dropped.
                if (ScriptModel.CommandList.IndexOf(currLoop) > this.CurrentCommandIndex || ScriptModel.CommandList.IndexOf(currLoop.LabelCommand) < this.CurrentCommandIndex)
                {
                    currLoop.ResetProperties();
                    removedLoopsList.Add(currLoop);
                }
            }

            if (removedLoopsList.Count > 0)
            {
                for (int loopIndex = removedLoopsList.Count - 1; loopIndex >= 0; loopIndex--)
                {
                    this.CurrentLoops.Remove(removedLoopsList[loopIndex]);
                }

                // The info message is rebuilt only when a loop was actually dropped.
                this.UpdateInfoMessage();
            }
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="name">name of the property.</param>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region private fields

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(GmasScriptRuntimeModel));

        private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";
        private const string SCRIPT_EXCEPTION_AXIS_IS_NULL = "CommandAxisIsNull";
        private const string SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL = "PathToTableFileIsNull";
        private const string SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL = "MemHandleIsNull";
        private const string SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL = "PathToSplineFileIsNull";

        private IGMASCommunication _GMAScommunication;
        private TargetModel _selectedGmasTarget;

        private GmasScriptModel _scriptModel;
        private int _currentCommandIndex;
        private GmasScriptRunningState _runningState;
        private IsRunningState _isRunning = SyreLio.GmasScriptManager.Model.IsRunningState.NotRunning;

        private string _errorMessage = string.Empty;
        private string _infoMessage = string.Empty;
        private List<LoopCommand> _currentLoops = new List<LoopCommand>();
        private List<LoopOnAxesCommand> _currentLoopsAxes = new List<LoopOnAxesCommand>();

        // default value = false
        private bool _isVaildRunning;
        #endregion
    }
}
