/*
 * Transition contract: reports fail, proceed or wait, and names the following step.
 */
namespace SyreLio.GmasIEC61131Programming.Tasks
{
	public interface IOngoingTransition
	{
		OngoingStatus GetStatus(object data, int timeout);
		IOngoingStep NextStep { get; }
	}

	public enum OngoingStatus
	{
		Failed = 0,
		Continue = 1,
		NeedToWait = 2
	}
}
