using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.Core.Base.Elements
{
    /// <inheritdoc/>
    public class Tags : ITags
    {
        /// <summary>
        /// The dictionary that sotres the tags.
        /// </summary>
        readonly Dictionary<object, object> dictionary = new Dictionary<object, object>();

        /// <summary>
        /// Ensures thread safety.
        /// </summary>
        readonly object syncObj;

        /// <summary>
        /// Initializes a new instance of this Tag collection.
        /// </summary>
        public Tags()
            : base()
        {
            syncObj = new object();
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                lock (syncObj)
                {
                    return dictionary.Count;
                }
            }
        }

        /// <inheritdoc/>
        public bool Contains(object key)
        {
            lock (syncObj)
            {
                // A null key throws ArgumentNullException from the dictionary.
                return dictionary.ContainsKey(key);
            }
        }

        /// <inheritdoc/>
        public void RemoveAll()
        {
            lock (syncObj)
            {
                dictionary.Clear();
            }
        }

        /// <inheritdoc/>
        public void Remove(object key)
        {
            lock (syncObj)
            {
                if (dictionary.ContainsKey(key))
                {
                    dictionary.Remove(key);
                }
            }
        }

        /// <inheritdoc/>
        public int Concatenate(ref Tags tags)
        {
            foreach (var kvp in dictionary)
            {
                // Only keys missing from the target are copied, so entries already in tags keep
                // their values.
                if (!tags.Contains(kvp.Key))
                {
                    tags.AddValue(kvp.Key, kvp.Value);
                }
            }

            // Returns the target's total count after the merge, not the number of entries copied.
            return tags.Count;
        }

        /// <inheritdoc/>
        public object this[object key]
        {
            get { return GetValue(key); }
            set
            {
                // Assigning null removes the key, so a stored tag is never null and a null from
                // the getter always means absent.
                if (value == null)
                {
                    Remove(key);
                }
                else
                {
                    AddValue(key, value);
                }
            }
        }

        /// <summary>
        /// Gets a value associated with a specific key.
        /// </summary>
        /// <param name="key">The key of the requested tag.</param>
        /// <returns><see cref="Object"/></returns>
        protected object GetValue(object key)
        {
            lock (syncObj)
            {
                // Contains takes the same lock again; Monitor locks are re-entrant on one thread,
                // so this does not deadlock.
                if (Contains(key))
                {
                    return dictionary[key];
                }

                return null;
            }
        }

        /// <summary>
        /// Associate a key with a specific value.
        /// </summary>
        /// <param name="key">The key of the entry.</param>
        /// <param name="value">The value to be added/replaced.</param>
        protected void AddValue(object key, object value)
        {
            lock (syncObj)
            {
                // Adds a new key or overwrites the existing value, so assigning twice keeps only
                // the last value.
                if (Contains(key))
                {
                    dictionary[key] = value;
                }
                else
                {
                    dictionary.Add(key, value);
                }
            }
        }
    }
}
