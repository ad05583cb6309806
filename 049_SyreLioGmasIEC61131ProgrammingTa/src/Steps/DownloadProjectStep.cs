/*
 * Download step: sizes its timeout from the target code size and downloads the project to the
 * target. On failure it prints a message and disconnects the project before failing.
 */
using System;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;

namespace SyreLio.GmasIEC61131Programming.Tasks.Steps
{
	public class DownloadProjectStep : OngoingStep
	{
		protected const int DownloadingSpeed = 20;

		public DownloadProjectStep()
			: base(5000)
		{
		}

		public override bool Execute(object data)
		{
			OngoingTaskContext context = data as OngoingTaskContext;
			if (context == null || context.Project == null || context.EventPublisher == null)
			{
				return false;
			}

			// Set before the download so the step's Timeout reflects this project's code size.
			Timeout = CalculateTimeout(context.Project);
			context.PrintBuildMessage(string.Format(Resources.Steps_Downloading_code_to_Target_started, context.Project.TargetAddress));
			if (!context.Project.DownloadProjectThreadSafe(context.EventPublisher, false, false))
			{
				context.PrintBuildMessage(string.Format(Resources.Steps_Downloading_code_to_Target_failed, context.Project.TargetAddress));
				context.Project.DisconnectProjectCrossThread(context.EventPublisher);
				return false;
			}

			return true;
		}

		protected int CalculateTimeout(ProjectModel project)
		{
			// Integer division, then a floor of 5000: code size 200 gives (10+1)*1000 = 11000, and
			// size 40 gives 3000, which is raised to 5000.
			return Math.Max(((project.TargetCodeSize / DownloadingSpeed) + 1) * 1000, 5000);
		}
	}
}
