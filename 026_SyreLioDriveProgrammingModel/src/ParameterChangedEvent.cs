using Microsoft.Practices.Prism.Events;
using SyreLio.Target.Model;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// This class is a EAS event class of a parameter change
    /// </summary>
    public class ParameterChangedEvent : CompositePresentationEvent<ParameterChangedEventArgs>
    {        
    }
}
