using System;

namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Tells which item was selected or unselected. Item is null when the whole selection was
    /// cleared. InMultiSelect is true when the item joined or left a multiple selection rather
    /// than becoming the single (current) selection.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(ISelectable item, bool selected, bool inMultiSelect)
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
