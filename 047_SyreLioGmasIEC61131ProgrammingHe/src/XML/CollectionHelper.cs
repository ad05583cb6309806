using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace SyreLio.GmasIEC61131Programming.Helper.XML
{
    /// <summary>
    /// Copying and comparing the collections the IEC 61131 models hold. Copies clone every item
    /// that is ICloneable, so disposing a copy's items leaves the source's untouched.
    /// </summary>
    public static class CollectionHelper
    {
        public static ObservableCollection<T> CloneCollection<T>(ObservableCollection<T> source)
        {
            return source == null ? null : new ObservableCollection<T>(source.Select(item => CloneItem(item)));
        }

        /// <summary>
        /// A copy that keeps the source's order.
        /// </summary>
        public static OrderedDictionary CloneCollection(OrderedDictionary source)
        {
            if (source == null)
            {
                return null;
            }

            var result = new OrderedDictionary();
            foreach (DictionaryEntry entry in source)
            {
                result.Add(entry.Key, CloneItem(entry.Value));
            }

            return result;
        }

        /// <summary>
        /// True when both hold the same keys with equal values (by Equals), whatever the order.
        /// </summary>
        public static bool DictionariesAreEqual(OrderedDictionary first, OrderedDictionary second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null || first.Count != second.Count)
            {
                return false;
            }

            foreach (DictionaryEntry entry in first)
            {
                if (!second.Contains(entry.Key) || !Equals(entry.Value, second[entry.Key]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when both hold equal items in the same order; two nulls are equal.
        /// </summary>
        public static bool SequencesAreEqual<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            return first != null && second != null && first.SequenceEqual(second);
        }

        /// <summary>
        /// True when the collection is null or holds only null or empty strings.
        /// </summary>
        public static bool IsEmptyStringCollection(IEnumerable<string> collection)
        {
            return collection == null || collection.All(string.IsNullOrEmpty);
        }

        private static T CloneItem<T>(T item)
        {
            var cloneable = item as ICloneable;
            return cloneable != null ? (T)cloneable.Clone() : item;
        }
    }
}
