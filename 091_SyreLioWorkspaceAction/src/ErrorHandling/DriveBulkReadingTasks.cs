using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.Personality;
using Microsoft.Practices.Prism.Events;


namespace SyreLio.Workspace.Action.ErrorHandling
{
    /// <summary>
    /// All new Bulk Read tasks need to be put to this singleton class
    /// Please keep all related methods together
    /// </summary>
    public class DriveBulkReadingTasks
    {
        // Object storing all necessary information relevant to scheduled Drive Bulk Read
        // This object contains all information needed to create the Bulk Read in the Drive's library
        private class ShceduledBulkReadBasic
        {
            //constructor
            public ShceduledBulkReadBasic()
            {
            }

            public TimeSpan interval;
            public IDriveBulkReadModel iDriveBulkReadModel;
        }

        private class ShceduledBulkRead : ShceduledBulkReadBasic
        {
            //constructor
            public ShceduledBulkRead()
            {
            }

            public List<DriveCommand> Commands;

            public List<CommandsSet> ActualCommands;

            //the commands that were not stored in the drive's library
            public List<DriveCommand> MissingCommands;
            public DateTimeWrapper NextRun;
            private SingleAxisTargetModel _targetModel;

            public SingleAxisTargetModel TargetModel
            {
                get { return _targetModel; }
                set
                {
                    _targetModel = value;
                    MaestroTargetModel = MainModel.Instance.Workspace.Targets.GetTarget(_targetModel.ParentGMASName) as MaestroTargetModel;
                }
            }

            // Keep Maestro Title to be able to determine relevant targets for quick Drive/Motor Feedback data reading in Bulk
            public MaestroTargetModel MaestroTargetModel;

            // There is a bug on drive's library regarding requesting a slot for bulk read,
            // Following this issue are treated as good as no slots for read
            // Once changed `ErrorsWhileTryingToGetToken` number of this issue are treated as error and are not counted as `IsBulkRead.NoNoAvaliableSlot` 
            public int ErrorsWhileTryingToGetToken;
        }

        private class CommandsSet
        {
            //constructor
            public CommandsSet()
            {
                commands = new List<DriveCommand>();
                IsBulkRead = IsBulkRead.Unknown;
            }

            public readonly List<DriveCommand> commands;

            public IsBulkRead IsBulkRead; //0 - still not tried 1- no - not enough commands 2- no - not platinum 3- no avaliable slot 4-no-bulk read not supported for these commands  5-yes 6-yes but set didn't work

            // the buklReadTokenId property is present only with `isBulkRead.Yes`
            public int BuklReadTokenId;
        }

        private class MyQueue : Queue<PendingAction>
        {
            public void ForceEnqueue(PendingAction action)
            {
                action.PrintActionToLog("Enqueuing");
                base.Enqueue(action);
            }

            public new void Enqueue(PendingAction action)
            {
                // With no loop running, the caller already holds the schedule lock, so the action
                // is performed right away. With a loop running, it is queued for the loop to
                // perform between reads.
                if (action.targetSchedule.IsTaskRunning)
                {
                    action.PrintActionToLog("Enqueuing");
                    base.Enqueue(action);
                }
                else
                    action.PerformAction();
            }

            public void Enqueue(PendingAction action, bool requestCancelation)
            {
                if (action.targetSchedule.IsTaskRunning)
                {
                    action.PrintActionToLog("Enqueuing");
                    base.Enqueue(action);
                    if (requestCancelation)
                        action.targetSchedule.cancellationToken.Cancel();
                }
                else
                    action.PerformAction();
            }
        }

        // Object to serve as an encapsulation of ScheduledRead data (bulk read hashsets/commands/next execution)
        private class TargetSchedule
        {
            // constructor
            public TargetSchedule()
            {
                reads = new Dictionary<IDriveBulkReadModel, ShceduledBulkRead>();

                nextReads = new SortedDictionary<DateTimeWrapper, ShceduledBulkRead>(new NonCollidingDateTimeComparer());
                reusedCommands = new Dictionary<string, object>();
                cancellationToken = new CancellationTokenSource();
                pendingActions = new MyQueue();
            }

            public bool IsTaskRunning;
            public CancellationTokenSource cancellationToken;
            public readonly Dictionary<IDriveBulkReadModel, ShceduledBulkRead> reads;
            public readonly SortedDictionary<DateTimeWrapper, ShceduledBulkRead> nextReads;
            public readonly MyQueue pendingActions;
            public int NumOfSlotsMissing;
            public readonly Dictionary<string, object> reusedCommands; //saves commands we have already seen issued, usually to be reused an still not written to the command library

            public bool stopReads = false;


            private class NonCollidingDateTimeComparer : IComparer<DateTimeWrapper>
            {
                public int Compare(DateTimeWrapper left, DateTimeWrapper right)
                {
                    // Equal times are ordered by creation order, and only the same wrapper
                    // compares equal. Two reads both due at DateTime.MinValue, with orderIds 4 and
                    // 5, are kept as separate keys, and 4 comes first.
                    if (right.dt == left.dt)
                        return right.orderId == left.orderId ? 0 : (right.orderId > left.orderId ? -1 : 1);
                    return right.dt > left.dt ? -1 : 1;
                }
            }
        }

        private class DateTimeWrapper
        {
            public DateTime dt;
            public int orderId;
            private static int nextOrderId;

            public static implicit operator DateTimeWrapper(DateTime d)
            {
                // Every conversion from DateTime takes a new orderId. A key can be removed from
                // nextReads only through the exact wrapper stored as the read's NextRun, never by
                // building a new wrapper from the same time.
                return new DateTimeWrapper {dt = d, orderId = nextOrderId++};
            }

            public static implicit operator DateTime(DateTimeWrapper d)
            {
                return d.dt;
            }
        }

        private const int TimeToWaitIfDriveReadNotPossible = 500;

        /// <summary>
        /// Pending actions are queued in order to avoid dealing with collisions between the tasks
        /// This class is defined in order to allow a function call instead of code duplication
        /// While this class can be more gainfull on the long term, please refraint from extending it's usage by adding new actions.
        /// </summary>
        private abstract class PendingAction
        {
            // This member is defined here so that we can get rid of all compound abstractions using this one
            public TargetSchedule targetSchedule;
            protected SingleAxisTargetModel _targetModel;

            // This one is convinent for logging
            public abstract void PrintActionToLog(string whatWeAreDoing);

            // This one is where the purpose of this interface lies
            protected abstract void RealPerformAction();

            private string GetActionName()
            {
                // Keep only the class name of the action
                string value = GetType().ToString();
                if (value.Contains('.') || value.Contains('+'))
                    value = value.Substring(Math.Max(value.LastIndexOf('.'), value.LastIndexOf('+')) + 1); // Remove any namespace/other class context
                return value;
            }

            protected void PrintActionToLogInternal(string whatWeAreDoing)
            {
                _log.DebugFormat("{0} action: {1} , {2}", whatWeAreDoing, GetActionName(), _targetModel == null ? "" : _targetModel.Name);
            }

            protected void PrintActionToLogInternal(string whatWeAreDoing, IDriveBulkReadModel iDriveBulkRead)
            {
                _log.DebugFormat("{0} action: {1} , {2} , {3}", whatWeAreDoing, GetActionName(), PrettifyIDriveBulkReadModelName(iDriveBulkRead), _targetModel == null ? "" : _targetModel.Name);
            }

            public void PerformAction()
            {
                PrintActionToLog("Executing");
                RealPerformAction();
            }
        }

        private class RemoveReadAction : PendingAction
        {
            private readonly DriveBulkReadingTasks _br;
            private readonly IDriveBulkReadModel _iDriveBulkRead;

            public RemoveReadAction(DriveBulkReadingTasks bulkReadingThread, SingleAxisTargetModel targetModel, IDriveBulkReadModel iDriveBulkRead)
            {
                _br = bulkReadingThread;
                _targetModel = targetModel;
                targetSchedule = _br._targetsSchedule[targetModel];
                _iDriveBulkRead = iDriveBulkRead;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing, _iDriveBulkRead);
            }

