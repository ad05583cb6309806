using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Controls.ViewModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// A node of the library tree of the add-drive dialog: the library, a vendor or a device.
    /// </summary>
    public class EtherCATNetDriveTreeNodeModel : TreeNodeViewModel
    {
        public NamedElement Element { get; set; }

        public EtherCATNetDriveTreeNodeModel(TreeCaption category)
            : this(category, null)
        {
        }

        public EtherCATNetDriveTreeNodeModel(TreeCaption category, EtherCATNetDriveTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            _children = CreateChildren(category.Items);
        }

        public EtherCATNetDriveTreeNodeModel(TreeLevel1Caption category, EtherCATNetDriveTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            _children = CreateChildren(category.Items);
        }

        public EtherCATNetDriveTreeNodeModel(TreeLevel2Caption category, EtherCATNetDriveTreeNodeModel parent)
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
                    nodes.Add(new EtherCATNetDriveTreeNodeModel(item as TreeCaption, this));
                }
                else if (item is TreeLevel1Caption)
                {
                    nodes.Add(new EtherCATNetDriveTreeNodeModel(item as TreeLevel1Caption, this));
                }
                else if (item is TreeLevel2Caption)
                {
                    nodes.Add(new EtherCATNetDriveTreeNodeModel(item as TreeLevel2Caption, this));
                }
            }
            return new ReadOnlyCollection<TreeNodeViewModel>(nodes);
        }
    }
}
