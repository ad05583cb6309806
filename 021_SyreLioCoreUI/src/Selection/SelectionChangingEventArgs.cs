using System.ComponentModel;

namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Raised before an item is selected or unselected (Item null: before the selection is
    /// cleared); a handler may set Cancel to keep the selection as it is.
    /// </summary>
    public class SelectionChangingEventArgs : CancelEventArgs
    {
        public SelectionChangingEventArgs(ISelectable item, bool selected, bool inMultiSelect)
        {
            Item = item;
            Selected = selected;
            InMultiSelect = inMultiSelect;
        }

        public ISelectable Item { get; private set; }

        public bool Selected { get; private set; }

        public bool InMultiSelect { get; private set; }
    }
}
