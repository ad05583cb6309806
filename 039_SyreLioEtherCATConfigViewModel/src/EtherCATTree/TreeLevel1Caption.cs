using SyreLio.Core.Base.Elements;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// The second level of a tree: a vendor, a template or a slave. A template carries its list
    /// (process data indexes, or start-up commands with their mailbox commands).
    /// </summary>
    public class TreeLevel1Caption : NamedElement, ITreeItem
    {
        private IList<ITreeItem> _items = new List<ITreeItem>();

        public IList<ITreeItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public List<string> FmmuList { get; set; }

        public List<InitCmdsMailbox> InitCmdsMailboxList { get; set; }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
