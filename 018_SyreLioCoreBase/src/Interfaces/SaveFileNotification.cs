using Microsoft.Practices.Prism.Events;

namespace SyreLio.Core.Base.Interfaces
{
    /// <summary>
    /// Notifies the change of a file saving state
    /// </summary>
    public class SaveFileNotification : CompositePresentationEvent<IEditor>
    {
    }
}
