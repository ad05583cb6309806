/*
 * Decides whether connecting can proceed. It fails when the compiled target code file is missing,
 * when the publisher is not a ProgrammingModel, when no target matches the project's address, or
 * when that target's communication is offline. It waits while the runtime on an online target has
 * not started, and otherwise continues.
 */
using System.IO;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	public class ConnectToTargetTransition : OngoingTransition
	{
		public ConnectToTargetTransition(IOngoingStep nextStep) : base(nextStep)
		{
		}

		public override OngoingStatus GetStatus(object data, int timeout)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return OngoingStatus.Failed;
			}

			if (!File.Exists(context.Project.TargetCodePath))
			{
				return OngoingStatus.Failed;
			}

			ProgrammingModel programmingModeMaestro = context.EventPublisher as ProgrammingModel;
			if (programmingModeMaestro == null)
			{
				return OngoingStatus.Failed;
			}
			var target = programmingModeMaestro.GetRelevantTargetByAddress(context.Project);
			if (target == null)
			{
				return OngoingStatus.Failed;
			}

			var com = MaestroHelper.GetGmasCommunicationFromTarget(target);
			if (com == null || !com.IsOnline())
			{
				return OngoingStatus.Failed;
			}

			// This is the only wait case; every earlier check fails immediately instead of
			// retrying.
			if (!MaestroHelper.IsRuntimeStarted(com))
			{
				return OngoingStatus.NeedToWait;
			}

			return OngoingStatus.Continue;
		}
	}
}
