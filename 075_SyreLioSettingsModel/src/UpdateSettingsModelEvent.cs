/*
 * Prism CompositePresentationEvent that carries a CategoryItem payload to its subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Settings.Model
{
    public class UpdateSettingsModelEvent : CompositePresentationEvent<CategoryItem>
    {
        public UpdateSettingsModelEvent()
        {
        }
    }
}
