/*
 * Prism event whose payload is an IToolModel instance.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tools.Model
{
    public class UpdateToolModelUIEvent : CompositePresentationEvent<IToolModel>
    {
    }
}
