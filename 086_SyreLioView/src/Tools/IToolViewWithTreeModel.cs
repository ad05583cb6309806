using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// A tool view that is handed the first tree model of its toolset.
    /// </summary>
    public interface IToolViewWithTreeModel
    {
        ITreeModel TreeModel { get; set; }
    }
}
