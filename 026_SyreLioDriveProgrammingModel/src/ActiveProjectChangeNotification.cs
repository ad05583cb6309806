using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using Microsoft.Practices.Prism.Events;
using System.Collections.Generic;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// Payload of the notification: the new active project and its symbol list.
    /// </summary>
    public class ActiveProjectChangeNotificationData
    {
        public List<SymbolInfo> Symbols { get; set; }
        public DriveProjectModel Project { get; set; }
    }
    /// <summary>
	/// An EAS notification that is sent when the Active Project is changed
	/// </summary>
	public class ActiveProjectChangeNotification : CompositePresentationEvent<ActiveProjectChangeNotificationData>
	{
	}
}
