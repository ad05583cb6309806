using Microsoft.Practices.Prism.Events;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
	/// An EAS notification that is sent to Go To a specific line
	/// </summary>
	public class GoToLineNotification : CompositePresentationEvent<object>
	{
	}
}
