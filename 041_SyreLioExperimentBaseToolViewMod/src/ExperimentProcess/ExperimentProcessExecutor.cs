using System;
using System.Collections.Generic;
using System.Linq;
using IExperimentRuntimeModel = SyreLio.ExperimentBaseTool.Model.ExperimentProcess.IExperimentRuntimeModel;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using System.Threading.Tasks;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using Common.Logging;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    public class ExperimentProcessExecutor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExperimentProcessExecutor));
        /// <summary>
        /// The model of the current running experiment.
        /// Will include the executed experiment's data.
        /// </summary>
        public IExperimentRuntimeModel RuntimeModel { get; set; }

        /// <summary>
        /// Maintains an experiment's progress (can be null)
        /// </summary>
        public IProcessProgressManager ProcessProgressManager { get; set; }

        private bool _runAnyway;
        private  ConcurrentDictionary<Guid, Stopwatch> _commandsStopwatches=new ConcurrentDictionary<Guid,Stopwatch>();
        private object _canPauseLocker = new object();
        private object _canStopLocker = new object();
        private object _runAnywayLocker = new object();
        private bool _canPause=true;
        private bool _canStop = true;
        public bool CanPause
        {
            get
            {
                lock (_canPauseLocker)
                {
              
                    return _canPause;
                }
            }
            set
            {
                SetCanPause(value);
            }
        }



        public bool CanStop
        {
            get
            {
                lock (_canStopLocker)
                {
              
                    return _canStop;
                }
            }
            set
            {
                SetCanStop(value);
            }
        }

        public bool RunAnyway
        {
            get
            {
                lock (_runAnywayLocker)
                {
                    return _runAnyway;
                }
            }
            set
            {
                lock (_runAnywayLocker)
                {
                _runAnyway = value;
            }
            }
        }


        public ExperimentProcessExecutor(IExperimentRuntimeModel runtimeModel, IProcessProgressManager processProgressManager)
        {
            this.RuntimeModel = runtimeModel;
            this.ProcessProgressManager = processProgressManager;
        }

        #region Public Methods
        /// <summary>
        /// Runs a command step synchronously.
        /// </summary>
        /// <param name="commandStep">The command step to execute</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        /// <param name="runAnyway">
        /// A value indicating if the experiment can execute the command even if the experiment process is configured to be stopped.
        /// If null, the this value is taken from the regular RunAnyway flag.
        /// </param>   
        public  bool RunCommandStep(ExperimentCommandSteps.ICommandStep commandStep, bool? canPause = null, bool? canStop = null, bool? runAnyway = null)
        {
            // Starts as true so that a step which neither returns false nor throws reports
            // success; an exception replaces it with the result of ExperimentUtils.HandleError.
            bool ret = true;
            // The current flags are captured before the per-call overrides are applied, so
            // that the values in force before this call can be put back after the step
            // executes.
            bool prevCanPause = CanPause;
            bool prevCanStop = CanStop;
            bool prevRunAnyway = RunAnyway;
            try
            {
                LogRunCommandStep(commandStep, true);
                handleCanPauseBeforeExecute(canPause, canStop, runAnyway);
                // With RunAnyway set, the pause/stop check is skipped entirely and the step
                // executes even if the experiment has been stopped. Otherwise this call blocks
                // while the experiment is paused and gives up once it is stopped.
                if (!RunAnyway && !this.TryContinueProcess(RuntimeModel))
                {
                    handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway);
                    return false;
                }

                // The executor passes itself to the step so the step can run nested steps or wait
                // loops that observe the same pause and stop flags.
                ret = commandStep.Execute(RuntimeModel, this);
                handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway);
                LogRunCommandStep(commandStep, false);
            }
            catch (Exception e)
            {
                handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway);
                ret = ExperimentUtils.HandleError(e, RuntimeModel, commandStep);
            }

            return ret;
        }

        /// <summary>
        /// Runs a command step synchronously.
        /// </summary>
        /// <param name="commandStep">The command step to execute</param>
        /// <param name="timeExecution">The time (how many milliseconds) it took to execute the command</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        public  bool RunCommandStep(ExperimentCommandSteps.ICommandStep commandStep, out long timeExecution, bool? canPause = null, bool? canStop = null)
        {
            bool ret;

            // Each timed run gets its own key, so nested or parallel timed runs never share or
            // overwrite a stopwatch.
            Guid executeGuid = Guid.NewGuid();

            // The stopwatch is registered in _commandsStopwatches, so StopProcess and
            // StartProcess/ResumeProcess can halt and restart it. The returned time then excludes
            // the periods the process was stopped.
            startCommandStopWatch(executeGuid);

            ret = RunCommandStep(commandStep, canPause, canStop);

            timeExecution = stopCommandStopWatch(executeGuid);

            return ret;
        }

        /// <summary>
        /// Runs a list of command steps synchronously one by one. (order of list is being respected)
        /// </summary>
        /// <param name="commandSteps">The list of command steps to execute</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        /// <param name="runAnyway">
        /// A value indicating if the experiment can execute the command even if the experiment process is configured to be stopped.
        /// If null, the this value is taken from the regular RunAnyway flag.
        /// </param>
        public bool RunCommandSteps(IList<ICommandStep> commandSteps, bool? canPause = null, bool? canStop = null, bool? runAnyway = null)
        {
            bool ret = true;
            // Flags are saved once around the whole list, and the same overrides are also passed
            // to every single step. Each step restores them afterwards, so every step runs with
            // the overrides in force.
            bool prevCanPause = CanPause;
            bool prevCanStop = CanStop;
            bool prevRunAnyway = RunAnyway;
            LogRunCommandSteps(commandSteps, true);

            handleCanPauseBeforeExecute(canPause, canStop, runAnyway);

            // A null list runs nothing and returns true. It is still logged at start and finish as
            // "null".
            if (commandSteps != null)
            {
                // Execution stops at the first step that returns false (failed, or the experiment
                // was stopped). The remaining steps are not run, and false is returned.
                for (int i = 0; i < commandSteps.Count && ret != false; i++)
                {
                    ICommandStep commandStep = commandSteps[i];
                    ret = RunCommandStep(commandStep, canPause, canStop, runAnyway);
                }

            }

            handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway);

            LogRunCommandSteps(commandSteps, false);
            return ret;
        }

        /// <summary>
        /// Runs a list of command steps synchronously one by one. (order of list is being respected)
        /// </summary>
        /// <param name="commandSteps">The list of command steps to execute</param>
        /// <param name="timeExecution">The time (how many milliseconds) it took to execute all the command</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        /// <param name="runAnyway">
        /// A value indicating if the experiment can execute the command even if the experiment process is configured to be stopped.
        /// If null, the this value is taken from the regular RunAnyway flag.
        /// </param>
        public  bool RunCommandSteps(IList<ICommandStep> commandSteps, out double timeExecution, bool? canPause = null, bool? canStop = null, bool? runAnyway = null)
        {
            bool ret;


            Guid executeGuid = Guid.NewGuid();

            startCommandStopWatch(executeGuid);

            // Timed through a registered stopwatch, like the single-step overload, so time while
            // the process is stopped is not counted.
            ret = RunCommandSteps(commandSteps, canPause, canStop, runAnyway);

            timeExecution = stopCommandStopWatch(executeGuid);
            
            return ret;
        }

        /// <summary>
        /// Executes a list of commands asynchronously, each command in a different task.
        /// </summary>
        /// <param name="commandSteps">The command steps to execute</param>
        /// <param name="waitUntilAllCommandsCompleted">A value indicating whether to wait for all the commands to finish</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        /// <param name="runAnyway">
        /// A value indicating if the experiment can execute the command even if the experiment process is configured to be stopped.
        /// If null, the this value is taken from the regular RunAnyway flag.
        /// </param>
        public  bool RunCommandStepsAsync(IList<ICommandStep> commandSteps, bool waitUntilAllCommandsCompleted = true, bool? canPause = null, bool? canStop = null, bool? runAnyway = null)
        {
            
            LogRunCommandSteps(commandSteps, true,true);
            List<Task> tasks = new List<Task>();
            bool allCommandsSucceeded = true;
            bool prevCanPause = CanPause;
            bool prevCanStop = CanStop;
            bool prevRunAnyway = RunAnyway;
            // The overrides are applied once to the shared flags before any task starts. The tasks
            // call RunCommandStep without overrides, so they all read these shared values.
            handleCanPauseBeforeExecute(canPause, canStop, runAnyway);
            foreach (ICommandStep commandStep in commandSteps)
            {
                // Steps start in list order but run concurrently, so no ordering between them is
                // kept. Any single failure turns the overall result to false.
                Task t = new Task(() =>
                {
                    if (!RunCommandStep(commandStep))
                    {
                        allCommandsSucceeded = false;
                    }
                });
                t.Start();
                tasks.Add(t);
            }

            // When not waiting, the method returns as soon as the tasks are started. The flags are
            // then restored once all tasks finish, and the result is read while steps may still be running.
            if (waitUntilAllCommandsCompleted)
            {
            Task.WaitAll(tasks.ToArray());
            }

            LogRunCommandSteps(commandSteps, false, true);
            if (waitUntilAllCommandsCompleted)
            {
                handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway);
            }
            else
            {
                Task.WhenAll(tasks).ContinueWith(_ => handleCanPauseAfterExecute(prevCanPause, prevCanStop, prevRunAnyway));
            }

            return allCommandsSucceeded;
        }

        /// <summary>
        /// Executes a list of commands asynchronously, each command in a different task.
        /// </summary>
        /// <param name="commandSteps">The command steps to execute</param>
        /// <param name="timeExecution">The time (how many milliseconds) it took to execute all the commands</param>
        /// <param name="waitUntilAllCommandsCompleted">A value indicating whether to wait for all the commands to finish</param>
        /// <param name="canPause">
        /// A value indicating if the experiment can likely be paused before and after executing this command.
        /// If null, the this value is taken from the regular CanPause flag.
        /// </param>
        /// <param name="canStop">
        /// A value indicating if the experiment can likely be stopped before and after executing this command.
        /// If null, the this value is taken from the regular CanStop flag.
        /// </param>
        public  bool RunCommandStepsAsync(IList<ICommandStep> commandSteps, out double timeExecution, bool waitUntilAllCommandsCompleted = true, bool? canPause = null, bool? canStop = null)
        {
            bool result = true;
            // Unlike the other timed overloads, this uses wall-clock time and no registered
            // stopwatch, so time spent while the process is stopped is included.
            DateTime startTimestamp = DateTime.Now;
            result = RunCommandStepsAsync(commandSteps, waitUntilAllCommandsCompleted, canPause, canStop);
            timeExecution = DateTime.Now.Subtract(startTimestamp).TotalMilliseconds;
            return result;
        }

        /// <summary>
        /// Polls the condition and returns true once it becomes false. It returns false, with
        /// timeOutOccured left false, when the experiment is stopped. It returns false with
        /// timeOutOccured true when the iteration budget derived from the timeout runs out.
        /// </summary>
        public bool WaitWhileConditionAndThreadNotStop(Func<bool> condition, IExperimentRuntimeModel runtimeModel, out bool timeOutOccured, int MillisecondsBetweenWhileIterations = 50, long? timeOutMilliseconds = null)
          {
            int currentIterationCount = 0;
            int? maxAllowedIterations = GetMaxAllowdIterations(MillisecondsBetweenWhileIterations, timeOutMilliseconds);
            timeOutOccured = false;
            // The condition is evaluated before every wait, so a condition that is already false
            // returns true at once, without any pause/stop check.
            while (condition.Invoke())
            {

                // Checked before every sleep, so a pause blocks the loop here and a stop ends it
                // within one interval.
                if (!TryContinueProcess(runtimeModel))
                {
                    return false;
                }

                if (!ExperimentUtils.Wait(MillisecondsBetweenWhileIterations, ref currentIterationCount, maxAllowedIterations))
                {
                    timeOutOccured = true;
                    return false;
                }
            }
            return true;
        }

        private static int? GetMaxAllowdIterations(int MillisecondsBetweenWhileIterations, long? timeOutMilliseconds)
        {
            int? maxAllowedIterations = null;
            if (timeOutMilliseconds.HasValue)
            {
                // Converts the timeout into a count of sleep intervals, rounded up so the wait is
                // never shorter than requested. For example, 1000 ms at 50 ms gives 20 iterations,
                // and 120 ms at 50 ms gives 2.4, rounded up to 3. Decimal division avoids integer
                // truncation. The interval must be nonzero whenever a timeout is given, or the
                // division throws.
                maxAllowedIterations = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(timeOutMilliseconds.Value) / MillisecondsBetweenWhileIterations));
            }

            return maxAllowedIterations;
        }

        public bool WaitWhileConditionAndThreadNotStop(Func<bool> condition, IExperimentRuntimeModel runtimeModel, int MillisecondsBetweenWhileIterations = 50, long? timeOutMilliseconds = null)
        {
            bool timeOutOccured=false;
            return WaitWhileConditionAndThreadNotStop(condition, runtimeModel,out timeOutOccured, MillisecondsBetweenWhileIterations, timeOutMilliseconds);
        }

        /// <summary>
        /// Tries to continue an executute process. If the process is stopped or stopping it wait for its completion.
        /// </summary>
        /// <param name="runtimeMode">The executing modek</param>
        /// <returns></returns>
        public bool TryContinueProcess(IExperimentRuntimeModel runtimeMode)
        {
            // Blocks the calling thread for as long as the reset event is unsignalled, which is
            // how a pause holds every running step and wait loop at this point.
            runtimeMode.ResetEvent.WaitOne();//don't proceed until the current experiment is executed
            
                // After being released, the stop flag decides whether the caller may go on. A
                // stopped experiment makes every caller return false.
                bool isExperimentDone = runtimeMode.ExperimentModel.ExperimentProcess.IsExperimentStopped;
              return !isExperimentDone;
          }

        public void StopProcess(bool isCompleted)
        {

            if (_commandsStopwatches != null)
            {
                // Halts every timing in progress so that the time while the process is stopped is
                // not counted in the reported execution times.
                foreach (Stopwatch stopwatch in _commandsStopwatches.Values)
                {
                    stopwatch.Stop();
                }
            }

            if (this.ProcessProgressManager != null)
            {
                this.ProcessProgressManager.StopProgress(isCompleted);
            }

        }

        public void StartProcess()
        {
            if (_commandsStopwatches != null)
            {
                // Restarts every timing in progress. Stopwatch.Start on a running stopwatch has no
                // effect, so stopwatches that were never stopped are unaffected.
                foreach (Stopwatch stopwatch in _commandsStopwatches.Values)
                {
                    stopwatch.Start();
                }
            }


            if (this.ProcessProgressManager != null)
            {
                this.ProcessProgressManager.StartProgress();
            }
        }

        public void ResumeProcess(IProcessProgressManager newProcessProgressManager)
        {
            // The progress manager is replaced before resuming, so progress continues on the new
            // manager. A null manager leaves progress untouched.
            this.ProcessProgressManager = newProcessProgressManager;

            if (_commandsStopwatches != null)
            {
                foreach (Stopwatch stopwatch in _commandsStopwatches.Values)
                {
                    stopwatch.Start();
                }
            }

            if (this.ProcessProgressManager != null)
            {
                this.ProcessProgressManager.ResumeProgress();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds a line such as "Start Synchronous RunCommandSteps: TypeName(id),TypeName(id)";
        /// null entries appear as "null".
        /// </summary>
        private void LogRunCommandSteps(IList<ICommandStep> commandSteps, bool isStart, bool isAsync = false)
        {
            string logMsg = isStart ? "Start" : "Finish";
            logMsg += isAsync ? " Asynchronous" : " Synchronous";
            logMsg += " RunCommandSteps: ";
            if (commandSteps != null)
            {
                logMsg += string.Join(",", commandSteps.Select((_command) =>
                {
                    return GetCommandDescription(_command);
                }));
            }
            else
            {
                logMsg += "null";
            }

            log.Debug(logMsg);
        }
        private void LogRunCommandStep(ICommandStep commandStep, bool isStart)
        {
            string logMsg = isStart ? "Start" : "Finish";

            logMsg += " RunCommandStep: ";
            if (commandStep != null)
            {
                logMsg += GetCommandDescription(commandStep);
            }
            else
            {
                logMsg += "null";
            }

            log.Debug(logMsg);
        }
        private string GetCommandDescription(ICommandStep commandStep)
        {
            string ret = string.Empty;
            if (commandStep != null)
            {
                ret = commandStep.GetType().Name.ToString() + "(" + commandStep.ID.ToString() + ")";
            }
            else
            {
                ret = "null"; 
            }

            return ret;
        }

        private void SetCanPause(bool newCanPause)
        {
            // Runs only on a real change, so setting the same value never touches the experiment
            // state.
            if (_canPause != newCanPause)
            {
                lock (_canPauseLocker)
                {
                
            _canPause = newCanPause;
                }
                // When pausing becomes allowed again and a pause was held back in
                // PausedCanNotPause, the state moves to Paused so the held-back pause now takes
                // effect. Every link of the chain is null-checked because the runtime model may be
                // incomplete.
                if (_canPause && RuntimeModel != null && RuntimeModel.ExperimentModel != null && RuntimeModel.ExperimentModel.ExperimentProcess != null && RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.PausedCanNotPause)
            {
                RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Paused;
            }
            }
            
        }

        private void SetCanStop(bool newCanStop)
        {
            if (_canStop != newCanStop)
            {
                lock (_canStopLocker)
                {

                    _canStop = newCanStop;
                }
                // Same rule for stopping: a stop held back in NotStoppedCanNotStop falls back to
                // NotStopped once stopping is allowed again.
                if (_canStop && RuntimeModel != null && RuntimeModel.ExperimentModel != null && RuntimeModel.ExperimentModel.ExperimentProcess != null && RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.NotStoppedCanNotStop)
                {
                    RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.NotStopped;
                }
            }
        }

        /// <summary>
        /// A null argument leaves the current flag unchanged, so callers override only the flags
        /// they pass.
        /// </summary>
        private void handleCanPauseBeforeExecute(bool? canPause, bool? canStop, bool? runAnyway)
        {
            if (canPause.HasValue)
            {
                CanPause = canPause.Value;
            }

            if (canStop.HasValue)
            {
                CanStop = canStop.Value;
            }

            if (runAnyway.HasValue)
            {
                RunAnyway = runAnyway.Value;
            }
        }
        /// <summary>
        /// Unconditionally writes back all three saved values, including those that were not
        /// overridden, which also triggers the pending pause/stop transitions in the setters.
        /// </summary>
        private void handleCanPauseAfterExecute(bool prevCanPause, bool prevCanStop, bool prevRunAnyway)
        {
            CanPause = prevCanPause;
            CanStop = prevCanStop;
            RunAnyway = prevRunAnyway;
        }


        private Stopwatch startCommandStopWatch(Guid executeGuid)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
                _commandsStopwatches.GetOrAdd(executeGuid, stopwatch);

            return stopwatch;
        }

        private long stopCommandStopWatch(Guid executeGuid)
        {
            long executionTime = 0;

            Stopwatch stopwatch=null;
            // TryRemove unregisters the stopwatch so StartProcess/ResumeProcess no longer restart
            // it. An unknown key yields 0 ms.
            _commandsStopwatches.TryRemove(executeGuid, out stopwatch);

            if (stopwatch != null)
            {
                stopwatch.Stop();
                executionTime = stopwatch.ElapsedMilliseconds;
            }

            return executionTime;

        }

        private ExperimentState GetState(IExperimentRuntimeModel runtimeModel)
        {
            ExperimentState ret = ExperimentState.Unknown;
            if (runtimeModel != null)
            {
                  ret = runtimeModel.GetState();
            }

            return ret;
        }
        #endregion

    }
}
