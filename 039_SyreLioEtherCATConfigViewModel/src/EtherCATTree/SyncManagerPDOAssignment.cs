/*
 * Tree node for one PDO assignment below a SyncManagerPDOCaption. It holds a Checked flag, and its
 * children may be any ITreeItem, so different node kinds can sit beneath it.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class SyncManagerPDOAssignment : NamedElement, ITreeItem
    {
        private IList<ITreeItem> _items = new List<ITreeItem>();
        private bool _checked;

        public IList<ITreeItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public bool Checked
        {
            get { return _checked; }
            // The setter only stores the value and calls nothing else.
            set { _checked = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }    
}
