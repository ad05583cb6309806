using SyreLio.Core.Base.Elements;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// The third level of a tree and below: a device (with its description) or a checkable entry
    /// under it.
    /// </summary>
    public class TreeLevel2Caption : NamedElement, ITreeItem
    {
        private IList<ITreeItem> _items = new List<ITreeItem>();

        public IList<ITreeItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public DeviceEtherCAT Device { get; set; }

        public bool Checked { get; set; }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
