using System;
using System.ComponentModel;

namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Tracks one focused item; listeners to CurrentItemChanging can cancel the change by setting
    /// Cancel.
    /// </summary>
    public interface ICurrencyProvider<T> where T : ISelectable
    {
        /// <summary>
        /// Current selected item (has focus).
        /// </summary>
        T CurrentItem { get; }

        /// <summary>
        /// Set current focused item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true if success</returns>
        bool SetCurrentItem(T item);

        /// <summary>
        /// Notify that the current item was changed.
        /// </summary>
        event EventHandler CurrentItemChanged;

        /// <summary>
        /// Notify that the current item is changing. This event support cancellation.
        /// </summary>
        event CancelEventHandler CurrentItemChanging;
    }
}
