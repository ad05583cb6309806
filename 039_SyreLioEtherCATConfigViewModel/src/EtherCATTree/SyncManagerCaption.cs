/*
 * Tree node at the top of the sync manager chain. Its Items hold SyncManagerPDOCaption nodes,
 * which in turn hold SyncManagerPDOAssignment nodes. ToolModel carries the shared configuration
 * model.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class SyncManagerCaption : NamedElement, ITreeItem
    {
        private IList<SyncManagerPDOCaption> _items = new List<SyncManagerPDOCaption>();
        public IList<SyncManagerPDOCaption> Items
        {
            get { return _items; }
            // The setter stores the given list reference as is, so assigning null makes Items
            // null.
            set { _items = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
