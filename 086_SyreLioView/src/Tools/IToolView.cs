using SyreLio.Core.Model;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// A view that shows one tool model in a toolset slot; its help key comes with it.
    /// </summary>
    public interface IToolView : IHelpService
    {
        IToolModel ToolModel { get; set; }
    }
}
