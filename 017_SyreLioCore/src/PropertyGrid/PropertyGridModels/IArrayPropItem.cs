using System.Collections.Generic;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Untyped view of an ArrayPropItem&lt;T&gt;.
    /// </summary>
    public interface IArrayPropItem : IPropItem
    {
        event ArrayPropItemChanged ArrayPropItemChangedHandler;

        Dictionary<int, string> IndexesDesc { get; set; }
        bool IsShowIndexesDesc { get; set; }
        int? ArrayLengthToVisible { get; set; }
        bool AllowChangeArrayLength { get; set; }

        void OnArrayValueChanged(int index, object oldValue);
    }
}
