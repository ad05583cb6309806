/*
 * Tree-node contract: a name, an expanded flag and an untyped list of children.
 */
using System.Collections;

namespace SyreLio.Tools.Model
{
    public interface IChildrenContainer
    {
        IList Children { get; }
        string Name { get; set; }
        bool HasChildren { get; }
        bool IsExpanded { get; set; }
    }
}
