// Stand-in for the NationalInstruments chart buffers (NationalInstruments.Controls and .Controls.Data):
// append-only collections that keep the newest Capacity items, as the recorder's data store uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls.Data;

namespace NationalInstruments.Controls.Data
{
    /// <summary>One chart sample: a value at an index (time or frequency).</summary>
    public struct Sample<TIndex, TValue>
    {
        public Sample(TIndex index, TValue value)
        {
            Index = index;
            Value = value;
        }

        public TIndex Index { get; }
        public TValue Value { get; }
    }
}

namespace NationalInstruments.Controls
{
    /// <summary>Items are only appended; once Count passes Capacity the oldest ones are dropped.</summary>
    public class ChartCollection<T> : IList<T>
    {
        private readonly List<T> _items = new List<T>();
        private int _capacity = 1024;

        public int Capacity
        {
            get { return _capacity; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                _capacity = value;
                Trim();
            }
        }

        /// <summary>Items appended since creation or the last Clear, dropped ones included.</summary>
        public long AppendCount { get; private set; }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get { return _items[index]; }
            set { throw new NotSupportedException("Chart items can only be appended."); }
        }

        public void Append(IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            foreach (var item in items)
            {
                _items.Add(item);
                AppendCount++;
            }
            Trim();
        }

        public void Add(T item) => Append(new[] { item });

        public void Clear()
        {
            _items.Clear();
            AppendCount = 0;
        }

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void IList<T>.Insert(int index, T item) => throw new NotSupportedException("Chart items can only be appended.");

        void IList<T>.RemoveAt(int index) => throw new NotSupportedException("Chart items can only be appended.");

        bool ICollection<T>.Remove(T item) => throw new NotSupportedException("Chart items can only be appended.");

        private void Trim()
        {
            if (_items.Count > _capacity) _items.RemoveRange(0, _items.Count - _capacity);
        }
    }

    /// <summary>A chart buffer of index/value samples.</summary>
    public class ChartCollection<TIndex, TValue> : ChartCollection<Sample<TIndex, TValue>>
    {
        public void Append(IEnumerable<TIndex> indices, IEnumerable<TValue> values)
        {
            if (indices == null) throw new ArgumentNullException(nameof(indices));
            if (values == null) throw new ArgumentNullException(nameof(values));
            var indexList = indices.ToList();
            var valueList = values.ToList();
            if (indexList.Count != valueList.Count) throw new ArgumentException("indices and values must have the same count.");
            Append(indexList.Select((index, i) => new Sample<TIndex, TValue>(index, valueList[i])));
        }
    }
}
