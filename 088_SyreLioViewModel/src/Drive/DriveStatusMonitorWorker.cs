/*
 * Drives a status-monitor grid from periodic drive bulk reads. Start subscribes to communication
 * events, and ScheduleBulkRead registers each named target with the shared DriveBulkReadingTasks
 * instance at a 200 ms interval. On each read, GetListOfBulkReadCommands takes a snapshot of the
 * grid, keeps the valid rows for that target and rebuilds a per-target map from uppercase command
 * to rows. Results and syntax errors flow back through UpdateUiWithResults into the echo of each
 * mapped row. Disconnect events and DataLoadOn turning true overwrite the echo of every mapped
 * row, and Stop unschedules the registered targets and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action.ErrorHandling;
using SyreLio.Core.Base.Strings;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;

namespace SyreLio.View.Model.Drive
{
    public class DriveStatusMonitorWorker : IDriveBulkReadModel
    {
        /// <summary>
        /// Assigned by Start; GetListOfBulkReadCommands and IsSignalValid dereference it, so Start
        /// must run with a non-null argument before the first read is built.
        /// </summary>
        private StatusMonitorToolModel _toolModel;

        /// <summary>
        /// A new TimeSpan of 200 ms on each access, always the same value.
        /// </summary>
        public TimeSpan RunningInterval => new TimeSpan(0, 0, 0, 0, 200);

        /// <summary>
        /// Per target, maps uppercase command text to the grid rows showing that command; the inner
        /// map is replaced on every GetListOfBulkReadCommands call and read by the echo-writing
        /// methods.
        /// </summary>
        private readonly Dictionary<SingleAxisTargetModel, Dictionary<string, List<StatusMonitorGridRow>>> commandToRowNumber = new Dictionary<SingleAxisTargetModel, Dictionary<string, List<StatusMonitorGridRow>>>();
        /// <summary>
        /// A set, so a target scheduled repeatedly is stored once; Stop walks it to unschedule
        /// every target.
        /// </summary>
        private readonly HashSet<SingleAxisTargetModel> targetsBeingScheduled;
        private readonly DriveBulkReadingTasks driveBulkReadingTasks;
        /// <summary>
        /// Reused snapshot buffer; it starts with 50 slots and is reallocated only when the grid
        /// holds more rows than it can.
        /// </summary>
        private StatusMonitorGridRow[] targetRows = new StatusMonitorGridRow[50];

        public DriveStatusMonitorWorker()
        {
            driveBulkReadingTasks = DriveBulkReadingTasks.Instance;
            targetsBeingScheduled = new HashSet<SingleAxisTargetModel>();
        }

        public void Start(StatusMonitorToolModel param)
        {
            // A null argument leaves the worker without a tool model and without a subscription.
            if (param == null)
            {
                return;
            }
            _toolModel = param;
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent);
        }

        public void Stop()
        {
            foreach (SingleAxisTargetModel targetModel in targetsBeingScheduled)
            {
                UnScheduleBulkRead(targetModel);
            }
            Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(Target_CommunicationEvent);
        }

        private void UnScheduleBulkRead(SingleAxisTargetModel targetModel)
        {
            targetModel.PropertyChanged -= TargetModel_PropertyChanged;
            driveBulkReadingTasks.UnscheduleBulkRead(targetModel, this);
        }

        /// <summary>
        /// The target is resolved by partial name through getTarget; a name starting with the none
        /// marker, or matching no target, returns without scheduling anything.
        /// </summary>
        public void ScheduleBulkRead(string targetName)
        {
            SingleAxisTargetModel targetModel = getTarget(targetName);
            if (targetModel == null)
            {
                return;
            }
            targetsBeingScheduled.Add(targetModel);
            driveBulkReadingTasks.ScheduleOrRefreshExistingBulkRead(targetModel, this, RunningInterval);
            // The handler is removed first so a target scheduled twice keeps a single
            // subscription, like the set entry.
            targetModel.PropertyChanged -= TargetModel_PropertyChanged;
            targetModel.PropertyChanged += TargetModel_PropertyChanged;
        }

        /// <summary>
        /// Each distinct target name is scheduled once, e.g. deleted rows on targets A, A and B
        /// give two ScheduleBulkRead calls.
        /// </summary>
        public void RowsDeleted(List<StatusMonitorGridRow> rows)
        {
            HashSet<string> targetNames = new HashSet<string>();
            foreach (StatusMonitorGridRow row in rows)
            {
                targetNames.Add(row.TargetName);
            }
            foreach (string targetName in targetNames)
            {
                ScheduleBulkRead(targetName);
            }
        }

        /// <summary>
        /// Only DataLoadOn becoming true acts here; while it stays on, UpdateUiWithResults ignores
        /// incoming results, so the data-load message stays visible.
        /// </summary>
        protected virtual void TargetModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SingleAxisTargetModel targetModel = sender as SingleAxisTargetModel;
            if (targetModel == null || e.PropertyName != "DataLoadOn")
            {
                return;
            }
            if (targetModel.DataLoadOn)
            {
                SetEchoToAllRowsOfTargetModel(targetModel, Resource.DataLoadOnMessage);
            }
        }

        /// <summary>
        /// Handles only disconnects of single-axis targets that already have a command map, that
        /// is, targets whose read list has been built at least once.
        /// </summary>
        private void Target_CommunicationEvent(CommunicationEventData data)
        {
            SingleAxisTargetModel targetModel = data.TargetModel as SingleAxisTargetModel;
            if (targetModel == null)
            {
                return;
            }
            if (data.CommunicationEventType != Communication.Base.CommunicationEventType.Disconnect)
            {
                return;
            }
            // Needed because SetEchoToAllRowsOfTargetModel indexes the map directly and would
            // throw for an unknown target.
            if (!commandToRowNumber.ContainsKey(targetModel))
            {
                return;
            }
            string errMsg = string.Format(Resource.NoConnection, CommandSendingToolModel.GetTargetPartialName(targetModel.DictionaryName));
            SetEchoToAllRowsOfTargetModel(targetModel, errMsg);
        }

        /// <summary>
        /// Rows entered the map because their target name equalled targetModel.Name; a row renamed
        /// since then gets the TargetIllegal text, and the rest get echoToSet.
        /// </summary>
        private void SetEchoToAllRowsOfTargetModel(SingleAxisTargetModel targetModel, string echoToSet)
        {
            var commandRowsPair = commandToRowNumber[targetModel];
            foreach (KeyValuePair<string, List<StatusMonitorGridRow>> commandRowsPairTmp in commandRowsPair)
            {
                List<StatusMonitorGridRow> rows = commandRowsPair[commandRowsPairTmp.Key];
                foreach (var row in rows)
                {
                    if (row.TargetName.Equals(NotationConventions.NoneAstr))
                    {
                        row.Echo = Resource.NoTargetSelected1;
                    }
                    if (!row.TargetName.Equals(targetModel.Name))
                    {
                        row.Echo = string.Format(Resource.TargetIllegal, row.TargetName);
                    }
                    else
                    {
                        row.Echo = echoToSet;
                    }
                }

            }
        }

        /// <summary>
        /// Shared by both result paths. Result keys are looked up exactly against the uppercase map
        /// keys, while row signals are compared ignoring case. Nothing happens while the target is
        /// disconnected or loading data.
        /// </summary>
        public void UpdateUiWithResults<T>(SingleAxisTargetModel targetModel, Dictionary<string, T> result, bool isError)
        {
            if (!targetModel.Connected || targetModel.DataLoadOn)
            {
                return;
            }

            // Throws if the target has no entry; GetListOfBulkReadCommands creates one when it
            // builds the read list.
            var commandRowsPair = commandToRowNumber[targetModel];

            string echo;
            List<StatusMonitorGridRow> rows;
            string strResult;
            SingleAxisTargetModel singleAxisTargetModel;
            Dictionary<string, SingleAxisTargetModel> check = new Dictionary<string, SingleAxisTargetModel>();

            foreach (var commandBackReturn in result)
            {
                // A null value leaves the rows for that command with their previous echo.
                if (commandBackReturn.Value == null)
                {
                    continue;
                }
                echo = commandBackReturn.Value.ToString();
                if (commandRowsPair.ContainsKey(commandBackReturn.Key))
                {
                    rows = commandRowsPair[commandBackReturn.Key];
                    if (isError)
                    {
                        // Error text is flattened to one line: carriage returns and semicolons
                        // become spaces, e.g. "Bad\r;" becomes "Bad  ".
                        strResult = echo.Replace('\r', ' ').Replace(';', ' ');
                    }
                    else
                    {
                        strResult = echo;
                    }
                    // The cache is rebuilt for each command key, so five rows naming the same
                    // foreign target cost one getTarget lookup per command.
                    check = new Dictionary<string, SingleAxisTargetModel>();
                    foreach (var row in rows)
                    {
                        // A row whose target name no longer matches gets the TargetIllegal text
                        // only when that name resolves to no target; a row naming another existing
                        // target is left unchanged.
                        if (!row.TargetName.Equals(targetModel.Name))
                        {
                            if (!check.ContainsKey(row.TargetName))
                            {
                                singleAxisTargetModel = getTarget(row.TargetName);
                                check[row.TargetName] = singleAxisTargetModel;
                            }
                            else 
                            {
                                singleAxisTargetModel = check[row.TargetName];
                            }
                            if (singleAxisTargetModel == null)
                            {
                                row.Echo = string.Format(Resource.TargetIllegal, row.TargetName);
                            }
                        }
                        else if (row.Signal.Equals(commandBackReturn.Key, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The echo and its tooltip both get the same text.
                            row.Echo = strResult;
                            row.EchoTooltip = strResult;
                        }
                    }
                }
            }
        }

        public void NotifyCommandWithSyntaxError(
            SingleAxisTargetModel targetModel,
            Dictionary<string, string> commandsErrs)
        {
            UpdateUiWithResults(targetModel, commandsErrs, true);
        }

        public void UpdateBulkReadResult(SingleAxisTargetModel targetModel,
            Dictionary<string, object> result)
        {
            UpdateUiWithResults(targetModel, result, false);
        }

        /// <summary>
        /// Only rows whose target name equals targetModel.Name exactly and that pass IsSignalValid
        /// contribute, each as a string-typed command in uppercase. Two rows with the same signal
        /// add the command twice but share one map list.
        /// </summary>
        public List<DriveBulkReadingTasks.DriveCommand> GetListOfBulkReadCommands(SingleAxisTargetModel targetModel)
        {
            List<DriveBulkReadingTasks.DriveCommand> retVal = new List<DriveBulkReadingTasks.DriveCommand>();
            int rowCount = _toolModel.StatusMonitorGrid.Count;
            if (targetRows.Length < rowCount)
            {
                targetRows = new StatusMonitorGridRow[rowCount];
            }
            // Clearing removes rows left over from an earlier, longer snapshot before the copy.
            Array.Clear(targetRows, 0, targetRows.Length);
            // The loop then runs over this fixed copy rather than the live grid.
            _toolModel.StatusMonitorGrid.CopyTo(targetRows, 0);
            if (!commandToRowNumber.ContainsKey(targetModel))
            {
                // Checked again under a lock on the map so that only one caller adds the empty
                // entry; the rebuilt map replaces it below.
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(commandToRowNumber, ref lockTaken);
                    if (!commandToRowNumber.ContainsKey(targetModel))
                    {
                        commandToRowNumber.Add(targetModel, new Dictionary<string, List<StatusMonitorGridRow>>());
                    }
                }
                finally
                {

                    if (lockTaken)
                    {
                        Monitor.Exit(commandToRowNumber);
                    }
                }
            }

            Dictionary<string, List<StatusMonitorGridRow>> tmpCommandToRowNumber = new Dictionary<string, List<StatusMonitorGridRow>>();

            for (int i = 0; i < rowCount; i++)
            {
                StatusMonitorGridRow row = targetRows[i];
                if (row != null)
                {
                    string targetName = row.TargetName;
                    // Uppercase keys must match the keys of the returned results in
                    // UpdateUiWithResults.
                    string command = row.Signal.ToUpperInvariant();
                    _toolModel.CurrentCommandLine = "";
                    if (targetModel.Name.Equals(targetName))
                    {
                        if (IsSignalValid(row))
                        {
                            retVal.Add(new DriveBulkReadingTasks.DriveCommand() { command = command, commandType = typeof(string) });
                            if (!tmpCommandToRowNumber.ContainsKey(command))
                            {
                                tmpCommandToRowNumber[command] = new List<StatusMonitorGridRow>();
                            }
                            tmpCommandToRowNumber[command].Add(row);
                        }
                    }
                }
            }
            // Swapping in a new map drops rows that are no longer in the grid or no longer valid.
            commandToRowNumber[targetModel] = tmpCommandToRowNumber;
            return retVal;
        }

        /// <summary>
        /// Checks run in order. An empty signal, or one containing the literal "None"
        /// (case-sensitive), is rejected without an echo; invalid text gets IllegalCommand, and a
        /// forbidden command gets ForbiddenCommandMessage.
        /// </summary>
        private bool IsSignalValid(StatusMonitorGridRow row)
        {
            string signal = row.Signal;
            if (string.IsNullOrEmpty(signal) || signal.IndexOf("None") != -1)
            {
                return false;
            }
            if (!_toolModel.IsSignalTextValid(signal))
            {
                row.Echo = Resource.IllegalCommand;
                return false;
            }
            if (_toolModel.IsForbiddenCommand(signal))
            {
                row.Echo = Resource.ForbiddenCommandMessage;
                return false;
            }
            return true;
        }

        internal SingleAxisTargetModel getTarget(string targetName)
        {
            // The none marker is compared with its leading whitespace trimmed; any matching prefix
            // yields null.
            if (targetName.StartsWith(NotationConventions.NoneAstr.TrimStart()))
            {
                return null;
            }
            return findTargetByPartialName(targetName);
        }

        /// <summary>
        /// NG targets are searched first and SimpleIQ targets only when there is no NG match, so an
        /// NG match wins.
        /// </summary>
        private SingleAxisTargetModel findTargetByPartialName(string partialName)
        {
            var targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetNGTargets(ref targets, true);
            SingleAxisTargetModel model = findTargetInCollection(partialName, targets);
            if (model != null)
            {
                return model;
            }
            targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetSimpleIQTargets(ref targets, true);
            return findTargetInCollection(partialName, targets);
        }

        /// <summary>
        /// Substring match on DictionaryName, and the first hit in enumeration order wins, e.g.
        /// "Ax" returns whichever of "Axis1" and "Axis2" comes first; the cast throws if that
        /// target is not single-axis.
        /// </summary>
        private SingleAxisTargetModel findTargetInCollection(string partialName, TargetModelsCollection targets)
        {
            foreach (TargetModel target in targets)
            {
                if (target.DictionaryName.Contains(partialName))
                {
                    return (SingleAxisTargetModel)target;
                }
            }
            return null;
        }
    }
}
