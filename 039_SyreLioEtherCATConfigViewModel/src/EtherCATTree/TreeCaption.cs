using SyreLio.Core.Base.Elements;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// The top caption of a tree (library, template kind, configuration); its items are the
    /// next level.
    /// </summary>
    public class TreeCaption : NamedElement, ITreeItem
    {
        private IList<ITreeItem> _items = new List<ITreeItem>();

        public IList<ITreeItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
