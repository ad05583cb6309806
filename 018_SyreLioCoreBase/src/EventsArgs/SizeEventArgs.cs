using System;
using System.Drawing;

namespace SyreLio.Core.Base.EventsArgs
{
    /// <summary>
    ///     The base class for event data for size events
    /// </summary>
    public class SizeEventArgs : EventArgs
    {
        /// <summary>
        ///     Gets or sets new size
        /// </summary>
        public Size NewSize { get; set; }
    }
}
