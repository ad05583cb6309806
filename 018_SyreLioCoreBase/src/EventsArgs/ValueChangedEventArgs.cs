using System;

namespace SyreLio.Core.Base.EventsArgs
{
    /// <summary>
    /// Represents value change arguments
    /// </summary>
    /// <typeparam name="T">The value type which changed.</typeparam>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public T OldValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs{T}"/> class.
        /// </summary>
        public ValueChangedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        public ValueChangedEventArgs(T oldValue)
        {
            // The parameterless constructor leaves OldValue as default(T), which is null for
            // reference types and zero for numbers.
            OldValue = oldValue;
        }
    }
}
