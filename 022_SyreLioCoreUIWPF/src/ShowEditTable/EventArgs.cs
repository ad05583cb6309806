/*
 * Event argument types carrying an original and cloned item, or a from-row and to-row pair.
 */
using System;

namespace SyreLio.Core.UI.WPF.ShowEditTable
{
    public class CloneEventArgs : EventArgs
    {
        public object OriginalItem { get; set; }
        public object ClonedItem { get; set; }
    }

    public class CloseEventArgs : EventArgs
    {
        public object FromRow { get; set; }
        public object ToRow { get; set; }
    }
}
