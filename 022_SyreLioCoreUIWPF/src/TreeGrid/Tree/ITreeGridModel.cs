namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Supplies the hierarchy for a tree grid, so the grid itself needs no knowledge of the item
    /// types.
    /// </summary>
    public interface ITreeGridModel
    {
        /// <summary>
        /// Returns the items under the given parent.
        /// </summary>
        IEnumerable GetChildren(object parent);

        /// <summary>
        /// Gets a value indicating whether the object has children.
        /// </summary>
        /// <returns>A value indication of whether the object has children.</returns>
        bool HasChildren(object parent);

        /// <summary>
        /// Tells whether a node starts expanded when first shown.
        /// </summary>
        bool InitialExpanded(object parent);
    }
}
