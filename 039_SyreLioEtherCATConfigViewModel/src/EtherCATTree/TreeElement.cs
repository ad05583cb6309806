/*
 * Named tree node that can also be selected, with an empty constructor.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Selection;


namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    public class TreeElement : NamedElement, ITreeItem, ISelectable
    {

        public TreeElement()
        {
        }

    }
}
