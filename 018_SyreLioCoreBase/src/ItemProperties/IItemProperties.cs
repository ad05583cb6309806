/*
 * Contract for an editable wrapper of a named item T, with two change flags and ApplyChanges
 * returning a T.
 */
using SyreLio.Core.Base.Elements;

namespace SyreLio.Core.Base.ItemProperties
{
    public interface IItemProperties<T> : INamedElementOwner where T : INamedElement
    {
        T Item { get; }

        bool Changed { get; set; }
        bool ChangedActive { get; set; }

        T ApplyChanges();        
    }
}
