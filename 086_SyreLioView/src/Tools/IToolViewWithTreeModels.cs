using System.Collections.Generic;
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// A tool view that is handed the tree models of its toolset.
    /// </summary>
    public interface IToolViewWithTreeModels
    {
        IList<ITreeModel> TreeModels { get; set; }
    }
}
