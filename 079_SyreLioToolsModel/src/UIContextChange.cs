/*
 * Prism event whose payload names a tool model, a context name and whether that context is on.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tools.Model
{
    public class UIContextChange : CompositePresentationEvent<UIContextChangeData>
    {
    }

    public class UIContextChangeData
    {
        public ToolModel ToolModel { get; set; }
        public string ContextName { get; set; }
        public bool On { get; set; }
    }
}
