/*
 * Power-on and power-off command steps for three kinds of target: GMAS groups, GMAS network axes,
 * and single-axis drives driven by text commands. Each step picks its path by casting Target and
 * checks whether the target is already in the wanted state. It then issues the power command and,
 * for axes and groups, polls the state word from StatusCommandStep.GetStatus until the disabled
 * bit changes. GroupPowerMode decides whether a group, its child axes or both are powered. The
 * multiple-target steps fan out one single-target step per target through the executor. With
 * TrackPower set, powered-on targets are added to RuntimeModel.TargetsPoweredDuringExperiment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using Common.Logging;


namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    #region PowerCommandStep
    /// <summary>
    /// Holds the power mode and tracking flag shared by power-on and power-off. It also tests
    /// disabled and error bits against the state word read for Target.
    /// </summary>
    public abstract class PowerCommandStep : StatusCommandStep
    {
        /// <summary>
        /// Masks are applied to the value from GetStatus. The disabled masks are used only by
        /// IsTargetDisabled, while the error masks are also tested by subclasses after a power
        /// command.
        /// </summary>
        private const uint GroupDisabledStatusBit = 0x10000;
        private const uint AxisDisabledStatusBit = 0x200;
        protected const uint AxisErrorStatusBit = 0x400;
        protected const uint GroupErrorStatusBit = 0x4000;

        public GroupPowerMode GroupPowerMode { get; set; }
        public bool TrackPower { get; set; }

        public PowerCommandStep(ITargetModel target, GroupPowerMode groupPowerMode, bool trackPower)
            : base(target)
        {
            GroupPowerMode = groupPowerMode;
            TrackPower = trackPower;
        }

        /// <summary>
        /// The state word comes from GetStatus, which reads Target, not the argument; the argument
        /// type only selects which mask is tested. Example: a group Target whose word has the
        /// 0x10000 bit set reads as disabled.
        /// </summary>
        protected bool IsTargetDisabled(GMASGroupTargetModel groupTarget)
        {
            ulong status = GetStatus();
            bool isTargetDisabled = (status & GroupDisabledStatusBit) != 0;
            return isTargetDisabled;
        }

        /// <summary>
        /// Same test with the axis disabled mask. Example: a state word of 0x600 has both the axis
        /// disabled and axis error bits set, so this returns true.
        /// </summary>
        protected bool IsTargetDisabled(GMASNetworkTargetModel axisTarget)
        {
            ulong status = GetStatus();
            bool isTargetDisabled = (status & AxisDisabledStatusBit) != 0;
            return isTargetDisabled;
        }

        /// <summary>
        /// Queries the drive with "MO" and a 1000 timeout argument. The drive counts as disabled
        /// when the send fails or the reply is anything other than exactly "1", so a reply with
        /// added whitespace also reads as disabled.
        /// </summary>
        protected bool IsTargetDisabled(SingleAxisTargetModel driveTarget)
        {
            string driveResponse;
            return !ExperimentUtils.SendCommandToDrive(driveTarget, RuntimeModel, "MO",
                out driveResponse, 1000) || driveResponse != "1";

        }
    }

    #endregion //PowerCommandStep

    #region PowerOffCommandStep
    public class PowerOffCommandStep : PowerCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PowerOffCommandStep));

        public override string CommandDescription
        {
            get
            {
                return Resources.PowerOff_CommandDescribtion;
            }
        }

        #region Constructor
        /// <summary>
        /// Handles single axis power off command steps
        /// </summary>
        /// <param name="target">Target to command step is relevant for</param>
        public PowerOffCommandStep(ITargetModel target, bool trackPower = false, GroupPowerMode groupPowerMode = GroupPowerMode.GroupOnly)
            : base(target, groupPowerMode, trackPower)
        {
        }

        #endregion //Constructor

        #region Overrides

        /// <summary>
        /// Executes the power off command step.
        /// </summary>
        /// <returns>True if the power off command is executed successfully, otherwise false.</returns>
        protected override bool ExecuteStep()
        {
            // Starts as true, so a Target of none of the three handled types counts as powered off
            // with nothing sent.
            bool powerOffSuccess = true;
            // Groups are handled outside the try. An exception from a group power-off therefore
            // propagates, and a failed group is never added to TargetsPoweredOffFailed.
            GMASGroupTargetModel groupTarget = Target as GMASGroupTargetModel;
            if (groupTarget != null)
            {
                powerOffSuccess = PowerOffGroup(groupTarget);
            }
            else
            {
                try
                {
                    GMASNetworkTargetModel axisTarget = Target as GMASNetworkTargetModel;
                    if (axisTarget != null)
                    {
                        powerOffSuccess = PowerOffAxis(axisTarget);
                    }
                    else
                    {
                        SingleAxisTargetModel drive = Target as SingleAxisTargetModel;
                        if (drive != null)
                        {
                            powerOffSuccess = PowerOffDrive(drive);
                        }
                    }

                    // PowerOffAxis returns true on every path, so on this path only a failed drive
                    // command adds the target to RuntimeModel.TargetsPoweredOffFailed.
                    if (!powerOffSuccess)
                        RuntimeModel.TargetsPoweredOffFailed.Add(Target);
                }
                catch
                {
                    // Any exception from the axis or drive path also lists the target as failed.
                    // The step then ends with false instead of propagating the exception.
                    RuntimeModel.TargetsPoweredOffFailed.Add(Target);
                    return false;
                }
            }
            return powerOffSuccess;
        }

        /// <summary>
        /// Sends a buffered power-off only when the axis reads enabled and its error bit is clear;
        /// an axis that is already disabled or in error is left as it is. The method does not wait
        /// for the axis to report disabled.
        /// </summary>
        private bool PowerOffAxis(GMASNetworkTargetModel axisTarget)
        {
            if (axisTarget != null)
            {
                bool isTargetDisabled = IsTargetDisabled(axisTarget);
                // disable an axis or a drive only if it is not disabled
                if (!isTargetDisabled)
                {
                    uint status = GetStatus();
                    bool isDriveReachedFault = (status & AxisErrorStatusBit) != 0;
                    if (!isDriveReachedFault)
                    {
                        log.Debug("----PowerOff target " + axisTarget.Name + "----");

                        axisTarget.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);

                        log.Debug("Finish PowerOff target " + axisTarget.Name);
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Disables the group itself unless the mode is ChildrenOnly, in which case nothing is sent
        /// and true is returned. Child axes are not powered off by this method in any mode.
        /// </summary>
        private bool PowerOffGroup(GMASGroupTargetModel group)
        {
            bool powerOffSuccess = true;

            if (group == null)
            {
                return false;
            }
            if (GroupPowerMode != GroupPowerMode.ChildrenOnly)
            {
                // An already disabled group needs no command and counts as success.
                bool isTargetDisabled = IsTargetDisabled(group);
                if (isTargetDisabled == true)
                {
                    return true;
                }

                log.Debug("----PowerOff target " + group.Name + "----");

                group.MmcGroup.GroupDisable();

                // The wait continues while the group still reads as enabled. Success is whatever
                // the executor's wait returns.
                Func<bool> powerOffConditionFunction = () => { return !IsTargetDisabled(group); };
                powerOffSuccess = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(powerOffConditionFunction, RuntimeModel);

                log.Debug("Finish PowerOff target " + group.Name);
            }
            return powerOffSuccess;
        }

        /// <summary>
        /// Sends "MO=0" only when the "MO" query shows the drive enabled. A failed send logs and
        /// returns false, while an already disabled drive or a null drive returns true. Success
        /// means only that the send returned true; the drive state is not read again afterwards.
        /// </summary>
        private bool PowerOffDrive(SingleAxisTargetModel drive)
        {
            if (drive != null)
            {
                bool isTargetDisabled = IsTargetDisabled(drive);
                // disable an axis or a drive only if it is not disabled
                if (isTargetDisabled == false)
                {
                    log.Debug("----PowerOff target " + drive.Name + "----");
                    string driveResponse;
                    if (!ExperimentUtils.SendCommandToDrive(drive, RuntimeModel, "MO=0",
                                        out driveResponse, 1000))
                    {
                        log.Debug("Failed PowerOff target " + drive.Name);
                        return false;
                    }

                    log.Debug("Finish PowerOff target " + drive.Name);
                }
            }
            return true;
        }
        #endregion //Overrides
    }
    #endregion //PowerOffCommandStep

    #region PowerOnCommandStep
    public class PowerOnCommandStep : PowerCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PowerOnCommandStep));

        public override string CommandDescription
        {
            get
            {
                return Resources.PowerOn_CommandDescription;
            }
        }

        #region Constructor
        /// <summary>
        /// Handles single axis power on command steps
        /// </summary>
        /// <param name="target">Target to command step is relevant for</param>
        public PowerOnCommandStep(ITargetModel target, bool trackPower = false,
                                GroupPowerMode groupPowerMode = GroupPowerMode.GroupAndChildren)
            : base(target, groupPowerMode, trackPower)
        {
        }

        #endregion //Constructor

        #region Overrides
        /// <summary>
        /// Executes the power on command step.
        /// </summary>
        /// <returns>True if the power on command is executed successfully, otherwise false.</returns>
        protected override bool ExecuteStep()
        {
            // Unlike power-off, axes are tried before groups and no path is wrapped in a try, so
            // exceptions from any path reach the caller. A Target of an unhandled type returns
            // true.
            GMASNetworkTargetModel axisTarget = Target as GMASNetworkTargetModel;
            bool success = true;
            if (axisTarget != null)
            {
                success = PowerOnAxis(axisTarget);
            }
            else
            {
                GMASGroupTargetModel groupTarget = Target as GMASGroupTargetModel;
                if (groupTarget != null)
                {
                    success = PowerOnGroup(groupTarget);
                }
                else
                {
                    SingleAxisTargetModel drive = Target as SingleAxisTargetModel;
                    if (drive != null)
                    {
                        success = PowerOnDrive(drive);
                    }
                }
            }
            return success;


        }

        /// <summary>
        /// Powers on only a disabled axis, waits until the disabled bit clears, then checks the
        /// axis error bit. An axis that is already enabled returns true and is not added to the
        /// tracking list.
        /// </summary>
        private bool PowerOnAxis(GMASNetworkTargetModel axisTarget)
        {
            bool success = true;
            if (axisTarget != null)
            {
                bool isTargetDisabled = IsTargetDisabled(axisTarget);

                if (isTargetDisabled == true)
                {
                    log.Debug("PowerOn target " + axisTarget.Name);
                    // Power-on uses blending-low buffered mode, while power-off uses buffered
                    // mode.
                    axisTarget.Axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);

                    Func<bool> powerOnConditionFunction = () => { return IsTargetDisabled(axisTarget); };
                    bool isTimedOut;
                    // Polls IsTargetDisabled with the 20 and 10000 arguments. A false result with
                    // isTimedOut set is reported as a PowerOnTimeOut error; a false result without
                    // it just returns false.
                    success = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(powerOnConditionFunction, RuntimeModel, out isTimedOut, 20, 10000);
                    if (success)
                    {
                        // The error bit is read only after the axis reports enabled. An enabled
                        // axis with the error bit set is reported and fails the step, so only an
                        // error-free axis is tracked.
                        uint status = GetStatus();
                        bool isError = (status & AxisErrorStatusBit) != 0;
                        if (isError)
                        {
                            DisplayErrorOfStatusErrorAfterPower();
                            success = false;
                        }
                        else
                        {
                            if (TrackPower)
                                RuntimeModel.TargetsPoweredDuringExperiment.Add(Target);
                        }
                        log.Debug("Finish PowerOn target " + axisTarget.Name);
                    }
                    else
                    {
                        if (isTimedOut)
                        {
                            Exception exp = new Exception(string.Format(
                                "Power on is taking too much time. Target name: {0}", Target.Name));
                            ExperimentUtils.HandleError(exp, RuntimeModel, this, "PowerOnTimeOut",
                                                        false, "axis", Target.Name);
                        }
                    }
                }
            }

            return success;
        }

        private DevicePLCStatus GetPlcStatus(GMASNetworkTargetModel gmasTarget)
        {
            if (gmasTarget == null)
            {
                return DevicePLCStatus.WarmStart;
            }

            return (DevicePLCStatus)gmasTarget.Axis.ReadStatus();
        }

        /// <summary>
        /// Returns true at once for an enabled group, so the children of an already enabled group
        /// are not powered on. Otherwise the children go first (unless the mode is GroupOnly), and
        /// a child failure returns before GroupEnable. The group itself is then enabled unless the
        /// mode is ChildrenOnly. Example: with GroupAndChildren both steps run in that order. With
        /// ChildrenOnly, a child failure returns false and otherwise the result is true.
        /// </summary>
        private bool PowerOnGroup(GMASGroupTargetModel group)
        {
            bool success = true;
            if (group == null)
            {
                return false;
            }
            bool isTargetDisabled = IsTargetDisabled(group);
            if (!isTargetDisabled)
            {
                return true;
            }

            log.Debug("----PowerOn target " + group.Name + "----");

            if (GroupPowerMode != GroupPowerMode.GroupOnly)
            {
                log.Debug("Start PowerOnGroupChildren, " + group.Name);
                if (!PowerOnGroupChildren(group))
                {
                    log.Debug("Error PowerOnGroupChildren, " + group.Name);
                    return false;
                }
            }

            if (GroupPowerMode != GroupPowerMode.ChildrenOnly)
            {
                log.Debug("Start GroupEnable, " + group.Name);
                MMCGroupAxis mmcGroup = group.MmcGroup;
                mmcGroup.GroupEnable();

                // Uses the wait overload without a timeout flag, so a timeout here is not reported
                // separately as it is on the axis and drive paths. The group error bit, not the
                // axis error bit, is then checked.
                Func<bool> powerOnConditionFunction = () => { return IsTargetDisabled(group); };
                success = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(powerOnConditionFunction, RuntimeModel);
                if (success)
                {
                    uint status = GetStatus();
                    bool isError = (status & GroupErrorStatusBit) != 0;
                    if (isError)
                    {
                        DisplayErrorOfStatusErrorAfterPower();
                        success = false;
                    }
                    else
                    {
                        if (TrackPower)
                        {
                            RuntimeModel.TargetsPoweredDuringExperiment.Add(Target);
                            success = true;
                        }
                    }
                }

                log.Debug("Finish PowerOn target " + group.Name);
            }

            return success;
        }

        /// <summary>
        /// Reports a target whose error bit is set after power-on as a PowerOnFailure through
        /// ExperimentUtils.HandleError. It is called only after the wait for power-on has
        /// succeeded.
        /// </summary>
        private void DisplayErrorOfStatusErrorAfterPower()
        {
            Exception exp = new Exception(string.Format(
                "Error while power on target {0}. Target has error status after power on", Target.Name));
            ExperimentUtils.HandleError(exp, RuntimeModel, this, "PowerOnFailure", false, Target.Name);
        }

        /// <summary>
        /// Finds child axes by matching each group axis name against RuntimeModel.AvailableTargets.
        /// Names with no match, or matching a target that is not a GMASNetworkTargetModel, are
        /// skipped. Children are powered on by a nested multiple-target step with tracking off, so
        /// this path never adds them to TargetsPoweredDuringExperiment.
        /// </summary>
        private bool PowerOnGroupChildren(GMASGroupTargetModel group)
        {
            IList<ITargetModel> availableTargets = RuntimeModel.AvailableTargets;
            IList<ITargetModel> children = new List<ITargetModel>();
            foreach (GMASGroupsReferenceTargetModel axis in group.Axes.Values)
            {
                // FirstOrDefault takes the first available target with that name, so duplicate
                // names resolve to the earliest one in the list.
                GMASNetworkTargetModel child = availableTargets.FirstOrDefault(target => target.Name == axis.Name) as GMASNetworkTargetModel;
                if (child != null)
                {
                    children.Add(child);
                }
            }
            // The result is the executor's result for the whole child step; an empty children list
            // is still passed on.
            bool success = ExperimentExecutor.RunCommandStep(new PowerOnMultipleTargetsCommandStep(
                children, false, GroupPowerMode.ChildrenOnly));
            return success;
        }

        /// <summary>
        /// Follows the same shape as PowerOnAxis for a drive. "MO=1" is sent only when the "MO"
        /// query shows the drive disabled, and the query is then repeated until it reports enabled.
        /// No error bit is checked after power-on.
        /// </summary>
        private bool PowerOnDrive(SingleAxisTargetModel target)
        {
            bool success = true;
            if (target != null)
            {
                bool isTargetDisabled = IsTargetDisabled(target);
                if (isTargetDisabled == true)
                {
                    log.Debug("PowerOn target " + target.Name);
                    bool isTimedOut = false;
                    string driveResponse;
                    if (!ExperimentUtils.SendCommandToDrive(target, RuntimeModel, "MO=1",
                                       out driveResponse, 1000))
                    {
                        // A failed send leaves isTimedOut false, so the step fails without a
                        // timeout report.
                        success = false;
                    }
                    else
                    {
                        Func<bool> powerOnConditionFunction = () => { return IsTargetDisabled(target); };
                        success = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(powerOnConditionFunction, RuntimeModel, out isTimedOut, 20, 10000);
                    }
                    if (success)
                    {
                        if (TrackPower)
                            RuntimeModel.TargetsPoweredDuringExperiment.Add(Target);
                        log.Debug("Finish PowerOn target " + target.Name);
                    }
                    else
                    {
                        if (isTimedOut)
                        {
                            Exception exp = new Exception(string.Format(
                                "Power on is taking too much time. Target name: {0}", Target.Name));
                            ExperimentUtils.HandleError(exp, RuntimeModel, this, "PowerOnTimeOut",
                                                        false, "axis", Target.Name);
                        }
                    }
                }
            }

            return success;
        }

        #endregion //Overrides
    }
    #endregion //PowerOnCommandStep

    #region PowerMultipleTargetsCommandStep
    /// <summary>
    /// Base for fan-out steps. Each target gets one single-target step from GetPowerCommandStep,
    /// carrying this step's TrackPower and mode. All of them run through
    /// ExperimentExecutor.RunCommandStepsAsync, and the result is the executor's combined result.
    /// </summary>
    public abstract class PowerMultipleTargetsCommandStep : CommandStep
    {
        protected IList<ITargetModel> _targets;
        protected GroupPowerMode _groupPowerMode;
        public bool TrackPower { get; set; }

        /// <summary>
        /// The default mode is ChildrenOnly. With it, power-off leaves group targets untouched, and
        /// power-on powers only a disabled group's child axes, not the group itself.
        /// </summary>
        public PowerMultipleTargetsCommandStep(IList<ITargetModel> targets, bool trackPower = false,
                                                GroupPowerMode groupPowerMode = GroupPowerMode.ChildrenOnly)
        {
            _targets = targets;
            _groupPowerMode = groupPowerMode;
            TrackPower = trackPower;
        }

        protected abstract PowerCommandStep GetPowerCommandStep(ITargetModel target);

        protected override bool ExecuteStep()
        {
            IList<ICommandStep> commands = new List<ICommandStep>();
            // The loop variable is typed TargetModel, so every element of _targets must be a
            // TargetModel or the cast throws InvalidCastException. An empty list gives an empty
            // command list.
            foreach (TargetModel target in _targets)
            {
                commands.Add(GetPowerCommandStep(target));
            }
            bool success = ExperimentExecutor.RunCommandStepsAsync(commands);
            return success;
        }
    }
    #endregion //PowerMultipleTargetsCommandStep

    #region PowerOnMultipleTargetsCommandStep
    public class PowerOnMultipleTargetsCommandStep : PowerMultipleTargetsCommandStep
    {
        public PowerOnMultipleTargetsCommandStep(IList<ITargetModel> targets, bool trackPower = false, GroupPowerMode groupPowerMode = GroupPowerMode.ChildrenOnly)
            : base(targets, trackPower, groupPowerMode)
        {
        }

        protected override PowerCommandStep GetPowerCommandStep(ITargetModel target)
        {
            return new PowerOnCommandStep(target, TrackPower ,_groupPowerMode);
        }
    }
    #endregion //PowerOnMultipleTargetsCommandStep

    #region PowerOffMultipleTargetsCommandStep
    public class PowerOffMultipleTargetsCommandStep : PowerMultipleTargetsCommandStep
    {
        public PowerOffMultipleTargetsCommandStep(IList<ITargetModel> targets, bool trackPower = false, GroupPowerMode groupPowerMode = GroupPowerMode.ChildrenOnly)
            : base(targets, trackPower, groupPowerMode)
        {
        }

        protected override PowerCommandStep GetPowerCommandStep(ITargetModel target)
        {
            return new PowerOffCommandStep(target, TrackPower, _groupPowerMode);
        }
    }
    #endregion //PowerOffMultipleTargetsCommandStep
}
