using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Controls.ViewModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// A node of the compare dialog's trees: the configured or the scanned network, or one of its
    /// slaves (with the differences found appended to its name).
    /// </summary>
    public class EtherCATCompareTreeNodeMode : TreeNodeViewModel
    {
        public NamedElement Element { get; set; }

        public EtherCATCompareTreeNodeMode(TreeCaption category)
            : this(category, null)
        {
        }

        public EtherCATCompareTreeNodeMode(TreeCaption category, EtherCATCompareTreeNodeMode parent)
            : base(parent)
        {
            Element = category;
            _children = CreateChildren(category.Items);
        }

        public EtherCATCompareTreeNodeMode(TreeLevel1Caption category, EtherCATCompareTreeNodeMode parent)
            : base(parent)
        {
            Element = category;
            _children = CreateChildren(category.Items);
        }

        public string Name
        {
            get { return Element == null ? "###" : Element.Name; }
        }

        private ReadOnlyCollection<TreeNodeViewModel> CreateChildren(IList<ITreeItem> items)
        {
            IList<TreeNodeViewModel> nodes = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in items)
            {
                if (item is TreeCaption)
                {
                    nodes.Add(new EtherCATCompareTreeNodeMode(item as TreeCaption, this));
                }
                else if (item is TreeLevel1Caption)
                {
                    nodes.Add(new EtherCATCompareTreeNodeMode(item as TreeLevel1Caption, this));
                }
            }
            return new ReadOnlyCollection<TreeNodeViewModel>(nodes);
        }
    }
}
