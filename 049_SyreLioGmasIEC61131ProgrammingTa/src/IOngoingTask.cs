/*
 * Contract for a task that starts a step chain, exposes its project and event publisher, and
 * receives project-status and timer callbacks.
 */
using System.Timers;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.Tasks
{
	public interface IOngoingTask
	{
		bool Start();
		ProjectModel Project { get; }
		IProgrammingModelEventPublisher EventPublisher { get; }
		void OnProjectStatusEvent(ProjectModel prj, uint comm, uint app, DebuggingParams dbg);
		void OnTimerEvent(object source, ElapsedEventArgs args);
	}
}
