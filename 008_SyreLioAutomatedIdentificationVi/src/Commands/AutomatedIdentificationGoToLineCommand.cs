/*
 * Moves the connected targets to the positions stored in one chosen experiment step.
 * UpdateCanExecute enables the command only when a connected target is selected, no single
 * experiment is running, the experiment is aborted or stopped with its thread finished, and a step
 * is selected; the change handlers re-run that check whenever the inputs change. Execute validates
 * the targets, asks the user to confirm, caches the settling timeout and starts Worker_DoWork on a
 * BackgroundWorker, which takes either the Maestro path or the drive path. On both paths each base
 * target gets its own Task that powers it on if needed, sends it to its step value, waits for it
 * to settle and powers it off again only if this command powered it on.
 */
namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    #region Using Directives


    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Common.Logging;
    using SyreLio.AutomatedIdentification.Model;
    using SyreLio.AutomatedIdentification.ViewModel.Properties;
    using SyreLio.Core.Base;
    using SyreLio.Core.Model;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.ErrorProcessing;
    using SyreLio.ExperimentBaseTool.Model;
    using SyreLio.ExperimentBaseTool.ViewModel.Commands;
    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.ErrorHandling;
    using SyreLio.Target.Model.TargetDevices;
    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.GMAS.MMCLibDotNET.Personality;
    using ExperimentBaseToolViewModel = SyreLio.ExperimentBaseTool.ViewModel.ExperimentBaseToolViewModel;

    #endregion

    /// <summary>
    /// Represents a command that move the target device to the selected experiment step.
    /// </summary>
    public class AutomatedIdentificationGoToLineCommand : ExperimentToolCommand
    {
        #region Private Members

        /// <summary>
        /// Shared by the background tasks, which report failures only through this log and the
        /// error dialogs because Execute attaches no completion handler.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationGoToLineCommand));
        /// <summary>
        /// Seconds to wait after a target first reports standstill; copied in Execute before the
        /// worker starts and read by WaitDriveStand and WaitMaestroChildStand in every task of that
        /// run.
        /// </summary>
        private int _settlingTimeout;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Updates the 'CanExecute' property indicates whether this command can execute,
        /// or in other words, this command is enabled/disabled.
        /// </summary>
        protected override void UpdateCanExecute()
        {
            // Any exception is swallowed, so CanExecuteProp keeps whatever value it had before
            // this call.
            try
            {
                // Direct cast: a tool model of another type throws here and lands in the empty
                // catch, while a null tool model casts to null and is rejected by the check below.
                AutomatedIdentificationToolViewModel model = (AutomatedIdentificationToolViewModel)toolModel;

                // The null checks come first so the later member accesses and the cast of
                // ExperimentProcess are reached only on non-null objects.
                if (toolModel != null &&
                    toolModel.SelectedTarget != null &&
                    //a target is selected
                    toolModel.SelectedTarget.Connected &&
                    toolModel.Model != null &&
                    //model exists
                    !((AutomatedIdentificationExperimentProcessModel)toolModel.Model.ExperimentProcess).SingleExperimentRunning)
                {
                    // Two selection modes that match GetBasePoints: the results tab needs a
                    // selected step result, and any other tab needs exactly one selected step row
                    // plus at least one base target.
                    if ((model.SelectedTab == AITabEnum.ExpResults && model.SelectedStepResult != null) ||
                        (model.SelectedTab != AITabEnum.ExpResults && model.SelectedExpStepRows.Count == 1
                        && toolModel.Model.ExperimentSettings.BaseTargets.Count > 0))
                    {
                        // Motion is allowed only while no experiment can drive the hardware:
                        // either aborted, or stopped with its worker thread no longer running.
                        if (toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.Aborted ||
                            (toolModel.Model.ExperimentProcess.IsExperimentStopped &&
                            !toolModel.Model.ExperimentProcess.IsThreadRunning))
                        {
                            CanExecuteProp = true;
                            return;
                        }
                    }
                }

                // Reached by every path that did not return above.
                CanExecuteProp = false;
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Invokes when the command is executed.
        /// </summary>
        /// <param name="parameter">A command parameter.</param>
        public override void Execute(object parameter)
        {
            try
            {
                // With no base targets there is nothing to move, so the command ends silently.
                if (!toolModel.Model.ExperimentSettings.FlatBaseTargets.Any())
                {
                    return;
                }

                // Soft cast; a null result throws on the next line and is swallowed by the catch
                // below.
                var model = toolModel as AutomatedIdentificationToolViewModel;

                // A failed target validation ends the command before any confirmation or motion.
                if (!AutomatedIdentificationCommandUtils.ValidateAIExperimentTargets(model.AutomatedIdentificationSettings, false))
                {
                    return;
                }

                // The user must confirm with OK; Cancel leaves the hardware untouched.
                if (MessagePanel.ShowWarningMessagePanel(Resources.GoToLineCaption,
                        Resources.BeforeGoToLineWarning, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                {
                    return;
                }

                // Read on the calling thread so the wait loops on the worker threads use one fixed
                // value for the whole run.
                _settlingTimeout = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings.SettlingTimeout;
                // Execute returns at once; the motion itself runs on the worker thread.
                var worker = new BackgroundWorker();
                worker.DoWork += Worker_DoWork;
                worker.RunWorkerAsync();
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Occurs when the value of the ToolModel property is changed.
        /// </summary>
        /// <param name="oldToolModel">The old model.</param>
        /// <param name="newToolModel">The new model.</param>
        protected override void OnToolModelChanged(ExperimentBaseToolViewModel oldToolModel,
            ExperimentBaseToolViewModel newToolModel)
        {
            // The base handler runs first, then the subscriptions move from the old model to the
            // new one.
            base.OnToolModelChanged(oldToolModel, newToolModel);

            if (oldToolModel != null)
            {
                // Detaching the old model stops a replaced view model from still re-evaluating
                // this command.
                oldToolModel.PropertyChanged -= ToolModel_PropertyChanged;
                oldToolModel.SelectedExpStepRows.CollectionChanged -= SelectedExpStepRows_CollectionChanged;
            }

            if (newToolModel != null)
            {
                newToolModel.PropertyChanged += ToolModel_PropertyChanged;
                newToolModel.SelectedExpStepRows.CollectionChanged += SelectedExpStepRows_CollectionChanged;
            }
        }

        /// <summary>
        /// Only these property names trigger a re-evaluation; other property changes are ignored.
        /// </summary>
        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedDrive":
                case "SelectedTab":
                case "SelectedStepResult":
                    UpdateCanExecute();
                    break;
            }
        }

        /// <summary>
        /// A change in the selected rows can flip the exactly-one-row rule in UpdateCanExecute.
        /// </summary>
        private void SelectedExpStepRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCanExecute();
        }

        /// <summary>
        /// Occurs when the value of the ExperimentSettingsModel property is changed.
        /// </summary>
        /// <param name="oldExperimentSettings">The old experiment settings.</param>
        /// <param name="newExperimentSettings">The new experiment settings.</param>
        protected override void OnExperimentSettingsModelChanged(ExperimentSettingsModel oldExperimentSettings,
            ExperimentSettingsModel newExperimentSettings)
        {
            base.OnExperimentSettingsModelChanged(oldExperimentSettings, newExperimentSettings);

            if (oldExperimentSettings != null)
            {
                // Same detach-then-attach pattern as for the tool model, here for the base-target
                // count rule.
                oldExperimentSettings.BaseTargets.CollectionChanged -= BaseTargets_CollectionChanged;
            }

            if (newExperimentSettings != null)
            {
                newExperimentSettings.BaseTargets.CollectionChanged += BaseTargets_CollectionChanged;
            }
        }

        /// <summary>
        /// Adding or removing base targets can flip the rule that requires at least one base
        /// target.
        /// </summary>
        private void BaseTargets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCanExecute();
        }

        #endregion

        /// <summary>
        /// Runs on the BackgroundWorker thread; exceptions thrown here are swallowed, but the tasks
        /// it starts run on their own and their failures do not come back to this catch.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A thread's name can be set only once, so it is named only when it has no name
                // yet.
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
                {
                    Thread.CurrentThread.Name = "Automated Identification Go To";
                }

                // The MotionUnderMaestro setting picks the path: GMAS groups and axes through the
                // Maestro, or single-axis drives through text commands.
                if (((AutomatedIdentificationExperimentSettingsModel)toolModel.Model.ExperimentSettings).MotionUnderMaestro)
                {
                    MoveMaestroTargets();
                }
                else
                {
                    MoveDrives();
                }
            }
            catch
            {
                //donothing
            }
        }

        /// <summary>
        /// Resolves two parameter numbers from the personality of the selected Maestro version; a
        /// missing dictionary key throws before any task starts and ends in Worker_DoWork's catch.
        /// </summary>
        private void MoveMaestroTargets()
        {
            var model = toolModel as AutomatedIdentificationToolViewModel;
            var AISettings = model.AutomatedIdentificationSettings;
            var maestroPersonality =
                PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, AISettings.SelectedMaestro.Version)
                    as MaestroPersonality;

            // These numbers are later passed to GetBoolParameter to read the status register and
            // the axis state of groups and axes.
            uint statusRegisterParameterNumber = Convert.ToUInt32(
                ((MaestroParameter)maestroPersonality.ParametersDictionary["STATUS_REGISTER"]).eNumNumber);

            uint axisStateParameterNumber = Convert.ToUInt32(
                ((MaestroParameter)maestroPersonality.ParametersDictionary["AXIS_STATE"]).eNumNumber);
            //*****************************************
            //****  gather base points dictionary  ****
            //*****************************************
            Dictionary<object, DoubleValue> basePoints = GetBasePoints();

            //************************************
            //*****  lunch multiple go-tos   *****
            //************************************
            foreach (TargetModel baseTarget in AISettings.BaseTargetsView)
            {
                // One task per base target in BaseTargetsView, started without waiting, so all
                // targets move at the same time and this method returns right after launching
                // them; every task reads the same basePoints dictionary.
                Task moveTask = new Task(() =>
                {
                    try
                    {
                        // Groups and network axes take separate branches; any other target type is
                        // skipped.
                        var group = baseTarget as GMASGroupTargetModel;
                        if (group != null)
                        {
                            // PowerOnGroup fills this list with the child axes and the group that
                            // this run powered on, so only those are powered off afterwards.
                            List<TargetModel> targetsToPowerOff = new List<TargetModel>();
                            //***** starting going to online points  *****
                            if (PowerOnGroup(group, axisStateParameterNumber, targetsToPowerOff))
                            {
                                //***** points  *****
                                List<double> points = new List<double>();
                                // Builds the positions in the order group.Axes enumerates them,
                                // matching each axis name to the name of a base-point target; for
                                // example, axes X then Y with step values 10 and 20 give [10, 20],
                                // which MoveLinearAbsolute takes in that order.
                                foreach (KeyValuePair<string, GMASGroupsReferenceTargetModel> axisPair in group.Axes)
                                {
                                    string axisName = axisPair.Key;
                                    var currentPoint =
                                        basePoints.FirstOrDefault(_basePoint => (_basePoint.Key as ExperimentBaseTarget).Target.Name == axisName);
                                    points.Add(currentPoint.Value.Value.Value);
                                }

                                // Group motion parameters come from the AI settings dictionary,
                                // keyed by the group itself.
                                AxisMotionParams groupParams = AISettings.AxesMotionParamsDic[group];
                                //**** send the group to selected points  *****
                                MoveGroup(group, points, groupParams);

                                // Any() is checked first, so the standstill wait runs only when
                                // something must be powered off; the group status masks decide
                                // standby and error.
                                if (targetsToPowerOff.Any() && WaitMaestroChildStand(group, statusRegisterParameterNumber,
                                    axisStateParameterNumber, Convert.ToUInt32(GroupStatus.NC_GROUP_STANDBY_MASK),
                                    Convert.ToUInt32(GroupStatus.NC_GROUP_ERROR_STOP_MASK | GroupStatus.NC_GROUP_DISABLED_MASK)))
                                {
                                    // Child axes were added by PowerOnGroup's child tasks before
                                    // the group itself, so they are powered off first and the
                                    // group is disabled last.
                                    foreach (var target in targetsToPowerOff)
                                    {
                                        // The group entry is the one PowerOnGroup appended after
                                        // enabling the group.
                                        if (target == group)
                                        {
                                            //power off group will automatically power off all group child-axes
                                            group.MmcGroup.GroupDisable();
                                        }
                                        else
                                        {
                                            var GMASNetworkTarget = target as GMASNetworkTargetModel;
                                            if (GMASNetworkTarget != null)
                                            {
                                                GMASNetworkTarget.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Single-axis branch: the base point is matched with Equals on the
                            // target object rather than by name.
                            var networkTarget = baseTarget as GMASNetworkTargetModel;
                            if (networkTarget != null)
                            {
                                bool powerOffOnFinish;
                                //****************************
                                //***** start move axis  *****
                                //****************************
                                if (PowerOnAxis(networkTarget, axisStateParameterNumber, out powerOffOnFinish))
                                {
                                    // The axis parameters are read from the experiment settings'
                                    // dictionary, keyed by the network target.
                                    AxisMotionParams axisParams = toolModel.Model.ExperimentSettings.AxesMotionParamsDic[networkTarget];
                                    //***** point  *****
                                    var currentPoint =
                                            basePoints.FirstOrDefault(_basePoint => (_basePoint.Key as ExperimentBaseTarget).Target.Equals(networkTarget));
                                    //**** send the axis to selected point  *****
                                    MoveAxis(networkTarget, currentPoint.Value.Value.Value, axisParams);

                                    // Power-off happens only if PowerOnAxis switched the axis on
                                    // and the wait with the PLC status masks returns true.
                                    if (powerOffOnFinish && WaitMaestroChildStand(networkTarget, statusRegisterParameterNumber,
                                        axisStateParameterNumber, Convert.ToUInt32(DevicePLCStatus.STAND_STILL),
                                        Convert.ToUInt32(DevicePLCStatus.ERROR_STOP | DevicePLCStatus.DISABLED)))
                                    {
                                        networkTarget.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                                    }
                                }
                            }
                        }
                    }
                    catch (MMCException mmcEx)
                    {
                        // Only MMCException is handled inside the task; it becomes a device
                        // message when the processor can build one for the selected Maestro
                        // version.
                        DeviceErrorMessage errorMessage;
                        //create detailed error message
                        bool isCreated = DeviceErrorProcessor.Instance.CreateMaestroError(mmcEx,
                            AISettings.SelectedMaestro.Version, out errorMessage);

                        if (isCreated)
                        {
                            // A real error is shown to the user with the go-to failure text in
                            // front of its details, while a non-error message is only logged as a
                            // warning.
                            if (errorMessage.IsError)
                            {
                                //to display also the failing axis name
                                var commandFailureMessage = Resources.GoToLineFailed;
                                if (!string.IsNullOrEmpty(mmcEx.AxisName))
                                {
                                    // With an axis name, for example, the prefix becomes the
                                    // GoToLineFailed text, then ", ", then the TargetAxis text
                                    // formatted with that name.
                                    commandFailureMessage += ", " + string.Format(Resources.TargetAxis, mmcEx.AxisName);
                                }
                                errorMessage.Details = commandFailureMessage + errorMessage.Details;
                                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                                log.Error("Go to Line Failure: " + errorMessage.ErrorMessage, mmcEx);
                            }
                            else
                            {
                                log.Warn(errorMessage.ErrorMessage, mmcEx);
                            }
                        }
                        else
                        {
                            // No device message could be built, so the failure is only logged.
                            log.Error("Go to Line Failure", mmcEx);
                        }
                    }
                });

                // Started here rather than created running, so every task starts only after its
                // lambda has captured its own baseTarget.
                moveTask.Start();
            }
        }

        /// <summary>
        /// Drive path: each item of BaseTargets is cast to SingleAxisTargetModel by the foreach and
        /// handled in its own concurrently running task.
        /// </summary>
        private void MoveDrives()
        {
            // Out buffers for the final "MO=0" command; their values are not inspected.
            string res;
            DeviceErrorMessage error;
            //*****************************************
            //****  gather base points dictionary  ****
            //*****************************************
            Dictionary<object, DoubleValue> basePoints = GetBasePoints();

            //***** starting going to base points  *****
            foreach (SingleAxisTargetModel drive in toolModel.Model.ExperimentSettings.BaseTargets)
            {
                Task moveTask = new Task(() =>
                {
                    bool powerOff = false;
                    // A drive whose MotorStatus is false is powered on here and marked so that it
                    // is powered off again after the move.
                    if (!drive.MotorStatus)
                    {
                        powerOff = true;
                        if (!PowerOnDrive(drive))
                        {
                            return;
                        }
                    }

                    // The drive moves only after its motion parameters are sent successfully;
                    // otherwise the task ends without moving it.
                    if (AutomatedIdentificationCommandUtils.SendDriveMotionParams(drive, toolModel.Model))
                    {
                        //***** point  *****
                        var currentPoint =
                            basePoints.FirstOrDefault(_basePoint => (_basePoint.Key as ExperimentBaseTarget).Target.Equals(drive));
                        //**** move drive  *****
                        MoveDrive(drive, currentPoint.Value.Value.Value);

                        // Only drives this task powered on are switched off, and only after
                        // WaitDriveStand returns true.
                        if (powerOff)
                        {
                            if (WaitDriveStand(drive))
                            {
                                drive.SendCommandCheckErr("MO=0", out res, out error, 1000);
                            }
                        }
                    }
                });

                moveTask.Start();
            }
        }

        /// <summary>
        /// Picks the step by the same tab rule that UpdateCanExecute checks and copies each value
        /// into a new DoubleValue under the step's original key; callers cast these keys to
        /// ExperimentBaseTarget.
        /// </summary>
        private Dictionary<object, DoubleValue> GetBasePoints()
        {
            var model = toolModel as AutomatedIdentificationToolViewModel;
            ExpStepModel expStepModel;
            if (model.SelectedTab == AITabEnum.ExpResults)
            {
                // On the results tab the positions come from the selected result's step.
                expStepModel = model.SelectedStepResult.ExpStepModel;
            }
            else
            {
                // On other tabs UpdateCanExecute guarantees exactly one selected row at the time
                // the command was enabled.
                expStepModel = toolModel.SelectedExpStepRows[0];
            }

            // The new DoubleValue objects give the tasks values that are not shared with the step
            // model.
            return new Dictionary<object, DoubleValue>(
                    expStepModel.Values.ToDictionary(x => x.Key, x => new DoubleValue(x.Value.Value))
                );
        }

        /// <summary>
        /// Returns true at once when the group's disabledState bit is clear; otherwise it powers on
        /// every child axis in parallel, enables the group and polls it. It returns false for a
        /// null group, a failed child, a timeout or an error bit after enabling.
        /// </summary>
        private bool PowerOnGroup(GMASGroupTargetModel group, uint axisStateParameterNumber, List<TargetModel> targetsToPowerOff)
        {
            if (group != null)
            {
                const uint disabledState = 65536;
                const uint errorState = 16384;
                // The state is tested against the disabledState and errorState constants above.
                uint gropuState = group.MmcGroup.GetBoolParameter(axisStateParameterNumber);
                if ((gropuState & disabledState) != 0)
                {
                    bool allSuccedded = true;
                    var powerOnChildrenTasks = new List<Task>();
                    foreach (var axis in group.Axes.Values)
                    {
                        // Child axes are looked up by name in AvailableTargets; a name with no
                        // GMASNetworkTargetModel match is skipped and does not count as a failure.
                        Task task = new Task(() =>
                        {
                            var networkTarget = toolModel.AvailableTargets.FirstOrDefault(
                                target => target.Name == axis.Name) as GMASNetworkTargetModel;
                            if (networkTarget != null)
                            {
                                bool shouldBeTurnedOff = false;
                                if (PowerOnAxis(networkTarget, axisStateParameterNumber, out shouldBeTurnedOff))
                                {
                                    if (shouldBeTurnedOff)
                                    {
                                        // The child tasks add to this shared list at the same
                                        // time, so access is locked.
                                        lock (targetsToPowerOff)
                                        {
                                            targetsToPowerOff.Add(networkTarget);
                                        }
                                    }
                                }
                                else
                                {
                                    log.Debug(
                                        "Error PowerOnGroupChildren, " + group.Name);
                                    // A single child that fails to power on makes the whole group
                                    // fail after all children finish.
                                    allSuccedded = false;
                                }
                            }
                        });

                        task.Start();
                        powerOnChildrenTasks.Add(task);
                    }

                    try
                    {
                        // WaitAll wraps task exceptions in an AggregateException; the first
                        // MMCException is unwrapped and rethrown so the caller's MMCException
                        // handler can build a device message, and anything else is rethrown as the
                        // AggregateException.
                        Task.WaitAll(powerOnChildrenTasks.ToArray());
                    }
                    catch (AggregateException aggEx)
                    {
                        var mmcEx = aggEx.Flatten().InnerExceptions.OfType<MMCException>().FirstOrDefault();
                        if (mmcEx != null)
                        {
                            throw mmcEx;
                        }
                        throw;
                    }
                    if (!allSuccedded)
                    {
                        return false;
                    }

                    MMCGroupAxis mmcGroup = group.MmcGroup;
                    // The group is enabled only after every found child reports powered on.
                    mmcGroup.GroupEnable();

                    const int numOfTries = 50;
                    const int sleepTime = 20;
                    // Reads the state, then sleeps 20 ms, at most 50 times (about one second of
                    // sleeping); the loop stops on the first read whose disabledState bit is
                    // clear.
                    for (int i = 0; ((gropuState & disabledState) != 0) && i < numOfTries; i++)
                    {
                        gropuState = group.MmcGroup.GetBoolParameter(axisStateParameterNumber);
                        System.Threading.Thread.Sleep(sleepTime);
                    }

                    // Still disabled after all tries is a timeout; an errorState bit after
                    // enabling is a power-on failure.
                    if ((gropuState & disabledState) != 0)
                    {
                        DisplayPowerOnTimeoutError(Resources.Group, group.Name);
                        return false;
                    }
                    else if ((gropuState & errorState) != 0)
                    {
                        //group has error after power on
                        DisplayErrorOfStatusErrorAfterPower(group.Name);
                        return false;
                    }

                    // group power on, need also to power off
                    targetsToPowerOff.Add(group);
                }

                // Also true for a group that was already enabled, in which case nothing was added
                // to targetsToPowerOff and the caller powers nothing off.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same poll-after-power-on pattern as PowerOnGroup but with the axis-level disabledState
        /// and errorState values; an axis that is already enabled returns true with
        /// powerOffOnFinish false, so it stays powered after the move.
        /// </summary>
        private bool PowerOnAxis(GMASNetworkTargetModel axis, uint axisStateParameterNumber,
            out bool powerOffOnFinish)
        {
            powerOffOnFinish = false;

            if (axis != null)
            {
                const int numOfTries = 50;
                const int sleepTime = 20;
                const uint disabledState = 512;
                const uint errorState = 1024;
                uint axisState = axis.Axis.GetBoolParameter(Convert.ToUInt32(axisStateParameterNumber));
                if ((axisState & disabledState) != 0)
                {
                    // Set before PowerOn is tried, but callers read it only when the method
                    // returns true.
                    powerOffOnFinish = true;
                    axis.Axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);
                    
                    // Up to 50 reads with 20 ms sleeps, ending early once the disabledState bit
                    // clears.
                    for (int i = 0; ((axisState & disabledState) != 0) &&
                        i < numOfTries; i++)
                    {
                        axisState = axis.Axis.GetBoolParameter(Convert.ToUInt32(axisStateParameterNumber));
                        System.Threading.Thread.Sleep(sleepTime);
                    }

                    if ((axisState & disabledState) != 0)
                    {
                        // Still disabled after all tries counts as a power-on timeout.
                        DisplayPowerOnTimeoutError(Resources.Axis, axis.Name);
                        return false;
                    }
                    else
                    {
                        if ((axisState & errorState) != 0)
                        {
                            //axis has error after power on
                            DisplayErrorOfStatusErrorAfterPower(axis.Name);
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends "MO=1", then queries "MO" every 20 ms up to 50 times while the reply is exactly
        /// "0"; any other reply, the text of a failed query included, ends the loop and counts as
        /// powered on.
        /// </summary>
        private bool PowerOnDrive(SingleAxisTargetModel drive)
        {
            string res;
            DeviceErrorMessage error;

            if (!drive.SendCommandCheckErr("MO=1", out res, out error, 1000))
            {
                // A rejected "MO=1" is shown to the user, and the calling task then ends without
                // moving the drive.
                ErrorDispatchingService.Instance.ShowErrorMessage(error);
                return false;
            }

            int numOfTries = 0;
            do
            {
                System.Threading.Thread.Sleep(20);
                numOfTries++;
                drive.SendCommandCheckErr("MO", out res, out error, 1000);
            } while (res == "0" && numOfTries < 50);

            if (res == "0")
            {
                // A reply still "0" after 50 queries counts as a power-on timeout.
                DisplayPowerOnTimeoutError(Resources.Drive, drive.Name);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the timeout and shows the "PowerOnTimeOut" keyed message with the target name as
        /// its only argument.
        /// </summary>
        private void DisplayPowerOnTimeoutError(string deviceType, string targetName)
        {
            log.Error(string.Format(
                "Error while power on target {0}. power on is taking too much time", targetName));

            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "PowerOnTimeOut",
                new[] { targetName });
        }

        /// <summary>
        /// Shows the "PowerOnFailure" keyed message for a target whose error bit is set right after
        /// power-on.
        /// </summary>
        private void DisplayErrorOfStatusErrorAfterPower(string targetName)
        {
            log.Error(string.Format(
                "Error while power on target {0}. Target has error status after power on", targetName));

            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "PowerOnFailure",
                new[] { targetName });
        }

        /// <summary>
        /// Chooses the MCS or joint coordinate system from IsMcs and then makes one linear absolute
        /// move of all group axes; only the velocity of the parameters is used, converted to float.
        /// </summary>
        private void MoveGroup(GMASGroupTargetModel group, List<double> points, AxisMotionParams axisParams)
        {
            MMCGroupAxis axis = group.MmcGroup;
            if (axisParams.IsMcs)
            {
                axis.CoordSystem = MC_COORD_SYSTEM_ENUM.MC_COORD_SYSTEM_MCS;
            }
            else
            {
                axis.CoordSystem = MC_COORD_SYSTEM_ENUM.MC_COORD_SYSTEM_JOINT;
            }

            axis.MoveLinearAbsolute(Convert.ToSingle(axisParams.Velocity),
                    points.ToArray(), MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);
        }

        /// <summary>
        /// Moves one axis to the absolute point, which stays a double, with velocity, acceleration,
        /// deceleration and jerk converted to float.
        /// </summary>
        private void MoveAxis(GMASNetworkTargetModel network, double point, AxisMotionParams axisParams)
        {
            network.Axis.MoveAbsolute(point,
                    Convert.ToSingle(axisParams.Velocity), Convert.ToSingle(axisParams.Acceleration), Convert.ToSingle(axisParams.Deceleration),
                    Convert.ToSingle(axisParams.Jerk), MC_DIRECTION_ENUM.MC_DEFAULT_DIRECTION, MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);
        }

        /// <summary>
        /// Sends the target position and then "BG"; if the position command is rejected, the error
        /// is shown and "BG" is not sent.
        /// </summary>
        private void MoveDrive(SingleAxisTargetModel drive, double point)
        {
            string res;
            DeviceErrorMessage error;

            // The point is turned into text by string concatenation with the current culture; for
            // example, 12.5 gives "PA=12.5" under an English culture.
            if( !drive.SendCommandCheckErr("PA=" + point, out res, out error, 1000))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(error);
                return;
            }

            if (!drive.SendCommandCheckErr("BG", out res, out error, 1000))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(error);
            }
        }

        /// <summary>
        /// Polls "MS" until the reply equals NotMove and then returns true. It returns false if an
        /// experiment starts, a query fails, or the state is Canceled; in that last case "MF" is
        /// queried to choose the error shown.
        /// </summary>
        private bool WaitDriveStand(SingleAxisTargetModel drive)
        {
            int moveState;
            DateTime? stopTime = null;

            do
            {
                // A running experiment ends the wait without a power-off, because the caller sends
                // "MO=0" only on true.
                if (toolModel.IsExperimentRunning)
                {
                    return false;
                }

                string tempRes;
                DeviceErrorMessage error;
                if (!drive.SendCommandCheckErr("MS", out tempRes, out error, 1000))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(error);
                    return false;
                }

                // The "MS" reply is parsed as an integer and compared with the Enums.MoveState
                // values.
                moveState = Convert.ToInt32(tempRes);

                if (moveState == (int)Enums.MoveState.Canceled)
                {
                    if (!drive.SendCommandCheckErr("MF", out tempRes, out error, 1000))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(error);
                        return false;
                    }
                    // A non-zero "MF" reply is analysed into the drive's LastErrorMessage; a zero
                    // reply or a non-error analysis falls back to the generic "MotorDisabled"
                    // message.
                    if (Convert.ToInt32(tempRes) != 0)
                    {
                        DeviceErrorProcessor.Instance.AnalyzeDriveErrorCode(drive);

                        if (drive.LastErrorMessage.IsError)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(drive.LastErrorMessage);
                        }
                        else
                        {
                            log.Error(string.Format("Motor was disabled while execute Go To Line, Target name: {0}", drive.Name));
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MotorDisabled", new string[] { });
                        }
                    }
                    else
                    {
                        log.Error(string.Format("Motor was disabled while execute Go To Line, Target name: {0}", drive.Name));
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MotorDisabled", new string[] { });
                    }

                    return false;
                }
                else if (stopTime != null)
                {
                    //Timeout was reached
                    if (DateTime.Now > ((DateTime)stopTime).AddSeconds(_settlingTimeout))
                    {
                        //Ask what to do
                        if (MessagePanel.ShowWarningMessagePanel(Resources.TimeOutTitle,
                            string.Format(Resources.TimeOutDetails, _settlingTimeout), new DialogButtonModel(Resources.Stop, DialogResult.Cancel),
                            new DialogButtonModel(Resources.Continue, DialogResult.OK)) == DialogResult.OK)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // The settling clock starts at the first Stand reading and only when the
                    // timeout is positive, so a timeout of zero means no settling limit; for
                    // example, with 5 seconds the dialog appears on the first poll taken more than
                    // 5 seconds after that reading.
                    if ((_settlingTimeout > 0) && (moveState == (int)Enums.MoveState.Stand))
                    {
                        stopTime = DateTime.Now;
                    }
                }

                // Polls every 50 ms while standing and every 200 ms in other moving states;
                // NotMove ends the loop without sleeping.
                if (moveState != (int)Enums.MoveState.NotMove)
                {
                    if (moveState == (int)Enums.MoveState.Stand)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }
            } while (moveState != (int)Enums.MoveState.NotMove);

            return true;
        }

        /// <summary>
        /// Waits until the moveUnderControlState bit of the status register is set and then returns
        /// true. It returns false if an experiment starts or the error/disable mask is hit, and
        /// true after a StandStillTimeOut message once standby lasts longer than the settling
        /// timeout.
        /// </summary>
        private bool WaitMaestroChildStand(GMASChildTargetModel target, uint statusParameterNumber,
            uint axisStateNumber, uint standByMask, uint errorOrDisableMask)
        {
            uint axesState;
            uint moveUnderControlState = 1024;
            DateTime? stopTime = null;
            // Sleeps 20 ms before the first state read.
            System.Threading.Thread.Sleep(20);

            do
            {
                if (toolModel.IsExperimentRunning)
                {
                    return false;
                }

                // Reads the axis state through the helper below, which handles both axes and
                // groups.
                uint axisState = GetBoolParameter(target, axisStateNumber);

                //******************************
                //***** is axis stand still  ***
                //******************************
                if ((axisState & Convert.ToUInt32(standByMask)) != 0)
                {
                    // Standby starts the settling clock on its first sighting; a later sighting
                    // past _settlingTimeout seconds reports a timeout and returns true, so the
                    // caller still powers off.
                    if (stopTime == null)
                    {
                        stopTime = DateTime.Now;
                    }
                    else if (((DateTime)stopTime).AddSeconds(_settlingTimeout) < DateTime.Now)
                    {
                        log.Error(string.Format("Settling is taking too much time. Target name: {0}", target.Name));
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "StandStillTimeOut",
                            new string[] { target is GMASNetworkTargetModel ? Resources.Axis : Resources.Group, target.Name });
                        return true;
                    }
                }

                //*******************************
                //***** is axes disable/error  **
                //*******************************
                if ((axisState & Convert.ToUInt32(errorOrDisableMask)) != 0)
                {
                    // Only network targets get a detailed error message; a group in this state
                    // returns false with no message.
                    var networkTarget = target as GMASNetworkTargetModel;
                    if (networkTarget != null)
                    {
                        //target is network target
                        networkTarget.RefreshLastErrorMessage();
                        if (networkTarget.LastErrorMessage.IsError)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(networkTarget.LastErrorMessage);
                        }
                        else
                        {
                            log.Error(string.Format("Motor was disabled during the experiment, Target name: {0}", networkTarget.Name));
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "MotorDisabled", new string[] { });
                        }
                    }
                    return false;
                }
                //************************************************
                //******  get maestro status moveUnderControlState  *****
                //************************************************
                axesState = GetBoolParameter(target, statusParameterNumber);
                //************************
                //****  change refresh  ****
                //************************
                if ((axesState & moveUnderControlState) == 0)
                {
                    // Sleeps 50 ms between polls until the moveUnderControlState bit appears.
                    System.Threading.Thread.Sleep(50);
                }
            } while ((axesState & moveUnderControlState) == 0);

            return true;
        }

        /// <summary>
        /// Reads the parameter from the axis object of a network target, and otherwise casts the
        /// target to a group and reads its MmcGroup.
        /// </summary>
        private uint GetBoolParameter(GMASChildTargetModel target, uint paramNumber)
        {
            var axis = target as GMASNetworkTargetModel;
            if (axis != null)
            {
                return axis.Axis.GetBoolParameter(paramNumber);
            }

            var group = target as GMASGroupTargetModel;
            return group.MmcGroup.GetBoolParameter(paramNumber);
        }
    }
}
