namespace SyreLio.GmasIEC61131Programming.Tasks.Transitions
{
	/// <summary>
	/// Holder of an application status value.
	/// </summary>
	public interface IAppStatusOwner
	{
		uint AppStatus { get; set; }
	}
}
