using SyreLio.EtherCATConfig.Model;
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// The top captions of one tree, from which its root nodes are made.
    /// </summary>
    public class TreeRepository
    {
        private List<TreeCaption> _categories = new List<TreeCaption>();

        public List<TreeCaption> Categories
        {
            get { return _categories; }
            set { _categories = value; }
        }

        public EtherCATConfigToolModel ToolModel { get; set; }
    }
}