            protected override void RealPerformAction()
            {
                if (!targetSchedule.reads.ContainsKey(_iDriveBulkRead))
                    return;

                bool unsetRead = false;
                if (targetSchedule.reads[_iDriveBulkRead].ActualCommands != null)
                    foreach (var actualCommands in targetSchedule.reads[_iDriveBulkRead].ActualCommands)
                        unsetRead |= UnSetBulkReadToken(targetSchedule.reads[_iDriveBulkRead], actualCommands); //==IsBulkRead.Yes

                // Releasing a token frees one drive slot, so one set that was refused a slot goes
                // back to Unknown and retries on its next execution. Only one set is reset per
                // removal, however many tokens were released.
                if (targetSchedule.NumOfSlotsMissing > 0 && unsetRead)
                {
                    bool to_break = false;
                    foreach (var item in targetSchedule.reads)
                    {
                        foreach (var commandSets in item.Value.ActualCommands ?? new List<CommandsSet>())
                        {
                            if (commandSets.IsBulkRead == IsBulkRead.NoNoAvaliableSlot)
                            {
                                commandSets.IsBulkRead = IsBulkRead.Unknown;
                                targetSchedule.NumOfSlotsMissing--;
                                to_break = true;
                                break;
                            }
                        }
                        if (to_break) break;
                    }
                }

                targetSchedule.reads.Remove(_iDriveBulkRead);
                RemoveNextReadByIdriveBulkReadUpdate(targetSchedule, _iDriveBulkRead);

                _br.CalculateActualCommands(this._targetModel, targetSchedule);

                if (targetSchedule.reads.Count == 0)
                {
                    this._br._targetsSchedule.Remove(_targetModel);
                    // Stop the loop even if it is still holding a read that was taken before the
                    // removal.
                    targetSchedule.stopReads = true; // A valid move in case a read was already lost in `this._br.nextReads` and will be executed only when we have no token 
                }

                // Workspace events are only needed while at least one read is registered. This
                // mirrors the start condition in ScheduleOrRefreshExistingBulkRead.
                if (_br._allTargetsRequestedReads.Count == 0 && _br._targetsSchedule.Count == 0)
                    _br.StopListeningToWorkspaceEvents();
            }
        }

        private class RefreshReadAction : PendingAction
        {
            private readonly DriveBulkReadingTasks _br;
            private readonly ShceduledBulkReadBasic _newReadDefinition;

            public RefreshReadAction(DriveBulkReadingTasks bulkReadingThread, SingleAxisTargetModel targetModel, ShceduledBulkReadBasic shceduledRead)
            {
                _br = bulkReadingThread;
                _targetModel = targetModel;
                targetSchedule = _br._targetsSchedule[targetModel];
                _newReadDefinition = shceduledRead;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing, _newReadDefinition.iDriveBulkReadModel);
            }

            protected override void RealPerformAction()
            {
                if (!_br._targetsSchedule[_targetModel].reads.ContainsKey(_newReadDefinition.iDriveBulkReadModel))
                {
                    ShceduledBulkRead newShceduledBulkRead = _br.NewShceduledBulkRead(_targetModel, _newReadDefinition);

                    _br.AddUniquelyBulkReadToNextRuns(targetSchedule, newShceduledBulkRead);
                    targetSchedule.reads[_newReadDefinition.iDriveBulkReadModel] = newShceduledBulkRead;
                    _br.CalculateActualCommands(_targetModel, targetSchedule);
                    _br._targetsSchedule[_targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(_br, _targetModel)); // We want to recalculate once the current mess is fully handled
                    return;
                }

                var currentRead = _br._targetsSchedule[_targetModel].reads[_newReadDefinition.iDriveBulkReadModel];

                // A changed interval takes effect immediately: the read is moved to run now with
                // the new interval.
                if (!_newReadDefinition.interval.Equals(currentRead.interval))
                    SetNextRunToBeNow(currentRead);

                List<DriveCommand> oldRequestedCommands = currentRead.Commands;

                List<DriveCommand> newRequestedCommands = _br.GetListOfBulkReadCommands(_newReadDefinition.iDriveBulkReadModel, _targetModel);

                if (newRequestedCommands == null)
                {
                    // A null command list marks the read to be fetched again by the loop or on the
                    // next connect.
                    currentRead.Commands = null; // This means that we have extremely unlucky calling sequence to this method, which will be fixed once we `OnTargetConnect` to catch up
                    return;
                }

                // An unchanged command list keeps the current sets and tokens.
                if (oldRequestedCommands.SequenceEqual(newRequestedCommands))
                    return;

                currentRead.Commands = newRequestedCommands;
                _br._targetsSchedule[_targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(_br, _targetModel)); // We want to recalculate once the current mess is fully handled
            }

