/*
 * Keeps a flat list of SyncManagerPDOCaption categories next to the tool model. Unlike the tree
 * nodes, it is neither an ITreeItem nor a NamedElement.
 */
using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class SyncManagerRepository
    {
        private List<SyncManagerPDOCaption> _categories = new List<SyncManagerPDOCaption>();
        public List<SyncManagerPDOCaption> Categories
        {
            get { return _categories; }
            set { _categories = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
