using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Helpers for lists and observable collections.
    /// </summary>
    public static class CollectionUtils
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // A copy first, so adding a collection to itself does not change what is walked.
            foreach (T item in items.ToList())
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Removes each of the items once, where found.
        /// </summary>
        public static void RemoveRange<T>(IList<T> list, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                list.Remove(item);
            }
        }

        /// <summary>
        /// Inserts the item before the first one whose key sorts after its own, so a list kept
        /// this way stays sorted by key; equal keys keep the order they were added in. With
        /// keepLastItemLast the last item is left out of the sort and stays the last one.
        /// </summary>
        public static void AddSorted<T>(this IList<T> list, T item, Func<T, string> getKey, bool keepLastItemLast = false)
        {
            string key = getKey(item);
            int count = keepLastItemLast && list.Count > 0 ? list.Count - 1 : list.Count;
            int index = 0;
            while (index < count && string.Compare(getKey(list[index]), key, StringComparison.Ordinal) <= 0)
            {
                index++;
            }

            list.Insert(index, item);
        }

        /// <summary>
        /// Puts newItem in the place of oldItem; nothing changes when oldItem is not in the list.
        /// </summary>
        public static void Replace<T>(this IList<T> list, T oldItem, T newItem)
        {
            int index = list.IndexOf(oldItem);
            if (index >= 0)
            {
                list[index] = newItem;
            }
        }

        /// <summary>
        /// Removes every item that matches, and returns how many were removed.
        /// </summary>
        public static int RemoveAll<T>(this IList<T> list, Func<T, bool> match)
        {
            List<T> removed = list.Where(match).ToList();
            foreach (T item in removed)
            {
                list.Remove(item);
            }

            return removed.Count;
        }

        /// <summary>
        /// Moves each selected item one place up or down. Selected items already at the edge, or
        /// held by selected items in front of them, stay, so a selected block keeps its shape.
        /// Returns the moves made, in order, for undo.
        /// </summary>
        public static IList<ItemMoveIndexes> MoveItems<T>(ObservableCollection<T> collection, IEnumerable<T> selected, Direction direction)
        {
            var moves = new List<ItemMoveIndexes>();
            var indexes = selected.Select(item => collection.IndexOf(item)).Where(i => i >= 0).Distinct().OrderBy(i => i).ToList();

            if (direction == Direction.Up)
            {
                int bound = 0;
                foreach (int index in indexes)
                {
                    if (index > bound)
                    {
                        collection.Move(index, index - 1);
                        moves.Add(new ItemMoveIndexes(index, index - 1));
                        bound = index;
                    }
                    else
                    {
                        bound = index + 1;
                    }
                }
            }
            else
            {
                int bound = collection.Count - 1;
                indexes.Reverse();
                foreach (int index in indexes)
                {
                    if (index < bound)
                    {
                        collection.Move(index, index + 1);
                        moves.Add(new ItemMoveIndexes(index, index + 1));
                        bound = index;
                    }
                    else
                    {
                        bound = index - 1;
                    }
                }
            }

            return moves;
        }

        /// <summary>
        /// "{baseName} {n}" with the smallest n from 1 that no item already has as its name:
        /// with "Test 1" taken, "Test" gives "Test 2".
        /// </summary>
        public static string GetDefaultName<T>(IEnumerable<T> items, string baseName, Func<T, string> getName)
        {
            var names = new HashSet<string>(items.Select(getName).Where(n => n != null));
            int number = 1;
            string name;
            do
            {
                name = baseName + " " + number++;
            }
            while (names.Contains(name));

            return name;
        }
    }
}
