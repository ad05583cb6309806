using System;

namespace SyreLio.Core.Base
{
    /// <inheritdoc />
    public class DoubleValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public double? OldValue { get; set; }

        /// <inheritdoc />
        public DoubleValueChangedEventArgs(double? oldValue)
        {
            // Stored as given; the nullable type lets null be passed as the old value.
            OldValue = oldValue;
        }
    }
}
