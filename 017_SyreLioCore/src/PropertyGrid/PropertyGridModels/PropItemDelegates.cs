using System;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Raised by a row for a real user edit: the row, its old and new value and its Name.
    /// </summary>
    public delegate void PropItemValueChangeded(object sender, object oldValue, object newValue, string name);

    /// <summary>
    /// Raised by an array row when one element changes: the row, the element index, the previous
    /// element and the whole current array.
    /// </summary>
    public delegate void ArrayPropItemChanged(IPropItem propItem, int index, object oldValue, Array array);

    /// <summary>
    /// Raised by an ArrayListPropItem for each position holding the changed choice.
    /// </summary>
    public delegate void ArrayListPropItemChanged(int index, ListItemModel listItemModel, Array value, bool isBoolValue);

    /// <summary>
    /// Raised by a ListItemModel when its choice changes; isBoolValue is true for a check change.
    /// </summary>
    public delegate void ChangeListItemModel(ListItemModel item, bool isBoolValue);
}
