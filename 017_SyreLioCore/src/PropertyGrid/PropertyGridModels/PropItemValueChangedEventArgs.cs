/*
 * Event data for a change to a property item: the item's name and its values before and after the
 * change, all settable after construction.
 */
using System;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class PropItemValueChangedEventArgs : EventArgs
    {
        public string PropItemName { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }

        public PropItemValueChangedEventArgs(string propItemName, object oldValue, object newValue)
        {
            PropItemName = propItemName;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
