using System;
using System.Collections;
using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// A queue of at most Capacity items: adding to a full buffer drops the oldest item. Enumerates
    /// from the oldest to the newest.
    /// </summary>
    public class CircularBuffer<T> : IEnumerable<T>
    {
        private readonly Queue<T> items;

        public CircularBuffer(int capacity)
        {
            if (capacity < 1)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }

            Capacity = capacity;
            items = new Queue<T>(capacity);
        }

        public int Capacity { get; private set; }

        /// <summary>
        /// Adds the item unless an equal one (by Equals) is already held; true when it was added.
        /// </summary>
        public bool EnqueueIfNotContains(T item)
        {
            if (items.Contains(item))
            {
                return false;
            }

            if (items.Count == Capacity)
            {
                items.Dequeue();
            }

            items.Enqueue(item);
            return true;
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
