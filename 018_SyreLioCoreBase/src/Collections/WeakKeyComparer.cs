/*
 * Provides hashing and equality for dictionary keys that may be either a plain T or a
 * WeakKeyReference wrapping one, so a lookup with a live object can match a stored weak entry. The
 * wrapper caches the hash taken when it was created, because once its target is collected the hash
 * can no longer come from the object. The comparer uses that cached hash and treats a dead
 * reference as equal only to itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using Common.Logging;

namespace SyreLio.Core.Base.Collections
{
    internal sealed class WeakKeyComparer<T> : IEqualityComparer<object>
        where T : class
    {
        private readonly IEqualityComparer<T> _comparer;

        internal WeakKeyComparer(IEqualityComparer<T> comparer)
        {
            if (comparer == null)
            {
                comparer = EqualityComparer<T>.Default;
            }
            _comparer = comparer;
        }

        public int GetHashCode(object obj)
        {
            WeakKeyReference<T> wkr = obj as WeakKeyReference<T>;
            if (wkr == null)
            {
                // A plain key is hashed by the same comparer that WeakKeyReference used for its
                // cached HashCode, so a live key and its wrapper fall into the same bucket.
                return _comparer.GetHashCode((T)obj);
            }
            else
            {
                return wkr.HashCode;
            }
        }

        public new bool Equals(object x, object y)
        {
            T first, second;
            bool xIsDead, yIsDead;
            first = GetTarget(x, out xIsDead);
            second = GetTarget(y, out yIsDead);
            // A dead reference has lost its object, so it matches only the identical wrapper; for
            // example, a dead wrapper compared with a live key gives false.
            if (xIsDead)
            {
                return yIsDead && x == y;
            }
            if (yIsDead)
            {
                return false;
            }
            return _comparer.Equals(first, second);
        }

        /// <summary>
        /// Unwraps either form; anything that is not a wrapper is cast straight to T, so an object
        /// of an unrelated type throws InvalidCastException.
        /// </summary>
        private static T GetTarget(object obj, out bool isDead)
        {
            WeakKeyReference<T> wkr = obj as WeakKeyReference<T>;
            T target;
            if (wkr != null)
            {
                target = wkr.Target;
                isDead = !wkr.IsAlive;
            }
            else
            {
                target = (T)obj;
                isDead = false;
            }
            return target;
        }
    }

    internal sealed class WeakKeyReference<T>
        where T : class
    {
        private WeakReference _wref;
        /// <summary>
        /// Fixed at construction so the entry keeps its bucket after the target is collected.
        /// </summary>
        public readonly int HashCode;
        public WeakKeyReference(T key, WeakKeyComparer<T> comparer)
        {
            HashCode = comparer.GetHashCode(key);
        }

        public T Target
        {
            get
            {
                // Returns null both when the target has been collected and when no target was ever
                // set.
                if (_wref != null && _wref.IsAlive)
                {
                    return _wref.Target as T;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _wref = new WeakReference(value);
            }
        }

        public bool IsAlive
        {
            get
            {
                return (_wref != null && _wref.IsAlive);
            }
        }
    }
}