            private void SetNextRunToBeNow(ShceduledBulkRead currentRead)
            {
                // It might be an overkill to use `ChangeNextRunOfRead` here, but we want no big issues to happen in other modules
                currentRead.interval = _newReadDefinition.interval; // This is a quite important value we need to refresh
                KeyValuePair<DateTimeWrapper, ShceduledBulkRead> keyValuePairReadInfo = new KeyValuePair<DateTimeWrapper, DriveBulkReadingTasks.ShceduledBulkRead>(currentRead.NextRun, currentRead); // We update the running element so that in case we are mid calculations and not sleeping nothing will go wrong
                _br.ChangeNextRunOfRead(keyValuePairReadInfo, targetSchedule, DateTime.MinValue);
            }
        }

        private class StopReadsAction : PendingAction
        {
            private readonly DriveBulkReadingTasks _br;

            public StopReadsAction(DriveBulkReadingTasks bulkReadingThread, SingleAxisTargetModel targetModel)
            {
                _br = bulkReadingThread;
                targetSchedule = _br._targetsSchedule[targetModel];
                _targetModel = targetModel;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing);
            }

            protected override void RealPerformAction()
            {
                _br._targetsSchedule[_targetModel].stopReads = true;
            }
        }

        private class CalculateActualCommandsActionOfRead : PendingAction
        {
            private readonly DriveBulkReadingTasks _br;
            private readonly ShceduledBulkRead _bulkRead;

            public CalculateActualCommandsActionOfRead(DriveBulkReadingTasks bulkReadingThread, ShceduledBulkRead bulkRead, SingleAxisTargetModel targetModel)
            {
                _br = bulkReadingThread;
                targetSchedule = _br._targetsSchedule[targetModel];
                _targetModel = targetModel;
                _bulkRead = bulkRead;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing);
            }

            protected override void RealPerformAction()
            {
                var maxActualCommandsSize = MaxActualCommandsSize(_targetModel, out DrivePersonalityModel personality);

                HashSet<string> missingCommnds = new HashSet<string>();
                foreach (DriveCommand driveCommand in _bulkRead.MissingCommands)
                    missingCommnds.Add(driveCommand.command);

                // Seeding with this read's own missing commands keeps them missing. They are still
                // claimed by other reads, which are not recalculated here.
                _br.CalculateActualCommandsOfRead(_targetModel, targetSchedule, _bulkRead, missingCommnds, personality, maxActualCommandsSize);
            }
        }

        private class CalculateActualCommandsAction : PendingAction
        {
            private readonly DriveBulkReadingTasks _br;

            public CalculateActualCommandsAction(DriveBulkReadingTasks bulkReadingThread, SingleAxisTargetModel targetModel)
            {
                _br = bulkReadingThread;
                targetSchedule = _br._targetsSchedule[targetModel];
                _targetModel = targetModel;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing);
            }

            protected override void RealPerformAction()
            {
                _br.CalculateActualCommands(_targetModel, targetSchedule);
            }
        }

        private class RemoveTargetAction : PendingAction
        {
            private readonly DriveBulkReadingTasks br;

            public RemoveTargetAction(DriveBulkReadingTasks bulkReadingThread, SingleAxisTargetModel targetModel)
            {
                br = bulkReadingThread;
                targetSchedule = br._targetsSchedule[targetModel];
                _targetModel = targetModel;
            }

            public override void PrintActionToLog(string whatWeAreDoing)
            {
                PrintActionToLogInternal(whatWeAreDoing);
            }

            protected override void RealPerformAction()
            {
                // The loop checks for the key on each pass and exits once the drive's schedule is
                // gone.
                if (br._targetsSchedule.ContainsKey(_targetModel))
                    br._targetsSchedule.Remove(_targetModel);
            }
        }

        private enum IsBulkRead
        {
            Unknown,
            NoNotEnoughCommands,
            NoNotPlatinum,
            NoNoAvaliableSlot,
            NoBulkReadNotSupportedForTheseCommands,
            Yes,
            YesButSetDidntWork
        }

        #region Statics and Ctor

        private static readonly object _syncRoot = new object();
        private static readonly object _syncScheduledReads = new object();
        private int _numOfTasksRunning;
        private static DriveBulkReadingTasks _instance;
        private static readonly ILog _log = LogManager.GetLogger(typeof(DriveBulkReadingTasks));

        public static DriveBulkReadingTasks Instance
        {
            get
            {
                // Double-checked creation: the lock is only taken while no instance exists yet.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new DriveBulkReadingTasks();
                    }
                }
                return _instance;
            }
        }

        #endregion

        // Save all requested Read that we want to schedule on which targets (currently all)
        private readonly Dictionary<IDriveBulkReadModel, ShceduledBulkReadBasic> _allTargetsRequestedReads = new Dictionary<IDriveBulkReadModel, ShceduledBulkReadBasic>();

        // Save all requested Read that we want to schedule on which targets (Fully detailes)
        private readonly Dictionary<SingleAxisTargetModel, TargetSchedule> _targetsSchedule = new Dictionary<SingleAxisTargetModel, TargetSchedule>();

        private readonly HashSet<SingleAxisTargetModel> _allConnectedDrives = new HashSet<SingleAxisTargetModel>();

        private readonly Dictionary<DriveHardwareType, HashSet<string>> problematicCmnds = new Dictionary<DriveHardwareType, HashSet<string>>();

        private DriveBulkReadingTasks()
        {
        }


        private async void ExecuteTargetBulkReadsInLoop(SingleAxisTargetModel targetModel)
        {
            // The schedule lock is held for the whole loop except around the wait and the drive
            // read. Every schedule change from other threads and every pending action therefore
            // runs either here or while this loop is not inside those windows.
            Monitor.Enter(_syncScheduledReads);
            this._numOfTasksRunning++;
            _log.Debug("A task was created for " + targetModel.Name + TotalNumberOfTasksText());
            // A stop left over from an earlier task on this drive is cleared, so the new loop
            // runs.
            _targetsSchedule[targetModel].stopReads = false;

            // run again as long as there are reads and no stop was requested
            while (_targetsSchedule.ContainsKey(targetModel) && _targetsSchedule[targetModel].reads.Count > 0 && !_targetsSchedule[targetModel].stopReads)
            {
                // prepare
                KeyValuePair<DateTimeWrapper, ShceduledBulkRead> keyValuePairReadInfo = new KeyValuePair<DateTimeWrapper, DriveBulkReadingTasks.ShceduledBulkRead>();
                while (true)
                {
                    // This will bring order to the chaos
                    if (_targetsSchedule[targetModel].pendingActions.Count > 0)
                    {
                        PerformPendingTasks(_targetsSchedule[targetModel]);

                        if (!_targetsSchedule.ContainsKey(targetModel))
                            break;

                        // We want the stop command that has not being fulfilled one last time before we clenup everything so that we won't have cancellation state cross downloads
                        if (_targetsSchedule[targetModel].cancellationToken.IsCancellationRequested)
                            _targetsSchedule[targetModel].cancellationToken = new CancellationTokenSource();

                        if (_targetsSchedule[targetModel].stopReads)
                            break;
                    }

                    // Break only if parameter was found. Repeat the iteration and wait for CancellationToken or Timer otherwise 
                    keyValuePairReadInfo = _targetsSchedule[targetModel].nextReads.First();
                    if (keyValuePairReadInfo.Value.Commands != null)
                        break; // We found our next element to start the wait cycle

                    keyValuePairReadInfo.Value.Commands = GetListOfBulkReadCommands(keyValuePairReadInfo.Value.iDriveBulkReadModel, targetModel); // Try once more to avoid one corner case were we don't get any notification on the parameter disconnect event

                    if (keyValuePairReadInfo.Value.Commands == null)
                    {
                        // something weird happand - the device was disconnected but apparently we did not get an event started with `OnTargetDisconnect`
                        // Handle it as a reaction for device disconnect. The chance it got here is incredibly low.
                        _log.Error("The drive (" + targetModel.Name + ") was disconnected but apparently there was no event of OnTargetDisconnect, please check the log.");
                        _targetsSchedule[targetModel].pendingActions.Enqueue(new StopReadsAction(this, targetModel), true);
                    }
                    else // Somehow we have no reference to the first element. Let's sort that out.
                        _targetsSchedule[targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(this, targetModel));
                }

                // In case the target was removed or the reads were stopped we don't wait for the next read
                if (!_targetsSchedule.ContainsKey(targetModel) || _targetsSchedule[targetModel].stopReads)
                    continue;

                CancellationTokenSource localCancellationToken = _targetsSchedule[targetModel].cancellationToken;
                // Release the schedule lock before sleeping and reading, so events and callers can
                // queue actions and cancel the wait meanwhile. The lock is taken again on both
                // branches below before the schedule is touched.
                Monitor.Exit(_syncScheduledReads);

                // Sleep till next read 
                // and/or caught Cancellation Event
                if (false == await WaitForBulkReadExecution(targetModel, keyValuePairReadInfo.Value, localCancellationToken))
                    Monitor.Enter(_syncScheduledReads); // canceled or read not possible
                else
                {
                    // The drive read runs outside the schedule lock and is guarded only by the
                    // read's own object lock. CalculateActualCommandsOfRead takes the same lock
                    // before it releases a token of this read.
                    ExecuteBulkRead(targetModel, keyValuePairReadInfo);

                    Monitor.Enter(_syncScheduledReads);

                    // The read is rescheduled even when ExecuteBulkRead returned early without
                    // updating results, so a failed read waits a full interval like a successful
                    // one.
                    MarkEndOfSuccesfulRun(keyValuePairReadInfo, this._targetsSchedule[targetModel]);
                }
            }

            // clean
            this._numOfTasksRunning--;
            if (_targetsSchedule.ContainsKey(targetModel))
                _targetsSchedule[targetModel].IsTaskRunning = false;

            Monitor.Exit(_syncScheduledReads);
            _log.Debug("A task ended for " + targetModel.Name + TotalNumberOfTasksText());
        }

        private string TotalNumberOfTasksText()
        {
            return " (total number of bulk read tasks: " + _numOfTasksRunning + ")";
        }

        // Returns true when the read is due and can be executed, false when canceled or the drive can't be read right now
        private static async Task<bool> WaitForBulkReadExecution(SingleAxisTargetModel targetModel, ShceduledBulkRead bulkRead, CancellationTokenSource cancellationToken)
        {
            if (bulkRead == null)
                return false;

            try
            {
                // A NextRun of DateTime.MinValue gives a negative wait, so a newly scheduled read
                // runs at once.
                TimeSpan timeToWait = bulkRead.NextRun.dt - DateTime.Now;
                if (timeToWait > TimeSpan.Zero)
                    await Task.Delay(timeToWait, cancellationToken.Token).ContinueWith(task => { });

                if (cancellationToken.IsCancellationRequested)
                    return false;

                if (IsDriveReadPossible(bulkRead))
                    return true;

                // When the drive cannot be read, back off 500 ms and return false. The loop then
                // re-evaluates pending actions and the earliest read before trying again.
                await Task.Delay(TimeToWaitIfDriveReadNotPossible, cancellationToken.Token).ContinueWith(task => { });
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ExecuteBulkRead(SingleAxisTargetModel targetModel, KeyValuePair<DateTimeWrapper, ShceduledBulkRead> bulkRead)
        {
            TargetSchedule targetSchedule;
            lock (_syncScheduledReads)
                targetSchedule = this._targetsSchedule[targetModel];

            lock (bulkRead.Value)
            {
                // Possible states:

                //	1. { .Tags, [ { SyntaxError (enters list of command not in library)|TokenOfBulkRead } ] }
                //	2. { .TargetModel, [ { SyntaxError (enters list of command not in library)|Exception|AnyStatus } ] }

                // when `buklReadTokenId` is null it means that the bulk read was not tried yet
                // when `Tags` is not null it means that slot was gotten

                Dictionary<string, object> resultSet = new Dictionary<string, object>();
                foreach (CommandsSet actualCommands in bulkRead.Value.ActualCommands) // multi slot bulk reads
                {
                    // do the logic if this time we need to acquire another token since this single bulk read is questionable
                    if (actualCommands.IsBulkRead == IsBulkRead.Unknown) // ==0
                    {
                        if (!targetModel.IsPlatinumDrive())
                            actualCommands.IsBulkRead = IsBulkRead.NoNotPlatinum;
                        else if (actualCommands.commands.Count < 2)
                            actualCommands.IsBulkRead = IsBulkRead.NoNotEnoughCommands;
                        else
                            TrySetBulkReadCommands(targetSchedule, bulkRead.Value, actualCommands);
                    }
                    else if (actualCommands.IsBulkRead == IsBulkRead.YesButSetDidntWork)
                    {
                        TrySetBulkReadCommands(targetSchedule, bulkRead.Value, actualCommands);
                    }

                    if (actualCommands.IsBulkRead == IsBulkRead.Yes) // ==5
                    {
                        // bulkReadToken is not null - means we have a won token. let's use it... attempt to read it
                        if (!ReadDataInBulk(bulkRead.Value, actualCommands, out Dictionary<string, object> tmpResultSet))
                            return;

                        if (resultSet.Count == 0)
                            resultSet = tmpResultSet;
                        else
                        {
                            foreach (KeyValuePair<string, object> item in tmpResultSet)
                                resultSet.Add(item.Key, item.Value);
                        }
                    }
                    else //No token for bulk read - use the non-bulk read
                    {
                        // actualCommands.IsBulkRead ==1
                        // actualCommands.IsBulkRead ==2
                        // actualCommands.IsBulkRead ==3
                        // actualCommands.IsBulkRead ==4
                        // actualCommands.IsBulkRead ==6
                        
                        if (!ReadDataNotInBulk(bulkRead.Value, actualCommands.commands, resultSet))
                            return;
                    }
                }

                List<DriveCommand> commandsToPerformNotInBulk = new List<DriveCommand>();
                Dictionary<string, object> reusedCommands = targetSchedule.reusedCommands;
                for (int i = 0; i < reusedCommands.Count; i++)
                {
                    KeyValuePair<string, object> item = reusedCommands.ElementAt(i);
                    if (resultSet.ContainsKey(item.Key))
                        reusedCommands[item.Key] = resultSet[item.Key];
                }
                foreach (DriveCommand missingCommand in bulkRead.Value.MissingCommands)
                {
                    // The indexer is valid for every missing command because
                    // CalculateActualCommandsOfRead registered each one. A null cache entry,
                    // meaning not yet read or read as null, causes a direct read.
                    if (reusedCommands[missingCommand.command] != null)
                        resultSet.Add(missingCommand.command, reusedCommands[missingCommand.command]);
                    else
                        commandsToPerformNotInBulk.Add(missingCommand);
                }

                if (commandsToPerformNotInBulk.Count > 0)
                {
                    if (false == ReadDataNotInBulk(bulkRead.Value, commandsToPerformNotInBulk, resultSet))
                        return;

                    foreach (DriveCommand item in commandsToPerformNotInBulk)
                        reusedCommands[item.command] = resultSet[item.command];
                }

                bulkRead.Value.iDriveBulkReadModel.UpdateBulkReadResult(targetModel, resultSet);
            }
        }

        private void RevokeAllBulkReadTokens(SingleAxisTargetModel targetModel)
        {
            // Need to lock it from the caller

            if (!targetModel.Connected || !targetModel.IsPlatinumDrive() || !this._targetsSchedule.ContainsKey(targetModel))
                return;

            targetModel.RevokeAllBulkReadTokens(); // This is for the case there are tokens we tried to claim while a connection was on and off

            foreach (var item in _targetsSchedule[targetModel].reads)
            {
                if (item.Value.ActualCommands != null) // Need to check this only in the calling event from a new connecting and changing the read interval so that the code won't die
                {
                    foreach (var actualCommand in item.Value.ActualCommands)
                    {
                        if (actualCommand.IsBulkRead == IsBulkRead.Yes)
                        {
                            actualCommand.IsBulkRead = IsBulkRead.Unknown;
                            actualCommand.BuklReadTokenId = 0;
                        }
                    }
                }
            }
            // Every token was revoked, so no set is still waiting for a freed slot.
            _targetsSchedule[targetModel].NumOfSlotsMissing = 0;
        }

        private static bool IsDriveReadPossible(ShceduledBulkRead bulkRead)
        {
            return bulkRead.TargetModel.Connected && TargetModelUtils.IsDriveReadPossible(bulkRead.TargetModel, bulkRead.MaestroTargetModel);
        }

        private void TrySetBulkReadCommands(TargetSchedule targetSchedule, ShceduledBulkRead bulkRead, CommandsSet actualCommands)
        {
            // After three counted failures, no further tokens are requested for this read. Sets
            // keep their fallback state and are read one by one.
            if (bulkRead.ErrorsWhileTryingToGetToken >= 3)
                return;

            //for each do an try_set_bulk_read_commands
            if (!bulkRead.TargetModel.TrySetBulkReadCommands(actualCommands.commands.Select(v => v.command).ToList(), out actualCommands.BuklReadTokenId, out DriveBulkReadErrorObject error))
            {
                // The set stays Unknown and the command is recorded per hardware type. The queued
                // recalculation moves that command to one-by-one reading, and the other commands
                // are tried again.
                if (error.LibraryErrorCode == 7 && error.problematicCommand != null) // syntax error on a command of the set
                {
                    MarkProblematicCommand(bulkRead, error);
                }
                else if (error.LibraryErrorCode == 106) // no free slot for bulk read
                {
                    // Slot shortages are counted per drive, so a later token release can hand its
                    // slot to a waiting set.
                    actualCommands.IsBulkRead = IsBulkRead.NoNoAvaliableSlot;
                    lock (_syncScheduledReads)
                        targetSchedule.NumOfSlotsMissing++;
                }
                else if (error.ErrorCode != 2)
                {
                    actualCommands.IsBulkRead = IsBulkRead.YesButSetDidntWork;
                    bulkRead.ErrorsWhileTryingToGetToken++;
                    _log.Error("We called `TrySetBulkReadCommands` and failed, this means drive bulk read failed for: " + string.Join(",", actualCommands.commands.Select(v => v.command).ToList()) + ". What we got back from the drive: " + error);
                }
                else
                    actualCommands.IsBulkRead = IsBulkRead.YesButSetDidntWork;
            }
            else
                actualCommands.IsBulkRead = IsBulkRead.Yes;
        }

        private  bool ReadDataInBulk(ShceduledBulkRead bulkRead, CommandsSet commandsSet, out Dictionary<string, object> resultSet)
        {
            if (CantReadBecauseOfUploadOrDownload(bulkRead))
            {
                resultSet = null;
                return false;
            }

            if (!bulkRead.TargetModel.TryReadBulkCommands(commandsSet.BuklReadTokenId, out resultSet, out DriveBulkReadErrorObject error)) 
            {
                if (error.LibraryErrorCode == 7 && error.problematicCommand != null) // syntax error on a command of the set
                {
                    // read the commands one by one this time, and don't bulk read the problematic command again
                    resultSet = new Dictionary<string, object>();
                    // The set is read one by one this time, so this run still returns values.
                    // After the command is marked, the queued recalculation keeps it out of future
                    // bulk sets.
                    if (!ReadDataNotInBulk(bulkRead, commandsSet.commands, resultSet))
                        return false;

                    MarkProblematicCommand(bulkRead, error);
                }
                else
                {
                    _log.Debug("We called `TrySetBulkReadCommands` and failed, this means drive bulk read failed for: " + string.Join(",", commandsSet.commands.Select(cmnd => cmnd.command)) + ". What we got back from the drive: " + error);
                    // Other bulk failures yield a null per command, so the consumer still gets
                    // every key.
                    GetEmptyResultForBulkRead(commandsSet, out resultSet); 
                }
            }

            return true;
        }


        private static bool CantReadBecauseOfUploadOrDownload(ShceduledBulkRead bulkRead)
        {
            return bulkRead.TargetModel.DataLoadOn;
        }


        private  void MarkProblematicCommand(ShceduledBulkRead bulkRead, DriveBulkReadErrorObject driveError)
        {
            lock (_syncScheduledReads)
            {
                // mark problematicCmnds[productInfo.HardwareType][problematicCmnd]=true so we will not try to bulk read this command ever again
                DriveHardwareType driveHardwareType = bulkRead.TargetModel.ProductInfo.HardwareType;
                
                if (!problematicCmnds.ContainsKey(driveHardwareType))
                    problematicCmnds[driveHardwareType] = new HashSet<string>();

                problematicCmnds[driveHardwareType].Add(driveError.problematicCommand);
                _targetsSchedule[bulkRead.TargetModel].pendingActions.Enqueue(new CalculateActualCommandsActionOfRead(this, bulkRead, bulkRead.TargetModel));
            }
        }


        private static void GetEmptyResultForBulkRead(CommandsSet commandsSet, out Dictionary<string, object> resultSet)
        {
            // (user writes wrong syntax) or (drive doesn't react because for example MC is stopping)
            resultSet = new Dictionary<string, object>();
            foreach (DriveCommand cmnd in commandsSet.commands)
            {
                resultSet.Add(cmnd.command, null);
            }
        }

        /// <summary>
        /// if no data needed it won't do anything
        /// </summary>
        /// <param name="bulkRead"></param>
        /// <param name="commands">means it will be read one by one</param>
        /// <param name="result">parameters not in library</param>
        private bool ReadDataNotInBulk(ShceduledBulkRead bulkRead, List<DriveCommand> commands, Dictionary<string, object> result)
        {
            Dictionary<string, string> commandsWithSyntaxErrors = new Dictionary<string, string>();
            foreach (DriveCommand cmd in commands)
            {
                if (CantReadBecauseOfUploadOrDownload(bulkRead))
                    return false;

                // A drive that drops mid-loop yields null values instead of failing the read.
                if (!bulkRead.TargetModel.Connected)
                    result.Add(cmd.command, null);
                else if (!bulkRead.TargetModel.SendCommandCheckErr(cmd.command, out string value, out string errorString, 1000))
                {
                    // The TargetModel calls our event to refresh the log for us - No `_log.Warn`
                    commandsWithSyntaxErrors.Add(cmd.command, errorString);
    
                    result.Add(cmd.command, null);
                }
                else
                {
                    object valueObj;
                    // An empty reply cannot be converted to a non-string type and becomes null.
                    // Strings keep the empty text.
                    if (string.IsNullOrEmpty(value) && cmd.commandType != typeof(string))
                        valueObj = null;
                    else
                    {
                        try
                        {
                            // Conversion uses the invariant culture, so the drive's decimal points
                            // parse the same on any machine locale.
                            valueObj = Convert.ChangeType(value, cmd.commandType, CultureInfo.InvariantCulture);
                        }
                        catch (Exception error)
                        {
                            valueObj = null;

                            _log.Error(cmd.command + "is not of type " + cmd.commandType + " conversion failed.", error);
                        }
                    }

                    result.Add(cmd.command, valueObj);
                }
            }

            // Syntax errors are reported once per read, after all commands have been tried.
            if (commandsWithSyntaxErrors.Count > 0)
                bulkRead.iDriveBulkReadModel.NotifyCommandWithSyntaxError(bulkRead.TargetModel, commandsWithSyntaxErrors);

            return true;
        }

        public struct DriveCommand
        {
            public Type commandType;
            public string command;
        }

        private void MarkEndOfSuccesfulRun(KeyValuePair<DateTimeWrapper, ShceduledBulkRead> bulkRead, TargetSchedule readSchedule)
        {
            // Need to lock it before calling this one
            DateTime nextRun = MaxDateTime(bulkRead.Value.NextRun.dt + bulkRead.Value.interval, DateTime.Now);
            ChangeNextRunOfRead(bulkRead, readSchedule, nextRun);
        }


        // Sets the next execution time of a given bulk read
        private void ChangeNextRunOfRead(KeyValuePair<DateTimeWrapper, ShceduledBulkRead> bulkRead, TargetSchedule readSchedule, DateTime newNextRun)
        {
            // Need to lock it before calling this one
            readSchedule.nextReads.Remove(bulkRead.Key);
            bulkRead.Value.NextRun = newNextRun;
            readSchedule.nextReads[bulkRead.Value.NextRun] = bulkRead.Value;
        }

        private static DateTime MaxDateTime(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }

        #region SingleAxis

        public void ScheduleOrRefreshExistingBulkRead(SingleAxisTargetModel target, IDriveBulkReadModel iDriveBulkRead, TimeSpan interval)
        {
            _log.Debug("schedule read: " + PrettifySchedulingLoggingMsg(target, iDriveBulkRead));

            lock (_syncScheduledReads)
            {
                if (_allTargetsRequestedReads.Count == 0 && _targetsSchedule.Count == 0)
                    StartListeningToWorkspaceEvents();

                if (target != null)
                    ScheduleSpecificBulkRead(target, new ShceduledBulkRead {interval = interval, Commands = GetListOfBulkReadCommands(iDriveBulkRead, target), NextRun = DateTime.MinValue, iDriveBulkReadModel = iDriveBulkRead, TargetModel = target});
                    
                else
                {
                    ShceduledBulkReadBasic bulkSchedule = new ShceduledBulkReadBasic { interval = interval, iDriveBulkReadModel = iDriveBulkRead};
                    _allTargetsRequestedReads[bulkSchedule.iDriveBulkReadModel] = bulkSchedule;

                    foreach (SingleAxisTargetModel targetsPossiblyRequired in _allConnectedDrives)
                        ScheduleGeneralBulkReadToSpecificTarget(targetsPossiblyRequired, bulkSchedule);
                }
            }
        }

        private  List<DriveCommand> GetListOfBulkReadCommands(IDriveBulkReadModel iDriveBulkReadModel, SingleAxisTargetModel targetModel)
        {
            // We might be here on the connection event from the device - Need to lock it from the calling process

            if (!targetModel.Connected)
                return null;

            List<DriveCommand> commands = iDriveBulkReadModel.GetListOfBulkReadCommands(targetModel);

            if (commands == null)
            {
                // We might just have accidently come at a moment we are connected but the event was fired before the personalityModel (a must requirement for Bulk Read) was loaded.
                _log.Error("The call to " + iDriveBulkReadModel + " cannot return null.");

                // A null list is turned into an empty one, so the read stays scheduled but reads
                // nothing until the list is refreshed.
                return new List<DriveCommand>();
            }

            // Eliminate case insensitive duplicates while preserving order
            List<DriveCommand> commnadsCaseInSensitive = new List<DriveCommand>();
            HashSet<string> parametersUpperCase = new HashSet<string>();
            foreach (DriveCommand v in commands)
            {
                // Duplicates are found by trimmed, upper-cased name, and the first spelling wins.
                // For example, "pos" followed by " POS " keeps only "pos".
                string pu = v.command.Trim().ToUpperInvariant();
                if (parametersUpperCase.Contains(pu))
                    continue;
                parametersUpperCase.Add(pu);
                commnadsCaseInSensitive.Add(v);
            }

            return commnadsCaseInSensitive;
        }

        private void ScheduleSpecificBulkRead(SingleAxisTargetModel targetModel, ShceduledBulkRead shceduledBulkRead)
        {
            // We might just be setting up things on a device with lots of stuff already written to (not a clean personality file) - we need to update on the current status with the bulk read command library

            // need to lock it from calling event

            AddAllGeneralReadsToTargetSchedule(targetModel);

            if (this._targetsSchedule[targetModel].reads.ContainsKey(shceduledBulkRead.iDriveBulkReadModel) && this._targetsSchedule[targetModel].reads[shceduledBulkRead.iDriveBulkReadModel].Commands != null)
                this._targetsSchedule[targetModel].pendingActions.Enqueue(new RefreshReadAction(this, targetModel, shceduledBulkRead));
            else
            {
                AddUniquelyBulkReadToNextRuns(_targetsSchedule[targetModel], shceduledBulkRead);
                this._targetsSchedule[targetModel].reads[shceduledBulkRead.iDriveBulkReadModel] = shceduledBulkRead;
                // Cancellation wakes a sleeping loop so it recalculates every set at once with the
                // new read included.
                this._targetsSchedule[targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(this, targetModel), true); // We want to start from the very begining to avoid problems with missing collisions on the drive's library for add new bulk read commands. We get the control back at `ExecuteTargetBulkReadsInLoop` 
            }

            SpawnTaskIfNeeded(targetModel);
        }

        private void SpawnTaskIfNeeded(SingleAxisTargetModel targetModel)
        {
            // need to lock it from calling event
            if (this._targetsSchedule[targetModel].reads.Count == 0 || _targetsSchedule[targetModel].IsTaskRunning || !targetModel.Connected) // No relevant tasks - or task is already running - or the device is not connected
                return;

            SingleAxisCommunication communication = targetModel.Communication as SingleAxisCommunication;
            // Without a personality model no loop is started. The next connect event tries again.
            if (communication != null && communication.DriveConnection.PersonalityModel == null)
                // Without a Personality file the process will collapse on us later
                return;

            // restart the task we need which needs recalculation
            _targetsSchedule[targetModel].IsTaskRunning = true;
            Task.Run(() => ExecuteTargetBulkReadsInLoop(targetModel)); // Don't need `await` since we want to return back to the context immediatly, no need to wait on this event to pass
        }

        private void ScheduleSpecificBulkReadIfNeeded(SingleAxisTargetModel targetModel)
        {
            // need to lock it from calling event

            if (AddAllGeneralReadsToTargetSchedule(targetModel))
                this._targetsSchedule[targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(this, targetModel));

            SpawnTaskIfNeeded(targetModel);
        }

        /// <summary>
        /// Adds the target to the schedule table, with all the reads that needs to be scheduled on all targets
        /// </summary>
        private bool AddAllGeneralReadsToTargetSchedule(SingleAxisTargetModel targetModel)
        {
            // need to lock it from calling event
            if (this._targetsSchedule.ContainsKey(targetModel))
                return false;

            // A new drive schedule starts with every read registered for all drives. It returns
            // true only when a new schedule was made and such reads exist, so a recalculation is
            // needed.
            this._targetsSchedule[targetModel] = new TargetSchedule();

            foreach (var readPair in _allTargetsRequestedReads)
            {
                var shceduledBulkRead = new ShceduledBulkRead
                {
                    Commands = GetListOfBulkReadCommands(readPair.Value.iDriveBulkReadModel, targetModel), interval = readPair.Value.interval, NextRun = DateTime.MinValue, iDriveBulkReadModel = readPair.Key, TargetModel = targetModel
                };

                this._targetsSchedule[targetModel].reads[shceduledBulkRead.iDriveBulkReadModel] = shceduledBulkRead;
                this._targetsSchedule[targetModel].nextReads[shceduledBulkRead.NextRun] = shceduledBulkRead;
            }

            return _allTargetsRequestedReads.Count > 0;
        }

        private void ScheduleGeneralBulkReadToSpecificTarget(SingleAxisTargetModel targetModel, ShceduledBulkReadBasic shceduledBulkRead)
        {
            // need to lock from the calling event
            if (!this._targetsSchedule.ContainsKey(targetModel))
                this._targetsSchedule[targetModel] = new TargetSchedule();

            if (this._targetsSchedule[targetModel].reads.ContainsKey(shceduledBulkRead.iDriveBulkReadModel) && this._targetsSchedule[targetModel].reads[shceduledBulkRead.iDriveBulkReadModel].Commands != null)
                this._targetsSchedule[targetModel].pendingActions.Enqueue(new RefreshReadAction(this, targetModel, shceduledBulkRead));
            else
            {
                ShceduledBulkRead newShceduledBulkRead = NewShceduledBulkRead(targetModel, shceduledBulkRead);

                AddUniquelyBulkReadToNextRuns(this._targetsSchedule[targetModel], newShceduledBulkRead);
                this._targetsSchedule[targetModel].reads[newShceduledBulkRead.iDriveBulkReadModel] = newShceduledBulkRead;

                this._targetsSchedule[targetModel].pendingActions.Enqueue(new CalculateActualCommandsAction(this, targetModel));
            }

            SpawnTaskIfNeeded(targetModel);
        }

        private ShceduledBulkRead NewShceduledBulkRead(SingleAxisTargetModel targetModel, ShceduledBulkReadBasic shceduledBulkRead)
        {
            return new ShceduledBulkRead
                { 
                    Commands = GetListOfBulkReadCommands(shceduledBulkRead.iDriveBulkReadModel, targetModel), interval = shceduledBulkRead.interval, NextRun = DateTime.MinValue, iDriveBulkReadModel = shceduledBulkRead.iDriveBulkReadModel, TargetModel = targetModel
                };
        }

        private void AddUniquelyBulkReadToNextRuns(TargetSchedule readsSchedule, ShceduledBulkRead newShceduledBulkRead)
        {
            if(readsSchedule.reads.ContainsKey(newShceduledBulkRead.iDriveBulkReadModel))
                RemoveNextReadByIdriveBulkReadUpdate(readsSchedule, newShceduledBulkRead.iDriveBulkReadModel); // Remove the existing next run of the same read

            readsSchedule.nextReads[newShceduledBulkRead.NextRun] = newShceduledBulkRead;
        }

        private static void RemoveNextReadByIdriveBulkReadUpdate(TargetSchedule scheduledRead, IDriveBulkReadModel iDriveBulkReadUpdate)
        {
            // May need to lock from caller

            List<DateTimeWrapper> elementsToRemove = new List<DateTimeWrapper>();
            foreach (KeyValuePair<DateTimeWrapper, ShceduledBulkRead> schedReadInf in scheduledRead.nextReads)
            {
                if (ReferenceEquals(schedReadInf.Value.iDriveBulkReadModel, iDriveBulkReadUpdate))
                {
                    elementsToRemove.Add(schedReadInf.Key);
                }
            }

            foreach (DateTimeWrapper schedReadInf in elementsToRemove)
                scheduledRead.nextReads.Remove(schedReadInf);
        }
        #endregion

        #region SingleAxis

        public void UnscheduleBulkRead(SingleAxisTargetModel target, IDriveBulkReadModel iDriveBulkRead)
        {
            _log.Debug("un-schedule read: " + PrettifySchedulingLoggingMsg(target, iDriveBulkRead));

            lock (_syncScheduledReads)
            {
                if (target == null) // Unschedule all
                {
                    if (_allTargetsRequestedReads.ContainsKey(iDriveBulkRead))
                        _allTargetsRequestedReads.Remove(iDriveBulkRead);

                    List<KeyValuePair<SingleAxisTargetModel, TargetSchedule>> targetsWithRelevantRead = new List<KeyValuePair<SingleAxisTargetModel, TargetSchedule>>();
                    foreach (KeyValuePair<SingleAxisTargetModel, TargetSchedule> item in _targetsSchedule) // Get the devices that were connected before we started the unscheduling process
                    {
                        if (item.Value.reads.ContainsKey(iDriveBulkRead))
                            targetsWithRelevantRead.Add(item);
                    }

                    // The list is copied first because performing an action at once can remove
                    // entries from _targetsSchedule during the loop.
                    foreach (KeyValuePair<SingleAxisTargetModel, TargetSchedule> targetsWithRelevantRead2 in targetsWithRelevantRead)
                        targetsWithRelevantRead2.Value.pendingActions.Enqueue(new RemoveReadAction(this, targetsWithRelevantRead2.Key, iDriveBulkRead), true);
                }
                else
                {
                    if (_targetsSchedule.ContainsKey(target)) // Unschedule only for required target or no action
                        _targetsSchedule[target].pendingActions.Enqueue(new RemoveReadAction(this, target, iDriveBulkRead), true);
                }
            }
        }

        private static string PrettifyIDriveBulkReadModelName(IDriveBulkReadModel iDriveBulkRead)
        {
            string iDriveBulkName = iDriveBulkRead.ToString();
            if(iDriveBulkName.Contains('.'))
                iDriveBulkName = iDriveBulkName.Substring(iDriveBulkName.LastIndexOf('.') + 1);
            return iDriveBulkName;
        }

        private static string PrettifySchedulingLoggingMsg(SingleAxisTargetModel target, IDriveBulkReadModel iDriveBulkRead)
        {
            return PrettifyIDriveBulkReadModelName(iDriveBulkRead) + " , " + (target == null ? "All targets" : target.Name);
        }

        #endregion

        #region MyRegion
        
        private void PerformPendingTasks(TargetSchedule scheduledRead)
        {
            PendingAction lastActionToRun = null;
            while (scheduledRead.pendingActions.Count > 0)
            {
                PendingAction actionToRun = scheduledRead.pendingActions.Dequeue();
                // Only the last queued recalculation is kept, and it runs after all other actions.
                // Earlier ones are dropped, because each recalculation rebuilds every read's sets
                // from scratch.
                if (actionToRun is CalculateActualCommandsAction)
                    lastActionToRun = actionToRun;
                else
                    actionToRun.PerformAction();
            }

            // no need for plethora of calculations, for now will do one if needed after all other actions
            if (lastActionToRun != null)
                lastActionToRun.PerformAction();
        }

        private static bool UnSetBulkReadToken(ShceduledBulkRead shceduledBulkRead, CommandsSet actualCommands)
        {
            // need to lock from the calling method if `actualCommands` is not totaly belongs to this thread

            if (actualCommands.IsBulkRead != IsBulkRead.Yes)
                return false;

            // A disconnected drive is left untouched, and false tells the caller no slot was
            // freed.
            if (!shceduledBulkRead.TargetModel.Connected) // just for safety, should not happen
                return false;

            shceduledBulkRead.TargetModel.UnsetBulkReadCommandsByToken(actualCommands.BuklReadTokenId);
            return true;
        }

        private void CalculateActualCommands(SingleAxisTargetModel targetModel, TargetSchedule scheduledRead)
        {
            // This function is equavilant to a queued action
            // If there is not yet a running task we enqueue it to run once the task starts
            if (!scheduledRead.IsTaskRunning)
            {
                // Always queue, even though no task runs yet. The plain Enqueue would perform the
                // action at once, and that action calls this method again, so the two would call
                // each other without end. The queued action runs on the loop's first pass.
                scheduledRead.pendingActions.ForceEnqueue(new CalculateActualCommandsAction(this, targetModel));
                return;
            }

            // Reads are processed by ascending interval, so a command shared by several reads is
            // claimed by the read that refreshes most often. The other reads list it as missing
            // and take its cached value. For example, "PX" at 100 ms and at 1 s is read by the 100
            // ms read, and the 1 s read reuses the value.
            var lazySortedList = scheduledRead.reads.OrderBy(pair => pair.Value.interval);

            HashSet<string> commandsProcessed = new HashSet<string>();

            var maxActualCommandsSize = MaxActualCommandsSize(targetModel, out DrivePersonalityModel personality);

            foreach (KeyValuePair<IDriveBulkReadModel, ShceduledBulkRead> readInfPair in lazySortedList)
            {
                ShceduledBulkRead readInf = readInfPair.Value;

                // just for safety - we would like to avoid exception at all cost. This is the best we can do for now
                if (readInf.Commands == null)
                    readInf.Commands = GetListOfBulkReadCommands(readInf.iDriveBulkReadModel, targetModel);

                if (readInf.Commands == null)
                    continue;

                CalculateActualCommandsOfRead(targetModel, scheduledRead, readInf, commandsProcessed, personality, maxActualCommandsSize);
            }
        }

        private static int MaxActualCommandsSize(SingleAxisTargetModel targetModel, out DraleLix.Drive.EASComponents.Personality.DrivePersonalityModel personality)
        {
            personality = null;
            int maxActualCommandsSize;

            if (targetModel.IsPlatinumDrive())
            {
                maxActualCommandsSize = DriveCommunication.MaxCommandsPerBulkRead;
                // A personality is loaded only for platinum drives. With a null personality no
                // parameter counts as bulk-readable.
                personality = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(targetModel);
            }
            else
                maxActualCommandsSize = int.MaxValue;
            return maxActualCommandsSize;
        }

        private void CalculateActualCommandsOfRead(SingleAxisTargetModel targetModel, TargetSchedule scheduledRead, ShceduledBulkRead read, HashSet<string> commandsProcessed, DrivePersonalityModel personality, int maxActualCommandsSize)
        {
            //calc the actual commands
            List<CommandsSet> previousActualCommands = read.ActualCommands;
            read.ActualCommands = new List<CommandsSet>();
            var curGroupOfActualCommands = new CommandsSet();
            CommandsSet groupOfCommandsForRegularNonBulkRead = null;
            if (targetModel.IsPlatinumDrive())
                groupOfCommandsForRegularNonBulkRead = new CommandsSet {IsBulkRead = IsBulkRead.NoBulkReadNotSupportedForTheseCommands};

            read.MissingCommands = new List<DriveCommand>();
            foreach (DriveCommand command in read.Commands)
            {
                // The command was already claimed by an earlier read. Register it in
                // reusedCommands so ExecuteBulkRead can index that dictionary for every missing
                // command without a missing key.
                if (commandsProcessed.Contains(command.command))
                {
                    if (!scheduledRead.reusedCommands.ContainsKey(command.command))
                        scheduledRead.reusedCommands[command.command] = null;

                    read.MissingCommands.Add(command);
                    continue; // Eliminating cross reads commands duplicates
                }

                if (groupOfCommandsForRegularNonBulkRead != null)
                {
                    // Membership is tested with the upper-cased command, so a match requires the
                    // recorded problematic name to be upper case as well.
                    if (problematicCmnds.ContainsKey(targetModel.ProductInfo.HardwareType) && problematicCmnds[targetModel.ProductInfo.HardwareType].Contains(command.command.ToUpperInvariant()))
                    {
                        // we know this case bulk read is not possible for this command
                        groupOfCommandsForRegularNonBulkRead.commands.Add(command);
                        continue;
                    }

                    if (!IsParameterSupportedForBulkRead(personality, command.command))
                    {
                        groupOfCommandsForRegularNonBulkRead.commands.Add(command);
                        continue;
                    }
                }

                // commands in the new bulk read - Actual commands i.e. commands mapped on slots that drive has
                curGroupOfActualCommands.commands.Add(command);
                // Platinum drives split bulk commands into sets of at most MaxCommandsPerBulkRead,
                // one drive slot each. Other drives get int.MaxValue, so everything lands in one
                // set that is later read one by one.
                if (curGroupOfActualCommands.commands.Count >= maxActualCommandsSize)
                {
                    read.ActualCommands.Add(curGroupOfActualCommands);
                    curGroupOfActualCommands = new CommandsSet();
                }

                // Only commands placed in a bulk set are marked as claimed. A command routed to
                // the one-by-one group is claimed by no read, so each read that lists it reads it
                // itself.
                commandsProcessed.Add(command.command); // this way we avoid commands duplicates in sereval reads
            }

            if (curGroupOfActualCommands.commands.Count > 0)
                read.ActualCommands.Add(curGroupOfActualCommands);
            if (groupOfCommandsForRegularNonBulkRead != null && groupOfCommandsForRegularNonBulkRead.commands.Count > 0)
                read.ActualCommands.Add(groupOfCommandsForRegularNonBulkRead);

            if (previousActualCommands == null)
                return;

            // keep the tokens of unchanged command sets, release the tokens of the others
            for (int i = 0; i < previousActualCommands.Count; i++)
            {
                CommandsSet previousCommands = previousActualCommands[i];
                if (i >= read.ActualCommands.Count)
                {
                    if (previousCommands.IsBulkRead == IsBulkRead.Yes)
                        UnSetBulkReadToken(read, previousCommands);
                }
                else
                {
                    CommandsSet currentCommands = read.ActualCommands[i];
                    if (previousCommands.commands.SequenceEqual(currentCommands.commands))
                    {
                        currentCommands.BuklReadTokenId = previousCommands.BuklReadTokenId;
                        currentCommands.IsBulkRead = previousCommands.IsBulkRead;
                    }
                    else
                    {
                        // Take the read's lock so the token is not released while ExecuteBulkRead
                        // is reading with it.
                        lock (read)
                        {
                            if (previousCommands.IsBulkRead == IsBulkRead.Yes)
                                UnSetBulkReadToken(read, previousCommands);
                        }
                    }
                }
            }
        }

        private bool IsParameterSupportedForBulkRead(DrivePersonalityModel personality, string cmnd)
        {
            if (personality == null)
                return false;

            ParseParamNameBasic(cmnd, out string paramNameBasic);

            if (!personality.ParametersDictionary.ContainsKey(paramNameBasic))
                return false;

            if (!IsBulkReadSupportedByPersonality(personality.ParametersDictionary[paramNameBasic]))
                return false;

            return true;
        }

        private bool IsBulkReadSupportedByPersonality(DraleLix.Common.EASComponents.Personality.ParameterBase parameterBase)
        {
            // Only structure arrays and simple arrays flagged in the personality can be bulk read.
            // Any other parameter kind is read one by one.
            if (parameterBase is DriveStructureArray structuresArray)
            {
                if (structuresArray.IsBulkReadSupported)
                    return true;
            }
            else if (parameterBase is DriveSimpleArray simpleArray)
            {
                if (simpleArray.IsBulkReadSupported)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Parese cmnd string name to name only
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramNameBasic"></param>
        public void ParseParamNameBasic(string paramName, out string paramNameBasic)
        {
            // The index suffix is dropped to look up the personality entry. "Pos[2]" becomes
            // "POS".
            int firstBrackets = paramName.IndexOf('[');
            if (firstBrackets != -1)
                paramNameBasic = paramName.Substring(0, firstBrackets).Trim().ToUpper();
            else
                paramNameBasic = paramName.Trim().ToUpper();
        }

        private void StopListeningToWorkspaceEvents()
        {
            Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(Target_CommunicationEvent);
            MainModel.Instance.Workspace.RemoveTargetEvent -= OnRemoveTargetEvent;
        }

        private void StartListeningToWorkspaceEvents()
        {
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent);
            MainModel.Instance.Workspace.RemoveTargetEvent += OnRemoveTargetEvent;
        }

        private void OnRemoveTargetEvent(object sender, EventArgs args)
        {
            // we should remove from records when a target is no longer needed
            var arguments3 = (TargetModelEventArgs) args;
            if (!(arguments3.Target is SingleAxisTargetModel targetModel))
                return;

            // May be we got here from the connection event
            if (!_targetsSchedule.ContainsKey(targetModel))
                return;

            lock (_syncScheduledReads)
            {
                // This should solve us the non-thread-safe issue with the dictionary - We really need to lock users of this dictionary
                if (_targetsSchedule.ContainsKey(targetModel))
                    _targetsSchedule[targetModel].pendingActions.Enqueue(new RemoveTargetAction(this, targetModel));
            }
        }

        private void Target_CommunicationEvent(CommunicationEventData data)
        {
            if (!(data.TargetModel is SingleAxisTargetModel targetModel))
                return;

            if (data.CommunicationEventType == CommunicationEventType.Connect)
            {
                // the connect event might be received during stop reads because of exicution on last run of the thread. let the thread execute before and receive this event after that
                bool stopReadsPending;
                lock (_syncScheduledReads)
                    stopReadsPending = _targetsSchedule.ContainsKey(targetModel) && StopReadsActionNotYetExecuted(targetModel);

                // When a stop is still queued, the connect is handled on another task, because
                // WaitForCancellationTokenToBeFulfilled polls until the loop has performed the
                // stop and would otherwise hold the event thread.
                if (stopReadsPending)
                    Task.Run(() => OnTargetConnect(targetModel));
                else
                    OnTargetConnect(targetModel);
            }

            // target disconnected 	   - reconnect / disconnect / close software
            // target significant changes - Download (not one for a specific file, but an event on changes in `PersonalityModel` in `Target`)
            if (data.CommunicationEventType == CommunicationEventType.Disconnect || data.CommunicationEventType == CommunicationEventType.PersonalityChanged)
            {
                OnTargetDisconnect(targetModel);
            }
        }

        private void OnTargetDisconnect(SingleAxisTargetModel targetModel)
        {
            lock (_syncScheduledReads)
            {
                _log.Debug("OnTargetDisconnect " + targetModel.Name);

                if (this._allConnectedDrives.Contains(targetModel)) // might be that the device wasn't even considered
                    this._allConnectedDrives.Remove(targetModel);

                DeactivateTargetModel(targetModel);
            }
        }

        private void OnTargetConnect(SingleAxisTargetModel targetModel)
        {
            lock (_syncScheduledReads)
            {
                _log.Debug("OnTargetConnect " + targetModel.Name);

                if (!this._allConnectedDrives.Contains(targetModel)) // might be that the device isn't even considered
                    this._allConnectedDrives.Add(targetModel);

                // Devices can be reconnected so we need to check about this
                WaitForCancellationTokenToBeFulfilled(targetModel);

                // Tokens claimed before the connection dropped no longer match the drive. All of
                // them are revoked and the sets go back to Unknown, so they request slots again.
                RevokeAllBulkReadTokens(targetModel); // Remove any hanging tokens from the device after we lost the connection

                // Check if there is any read not scheduled on this device and is supposed to run after the connect
                ScheduleSpecificBulkReadIfNeeded(targetModel);
            }
        }

        private void WaitForCancellationTokenToBeFulfilled(SingleAxisTargetModel targetModel)
        {
            while (true)
            {
                if (!this._targetsSchedule.ContainsKey(targetModel))
                    return;

                if (StopReadsActionNotYetExecuted(targetModel))
                {
                    // The task must be sleeping for us to wait upon this code
                    Monitor.Exit(_syncScheduledReads);
                    Thread.Sleep(50); // in milliseconds
                    Monitor.Enter(_syncScheduledReads);
                    continue;
                }

                // The stop task has already been executed
                return;
            }
        }

        private bool StopReadsActionNotYetExecuted(SingleAxisTargetModel targetModel)
        {
            return _targetsSchedule[targetModel].IsTaskRunning && _targetsSchedule[targetModel].pendingActions.OfType<StopReadsAction>().Any();
        }

        private void DeactivateTargetModel(SingleAxisTargetModel targetModel)
        {
            // It won't be there if there is no schedule or the schedule refers to an added read that doesn't require any bulk reads but just regular reads (Parameters are not supported for bulk read?)
            if (!this._targetsSchedule.ContainsKey(targetModel) || !this._targetsSchedule[targetModel].IsTaskRunning)
                return; // Either no schedule needed for this device or the needed thread already has been stopped prior to the event's happaning

            // Abort device's thread

            _targetsSchedule[targetModel].pendingActions.Enqueue(new StopReadsAction(this, targetModel), true); // This will pave us the way to exit the thread - The thread won't sleep wait on the next run and won't try to signal the target anymore for bulk read changes
        }

        #endregion
    }
}
