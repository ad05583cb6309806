/*
 * Middle tree level that groups SyncManagerPDOAssignment nodes under one caption.
 * SyncManagerCaption.Items and SyncManagerRepository.Categories both hold this type.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class SyncManagerPDOCaption : NamedElement, ITreeItem
    {
        private IList<SyncManagerPDOAssignment> _items = new List<SyncManagerPDOAssignment>();
        public IList<SyncManagerPDOAssignment> Items
        {
            get { return _items; }
            // Assigning replaces the whole list reference rather than copying items into it.
            set { _items = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
