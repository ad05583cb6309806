/*
 * Contract for one step: run it, its timeout, outgoing transitions.
 */
namespace SyreLio.GmasIEC61131Programming.Tasks
{
	public interface IOngoingStep
	{
		bool Execute(object data);
		int Timeout { get; }
		TransitionsList Transitions { get; }
	}
}
