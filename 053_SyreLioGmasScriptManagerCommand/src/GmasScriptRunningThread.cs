/*
 * Runs a script on one background thread driven by the runtime model's RunningState. Start
 * attaches to the runtime model and creates the thread once. RunMethod then loops: it blocks on a
 * ManualResetEvent and dispatches on the current state. A state change from a state that
 * IsStoppedState accepts into one that IsRunningState accepts sets the event, and handling Stop,
 * Pause or Error resets it so the loop blocks again. RunCommand executes the current command;
 * NextCommand advances the index, skips commented commands, and switches to Pause or Stop at a
 * pause point or at the end of the script.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.ErrorProcessing;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.Properties;
using System;
using System.Linq;
using System.Threading;

namespace SyreLio.GmasScriptManager.Command
{
    public class GmasScriptRunningThread
    {
        /// <summary>
        /// This is the message of the exception thrown for an invalid visible axis property. It
        /// reaches HandlerError and OnHandleError like any other failure.
        /// </summary>
        private const String SCRIPT_EXCEPTION_AXIS_IS_NULL = "CommandAxisIsNull";
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger
                            (typeof(GmasScriptRunningThread));

        /// <summary>
        /// The event starts unsignalled, so the loop stays blocked until a running state sets it.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);
        private Thread _thread;
        private GmasScriptRuntimeModel _runtimeModel;
        private GmasScriptRuntimeModel RuntimeModel
        {
            get
            {
                return _runtimeModel;
            }
            // Moving the handler from the old model to the new one keeps state changes of a
            // replaced model from driving this thread.
            set
            {
                if (_runtimeModel != null)
                {
                    UnregisterRuntimeModelEvents();
                }
                _runtimeModel = value;
                if (_runtimeModel != null)
                {
                    RegisterRuntimeModelEvents();
                }
            }
        }

        public void Start(GmasScriptRuntimeModel runtimeModel)
        {
            if (runtimeModel != null)
            {
                RuntimeModel = runtimeModel;
                // A second Start only swaps the runtime model; the existing thread keeps looping
                // and reads the new field.
                if (_thread == null)
                {
                    _thread = new Thread(this.RunMethod) { Name = "GMAS Script Running", IsBackground = true };
                    _thread.Start();
                }
            }
        }

        public void Stop()
        {
            if (_thread != null)
            {
                // Abort raises ThreadAbortException inside the endless loop, its only exit. Join
                // waits for the thread to end before the field is cleared, so that Start can
                // create a fresh thread.
                _thread.Abort();
                _thread.Join();
                _thread = null;
            }
        }

        // Resume
        private void StartRunning()
        {
            _resetEvent.Set();
        }

        // Stop
        private void StopRunning()
        {
            // After the reset, the loop blocks at WaitOne on its next pass until a running state
            // sets the event again.
            _resetEvent.Reset();
            _runtimeModel.ResetCommands();
        }

        //Pause
        private void PauseRunning()
        {
            _resetEvent.Reset();
            _runtimeModel.PauseCurrentCommand();
        }

        public void RunMethod()
        {
            while (true)
            {
                // While the event is set this call returns at once, so Run executes one command
                // per pass with a 10 ms sleep between passes.
                _resetEvent.WaitOne();
                switch (_runtimeModel.RunningState)
                {
                    case GmasScriptRunningState.Stop:
                        StopRunning();
                        break;
                    case GmasScriptRunningState.Run:
                        RunCommand();
                        break;
                    case GmasScriptRunningState.Pause:
                        PauseRunning();
                        break;
                    case GmasScriptRunningState.Step:
                        this.Step();
                        break;
                    // An error is handled like Stop: the loop blocks and the commands are reset.
                    case GmasScriptRunningState.Error:
                        StopRunning();
                        break;
                }

                Thread.Sleep(10);
            }
        }

        private void Step()
        {
            // The first step only selects the first command and pauses without executing it; each
            // later step runs one command.
            if (RuntimeModel.ScriptModel.CurrentCommand == null)
            {
                RuntimeModel.ScriptModel.CurrentCommand = RuntimeModel.GetCurrentCommand();
                RuntimeModel.RunningState = GmasScriptRunningState.Pause;
            }
            else
            {
                int index = RuntimeModel.CurrentCommandIndex;
                this.RunCommand();

                // The run pauses only if the index moved and the command left the state at Step.
                // With 5 commands, an index of 3 gives Pause and an index of 5 gives Stop.
                if (RuntimeModel.RunningState == GmasScriptRunningState.Step && index != RuntimeModel.CurrentCommandIndex)
                {
                    //If the last command has been running, the new status is Stopping
                    if (RuntimeModel.CurrentCommandIndex < RuntimeModel.ScriptModel.CommandList.Count)
                    {
                        RuntimeModel.RunningState = GmasScriptRunningState.Pause;
                    }
                    else
                    {
                        RuntimeModel.RunningState = GmasScriptRunningState.Stop;
                    }
                }
            }
        }

        private void RunCommand()
        {
            // The starting position is kept for the error path, where NextCommand restores the
            // index from it or advances from it.
            int index = _runtimeModel.CurrentCommandIndex;
            ScriptCommand scriptCommand = _runtimeModel.ScriptModel.CurrentCommand;
            try
            {
                if (scriptCommand != null)
                {
                    // Check axis error
                    if (!scriptCommand.IsCommented && !scriptCommand.IsValid && scriptCommand.ID != "WriteGroupParametersCommand")
                    {
                        foreach (IPropItem propItem in scriptCommand.PropertyList)
                        {
                            // The exact type test does not match subclasses of AxisPropItem.
                            if (propItem.GetType() == typeof(AxisPropItem) && !propItem.IsValid &&
                                propItem.IsPropertyVisible)
                            {
                                throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
                            }
                        }
                    }

                    // Check UserUnits mismatch
                    foreach (IPropItem propItem in scriptCommand.PropertyList)
                    {
                        // Only properties whose type is exactly UUSupportedPropItem<double> are
                        // checked; a script unit type that differs from the target unit type
                        // prompts the user.
                        if (propItem.GetType() == typeof(UUSupportedPropItem<double>) &&
                            (propItem as IUUSupportedPropItem).ScriptUnitType != (propItem as IUUSupportedPropItem).TargetUnitType)
                        {
                            InternalErrorMessage msg = InternalErrorMessageFactory.Instance.BorrowErrorMessage (MessageCategoryEnum.ScriptIngoringError, false, "UserUnitsMismatch");
                            msg.IsOkCancelMessage = true;
                            msg.OkCancelMessage = Resources.ScriptOkCancelMessage;
                            msg.IsClose = false;
                            ErrorDispatchingService.Instance.ShowErrorMessage(msg);
                            // The script thread waits in 50 ms steps until the message is closed,
                            // which holds the script at this command.
                            while (!msg.IsClose)
                                Thread.Sleep(50);  // Wait for user to respond

                            bool IsOk = msg.IsError;

                            InternalErrorMessageFactory.Instance.ReturnErrorMessage (msg);
                            if (!IsOk)
                            {
                                break; // continue execution
                            }
                            else
                            {
                                // Halting sets the Error state with the mismatch message, so on
                                // its next pass the loop stops and resets the commands.
                                this.OnHandleError("MismatchUserUnits");
                                return; // halt execution
                            }
                        }
                    }

                    index = _runtimeModel.CurrentCommandIndex;
                    // The value -1 marks the index as untouched. A command that jumps sets its own
                    // index, and NextCommand advances only while the value is still -1.
                    _runtimeModel.CurrentCommandIndex = -1; // Incase that command change the flow of script
                    if (!scriptCommand.IsCommented)
                    {
                        scriptCommand.Execute(_runtimeModel);
                        // A commented command is not executed and does not become
                        // LastExecutedCommand, but it still passes through NextCommand.
                        _runtimeModel.LastExecutedCommand = scriptCommand;
                    }
                    scriptCommand = NextCommand(scriptCommand, index);
                }
                else
                {
                    // With no current command there is nothing left to run, so the script stops.
                    _runtimeModel.RunningState = GmasScriptRunningState.Stop;
                }
            }
            catch (Exception exception)
            {
                //Handler Exception
                if (_runtimeModel.HandlerError(exception))
                {
                    OnHandleError(exception.Message);
                }
                else
                {
                    // The index is reset first so that NextCommand advances from the stored index;
                    // NextCommand sets the current command itself, so its return value is not
                    // needed.
                    _runtimeModel.CurrentCommandIndex = -1;
                    if (scriptCommand != null)
                    {
                        _runtimeModel.LastExecutedCommand = scriptCommand;
                        NextCommand(scriptCommand, index);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the runtime into the Error state with the given message and calls
        /// SetOldTargetsValues on every LoopOnAxesCommand, passing it the whole command list.
        /// </summary>
        private void OnHandleError(String errMessage)
        {
            _runtimeModel.RunningState = GmasScriptRunningState.Error;
            _runtimeModel.ErrorMessage = errMessage;
            foreach (ScriptCommand command in _runtimeModel.ScriptModel.CommandList)
            {
                if (command is LoopOnAxesCommand)
                {
                    ((LoopOnAxesCommand)command).SetOldTargetsValues(_runtimeModel.ScriptModel.CommandList);
                }
            }
        }

        private ScriptCommand NextCommand(ScriptCommand command, int index)
        {
            //If there was an exception in the last command, continue to the next command
            if (_runtimeModel.RunningState == GmasScriptRunningState.Error)
            {
                // In the Error state the index goes back to the position the command started from.
                _runtimeModel.CurrentCommandIndex = index;
            }
            else
            {
                if (_runtimeModel.CurrentCommandIndex == -1)
                {
                    // For example, after command 2 runs without a jump the index becomes 3; a
                    // command that set its own index keeps it.
                    _runtimeModel.CurrentCommandIndex = index + 1;
                }
                command = _runtimeModel.GetCurrentCommand();
                // Commented commands are skipped by index until a live command is found or
                // GetCurrentCommand returns null at the end of the list.
                while (command != null && command.IsCommented)
                {
                    _runtimeModel.CurrentCommandIndex++;
                    command = _runtimeModel.GetCurrentCommand();
                }
                if (command != null) //if not end of script
                {
                    _runtimeModel.ScriptModel.CurrentCommand = command;
                    // A pause-on command switches the state to Pause and is then cleared, so it
                    // stops the run only once.
                    if (_runtimeModel.CommandToPauseOn != null && _runtimeModel.CommandToPauseOn == command)
                    {
                        _runtimeModel.RunningState = GmasScriptRunningState.Pause;
                        _runtimeModel.CommandToPauseOn = null;
                    }
                }
                else
                {
                    _runtimeModel.RunningState = GmasScriptRunningState.Stop;
                }
            }

            return command;
        }

        private void RegisterRuntimeModelEvents()
        {
            _runtimeModel.RunningStateChangedEvent += new GmasScriptRuntimeModel.RunningStateChangedHandler(RunningStateChangedHandler);
        }

        private void UnregisterRuntimeModelEvents()
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            _runtimeModel.RunningStateChangedEvent -= new GmasScriptRuntimeModel.RunningStateChangedHandler(RunningStateChangedHandler);
        }

        private void RunningStateChangedHandler(GmasScriptRunningState oldState, GmasScriptRunningState newState)
        {
            // Only a change from a stopped state into a running one signals the thread; between
            // running states the event is already set.
            if (GmasScriptRuntimeModel.IsRunningState(newState))
            {
                if (GmasScriptRuntimeModel.IsStoppedState(oldState))
                {
                    #region Invoke Resume Thread
                    StartRunning();
                    #endregion
                }
            }
            else
            {
                // Pause to Stop is handled here because the loop is blocked and would not see the
                // new state. In the other change to Stop, from a running state, the event is still
                // set, so the loop picks it up itself.
                if (oldState == GmasScriptRunningState.Pause && newState == GmasScriptRunningState.Stop)
                {
                    #region Invoke Stop Thread
                    StopRunning();
                    #endregion
                }
            }
        }
    }
}
