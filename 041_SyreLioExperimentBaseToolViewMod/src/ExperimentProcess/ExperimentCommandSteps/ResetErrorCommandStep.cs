/*
 * Clears an error stop on an axis or group target as one experiment step. It reads the target's
 * status through the inherited GetStatus and only issues a reset when the error bit is set. After
 * the reset it waits until that bit clears. A timeout fails the step and is reported through
 * ExperimentUtils.HandleError. Targets of other types fail without a reset.
 */
using Common.Logging;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class ResetErrorCommandStep :StatusCommandStep
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResetErrorCommandStep));

        public override string CommandDescription
        {
            get
            {
                return Properties.Resources.ResetError_CommandDescribtion;
            }
        }
 

        public ResetErrorCommandStep(ITargetModel target)
            : base(target)
        {
        }
        
        protected override bool ExecuteStep()
        {
            bool success = true;
            // A target that is not in error is left alone and the step succeeds.
            if (IsTargetInErrorState())
            {
                success = ResetTargetError();
            }

            return success;
        }

        private bool ResetTargetError()
        {
            var success = true;
            // Condition is set on every path that leaves success true, so the wait below never
            // receives null.
            Func<bool> condition=null;
            {
                GMASNetworkTargetModel networkTarget = Target as GMASNetworkTargetModel;
                if (networkTarget != null)
                {
                    // The axis reset's return value decides whether to wait. For a group no result
                    // is checked, and when MmcGroup is null no reset is sent, but the wait still
                    // runs.
                    success = networkTarget.Reset();
                    condition = (() => IsTargetInErrorState(networkTarget));
                }
                else
                {
                    GMASGroupTargetModel groupTarget = Target as GMASGroupTargetModel;
                    if (groupTarget != null)
                    {
                        if (groupTarget.MmcGroup != null)
                        {
                            groupTarget.MmcGroup.GroupReset();
                        }
                        condition = (() => IsTargetInErrorState(groupTarget));
                    }
                    else
                    {
                        // Any target that is neither an axis nor a group fails the step without
                        // raising an error report.
                        success = false;
                    }
                }
            }
            if (success)
            {
                bool isTimeOut;
                // Keeps waiting while the error bit is still set; a timeout overrides the wait's
                // result and is reported under the "ResetFailure" key.
                success = ExperimentExecutor.WaitWhileConditionAndThreadNotStop(condition,
                     RuntimeModel, out isTimeOut);

                if (isTimeOut)
                {
                    success = false;
                    var exception = new Exception(string.Format("Error while reset target {0}.", this.Target.Name));
                    ExperimentUtils.HandleError(exception, RuntimeModel, this, "ResetFailure", false, this.Target.Name);
                }
            }
            return success;
        }
        /// <summary>
        /// Tests only the group error stop bit; a disabled group is not treated as being in error
        /// here.
        /// </summary>
        protected bool IsTargetInErrorState(GMASGroupTargetModel groupTarget)
        {
            ulong targetstate = GetStatus(groupTarget);
            return ((targetstate & (ulong)GroupStatus.NC_GROUP_ERROR_STOP_MASK)!=0);    //1<<14

        }
        /// <summary>
        /// Tests only the axis error stop bit, ignoring the disabled bit that the move steps treat
        /// as failure.
        /// </summary>
        protected bool IsTargetInErrorState(GMASNetworkTargetModel axisTarget)
        {
            ulong targetstate = GetStatus(axisTarget);
            return ((targetstate & (ulong)DevicePLCStatus.ERROR_STOP)!=0);   //1<<10
        }


        /// <summary>
        /// Picks the overload by target type. Other types and any exception while reading status
        /// count as not in error, so ExecuteStep then succeeds without resetting.
        /// </summary>
        private bool IsTargetInErrorState()
        {
            try
            {
                GMASNetworkTargetModel axisTarget = Target as GMASNetworkTargetModel;
                if (axisTarget != null)
                {
                    return IsTargetInErrorState(axisTarget);
                }
                GMASGroupTargetModel groupTarget = Target as GMASGroupTargetModel;
                if (groupTarget != null)
                {
                    return IsTargetInErrorState(groupTarget);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

    }
}
