/*
 * Defines a Prism event carrying a success flag, a program kind and a project name, published and
 * subscribed through Prism's event aggregator.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Common.Interfaces.WFD
{
    public class WFDNotification : CompositePresentationEvent<WFDNotificationData>
    {
        
    }

    public class WFDNotificationData
    {
        public bool Success { get; set; }
        public ProgramType ProgramType { get; set; }
        public string ProjectName { get; set; }
    }
}
