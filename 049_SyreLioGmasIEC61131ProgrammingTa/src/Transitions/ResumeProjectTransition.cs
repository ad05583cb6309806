/*
 * Polling transitions for resuming, starting, stepping and downloading a project on its target.
 * Each GetStatus takes an OngoingTaskContext as its data and returns Failed at once when the
 * context, its project or its event publisher is missing. Several refresh the project's status
 * from the target first, and some fail on a communication error. Otherwise they return NeedToWait
 * until the condition of the concrete class holds. Abstract bases fix the order of the checks and
 * leave the final condition to overridable methods that subclasses narrow by breakpoint count or
 * application status.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using System;

using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
    public abstract class ResumeProjectTransition : OngoingTransition
    {
        protected ResumeProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {

        }

        /// <summary>
        /// Order matters here. The refresh runs before both checks so they read current values, and
        /// the communication check runs first so a broken link ends in Failed instead of an endless
        /// wait on the application status.
        /// </summary>
        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) 
                return OngoingStatus.Failed;
            if (context.Project == null
                || context.EventPublisher == null)
                return OngoingStatus.Failed;

            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            if(!CheckComStatus(context))
                return OngoingStatus.Failed;
            if(!CheckAppStatus(context))
                return OngoingStatus.NeedToWait;

            return OngoingStatus.Continue;
        }

        /// <summary>
        /// Returns whether the application has reached the state this resume waits for; false keeps
        /// the transition waiting.
        /// </summary>
        protected abstract bool CheckAppStatus(OngoingTaskContext context);

        /// <summary>
        /// The default accepts any communication status; ResumeDebugProjectTransition overrides it
        /// to fail on a communication error.
        /// </summary>
        protected virtual bool CheckComStatus(OngoingTaskContext context)
        {
            return true;
        }
    }

    /// <summary>
    /// Resume transition that continues once IsProjectApplicationRun is true and waits while it is
    /// false; it does not check the communication status.
    /// </summary>
    public class ResumeProjectAfterSteppingTransition : ResumeProjectTransition
    {
        public ResumeProjectAfterSteppingTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override bool CheckAppStatus(OngoingTaskContext context)
        {
            return context.Project.IsProjectApplicationRun;
        }
    }

    /// <summary>
    /// Resume transition that continues once IsProjectApplicationRunDebug is true, with the same
    /// default communication check as the stepping variant.
    /// </summary>
    public class ResumeProjectAfterBreakpointTransition : ResumeProjectTransition
    {
        public ResumeProjectAfterBreakpointTransition(IOngoingStep nextStep)
            : base(nextStep)
        {
        }

        protected override bool CheckAppStatus(OngoingTaskContext context)
        {
            return context.Project.IsProjectApplicationRunDebug;
        }
    }

    /// <summary>
    /// Resume transition that fails on a communication error. It continues only when the
    /// application is suspended and the breakpoint count passes a test that each subclass defines.
    /// </summary>
    public abstract class ResumeDebugProjectTransition : ResumeProjectTransition
    {
        protected ResumeDebugProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override bool CheckComStatus(OngoingTaskContext context)
        {
            // The communication error is written to the build output before failure is reported,
            // so GetStatus returns Failed with a visible reason.
            if (context.Project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR)
            {
                context.PrintBuildMessage(Resources.Transitions_Communication_error_Possible_IEC_Runtime_is_not_work);
                return false;
            }
            return true;
        }

        protected override bool CheckAppStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != (uint)K5Constants.Application.APP_SUSPENDED)
                return false;
            // A null breakpoint list counts as zero, so the WithoutBreakpoints variant accepts it
            // and the WithBreakpoints variant keeps waiting.
            int count = (context.Project.Breakpoints != null ? context.Project.Breakpoints.Count : 0);
            return CheckBreakpointsNumber(count);
        }

        protected abstract bool CheckBreakpointsNumber(Int32 bkpNum);
    }

    internal class ResumeDebugProjectWithBreakpointsTransition : ResumeDebugProjectTransition
    {
        public ResumeDebugProjectWithBreakpointsTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override bool CheckBreakpointsNumber(Int32 bkpNum)
        {
            return bkpNum > 0;
        }
    }

    internal class ResumeDebugProjectWithoutBreakpointsTransition : ResumeDebugProjectTransition
    {
        public ResumeDebugProjectWithoutBreakpointsTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override bool CheckBreakpointsNumber(Int32 bkpNum)
        {
            return bkpNum == 0;
        }
    }

    /// <summary>
    /// Fetches the target that the ProgrammingModel matches to the project's address, then that
    /// target's communication object from MaestroHelper. A publisher that is not a
    /// ProgrammingModel, a missing target, a missing communication object or an offline one each
    /// give Failed. The transition continues once MaestroHelper reports the runtime stopped and
    /// waits until then.
    /// </summary>
    public class StartRuntimeTransition : OngoingTransition
    {
        public StartRuntimeTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;

            var publisher = context.EventPublisher as ProgrammingModel;

            if(publisher == null) return OngoingStatus.Failed;

            var targetModel = publisher.GetRelevantTargetByAddress(context.Project);
            if (targetModel == null) return OngoingStatus.Failed;

            var gmasCom = SyreLio.GmasIEC61131Programming.Helper.Com.MaestroHelper.GetGmasCommunicationFromTarget(targetModel);
            if (gmasCom == null)
            {
                return OngoingStatus.Failed;
            }
            if (!gmasCom.IsOnline())
            {
                return OngoingStatus.Failed;
            }
            if (SyreLio.GmasIEC61131Programming.Helper.Com.MaestroHelper.IsRuntimeStopped(gmasCom) == false)
            {
                return OngoingStatus.NeedToWait;
            }
            return OngoingStatus.Continue;
        }
    }

    /// <summary>
    /// Does the same lookups with the same failures as StartRuntimeTransition, but continues once
    /// MaestroHelper reports the runtime started.
    /// </summary>
    public class WaitForRuntimeTransition : OngoingTransition
    {
        public WaitForRuntimeTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;
            var publisher = context.EventPublisher as ProgrammingModel;
            if (publisher == null) return OngoingStatus.Failed;

            // Neither runtime transition refreshes the project status; the state comes only from
            // the target's communication object.
            var targetModel = publisher.GetRelevantTargetByAddress(context.Project);
            if (targetModel == null) return OngoingStatus.Failed;
            var gmasCom = SyreLio.GmasIEC61131Programming.Helper.Com.MaestroHelper.GetGmasCommunicationFromTarget(targetModel);
            if (gmasCom == null)
            {
                return OngoingStatus.Failed;
            }
            if (!gmasCom.IsOnline())
            {
                return OngoingStatus.Failed;
            }
            if (SyreLio.GmasIEC61131Programming.Helper.Com.MaestroHelper.IsRuntimeStarted(gmasCom) == false)
            {
                return OngoingStatus.NeedToWait;
            }

            return OngoingStatus.Continue;
        }
    }
   
    /// <summary>
    /// Waits until the project's application status equals the AppStatus value set on the
    /// transition through IAppStatusOwner. A communication error fails it after an output message.
    /// </summary>
    public class WaitForAppStatusTransition : OngoingTransition, IAppStatusOwner
    {
        public WaitForAppStatusTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;
            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            if (context.Project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR)//Communication error. Possible IEC Runtime is not work.
            {
                // This goes to the general output rather than the build output, unlike the debug
                // resume check.
                context.PrintMessage(Resources.Transitions_Communication_error, ProgrammingModelEventType.OutputMessage);
                return OngoingStatus.Failed;
            }
            if(!CheckStatus(context, timeout))
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }

        /// <summary>
        /// Subclasses replace this test. The timeout argument is passed through for their use, and
        /// the base ignores it.
        /// </summary>
        protected virtual bool CheckStatus(OngoingTaskContext context, int timeout)
        {
            return AppStatus == context.Project.AppStatus;
        }

        /// <summary>
        /// The expected status that is compared against the project's; it is set from outside
        /// through IAppStatusOwner.
        /// </summary>
        public uint AppStatus { get; set; }
    }

    public class WaitForAppStatusAftreSteppingTransition : WaitForAppStatusTransition
    {
        public WaitForAppStatusAftreSteppingTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        /// <summary>
        /// With a timeout of 100 or less it waits for the status to move away from AppStatus; above
        /// that it waits for IsProjectApplicationCanBeContinued instead. For example, AppStatus
        /// equal to the current status with timeout 50 gives false, so the result is NeedToWait.
        /// </summary>
        protected override bool CheckStatus(OngoingTaskContext context, int timeout)
        {
            if (timeout <= 100)
            {
                return AppStatus != context.Project.AppStatus;
            }
            return context.Project.IsProjectApplicationCanBeContinued;
        }
    }

    /// <summary>
    /// Refreshes the status and fails with an output message on a communication error. It then
    /// waits until BreakpointsWereInstalled reports true and leaves the result to CheckStatus,
    /// which continues by default.
    /// </summary>
    public class WaitForBreakpointsTransition : OngoingTransition
    {
        public WaitForBreakpointsTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;

            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            if (context.Project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR)//Communication error. Possible IEC Runtime is not work.
            {
                context.PrintMessage(Resources.Transitions_Communication_error, ProgrammingModelEventType.OutputMessage);
                return OngoingStatus.Failed;
            }

            // Breakpoint installation is checked before the subclass status test, so the run and
            // stepping variants cannot continue before breakpoints are installed.
            if (!context.Project.BreakpointsWereInstalled())
                return OngoingStatus.NeedToWait;

            return CheckStatus(context);
        }

        protected virtual OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            return OngoingStatus.Continue;
        }
    }

    /// <summary>
    /// Also waits until the application status equals APP_IN_RUN.
    /// </summary>
    internal class WaitForBreakpointsAndRunTransition : WaitForBreakpointsTransition
    {
        public WaitForBreakpointsAndRunTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != (uint)K5Constants.Application.APP_IN_RUN)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }

    /// <summary>
    /// Also waits until the application status equals APP_IN_BREAKPOINT.
    /// </summary>
    internal class WaitForBreakpointsAndSteppingTransition : WaitForBreakpointsTransition
    {
        public WaitForBreakpointsAndSteppingTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override OngoingStatus CheckStatus(OngoingTaskContext context)
        {
            if (context.Project.AppStatus != (uint)K5Constants.Application.APP_IN_BREAKPOINT)
                return OngoingStatus.NeedToWait;
            return OngoingStatus.Continue;
        }
    }

    /// <summary>
    /// Waits for the project's load to complete. While the load is incomplete, a communication
    /// error fails with a build message naming the target address, and any other status waits.
    /// After completion, CheckAfterDownloading decides the result.
    /// </summary>
    public class AfterDownloadProjectTransition : OngoingTransition
    {
        public AfterDownloadProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        public override OngoingStatus GetStatus(object data, int timeout)
        {
            var context = data as OngoingTaskContext;
            if (context == null) return OngoingStatus.Failed;
            if (context.Project == null) return OngoingStatus.Failed;
            if (context.EventPublisher == null) return OngoingStatus.Failed;

            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            if (!context.Project.LoadComplete)
            {
                if (context.Project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR)
                {
                    context.PrintBuildMessage(string.Format(Resources.Transitions_Downloading_code_to_Target_failed_due_to_communication_error, context.Project.TargetAddress));
                    return OngoingStatus.Failed;
                }
                return OngoingStatus.NeedToWait;
            }
            // This line is reached only once LoadComplete is true, so overrides may assume the
            // download has finished.
            return CheckAfterDownloading(context);
        }

        /// <summary>
        /// The default writes the completion message to the build output and continues on the first
        /// poll after completion.
        /// </summary>
        protected virtual OngoingStatus CheckAfterDownloading(OngoingTaskContext context)
        {
            context.PrintBuildMessage(string.Format(Resources.Transitions_Code_downloading_to_Target_completed, context.Project.TargetAddress));
            return OngoingStatus.Continue;
        }
    }

    public class DisconnectAfterDownloadProjectTransition : AfterDownloadProjectTransition
    {
        public DisconnectAfterDownloadProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override OngoingStatus CheckAfterDownloading(OngoingTaskContext context)
        {
            // Refreshes again before reading ComStatus, then continues only once ComStatus equals
            // CNX_NOAPP, which is the only point where it prints the completion message. Any other
            // status, a communication error included, gives NeedToWait.
            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            if (context.Project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP)
            {
                context.PrintBuildMessage(string.Format(Resources.Transitions_Code_downloading_to_Target_completed, context.Project.TargetAddress));
                return OngoingStatus.Continue;
            }
            return OngoingStatus.NeedToWait;
        }
    }

    public class StopAfterDownloadProjectTransition : AfterDownloadProjectTransition
    {
        public StopAfterDownloadProjectTransition(IOngoingStep nextStep) : base(nextStep)
        {
        }

        protected override OngoingStatus CheckAfterDownloading(OngoingTaskContext context)
        {
            context.Project.RefreshProjectStatusCrossThread(context.EventPublisher);
            // This is the opposite test to the disconnect variant: it continues as soon as
            // ComStatus differs from CNX_NOAPP and waits while it equals it.
            if (context.Project.ComStatus != (uint)K5Constants.CommunicationLinkStatus.CNX_NOAPP)
            {
                // Uses PrintMessage with its default output event type, not the build output that
                // the other download variants use.
                context.PrintMessage(string.Format(Resources.Transitions_Code_downloading_to_Target_completed, context.Project.TargetAddress));
                return OngoingStatus.Continue;
            }
            return OngoingStatus.NeedToWait;
        }
    }
}
