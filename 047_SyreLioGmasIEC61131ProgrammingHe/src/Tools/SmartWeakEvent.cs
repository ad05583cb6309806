using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// An event that holds its subscribers weakly: a handler on an instance method does not keep
    /// that instance alive, and handlers whose instance has been collected are dropped. Subscribe
    /// with += and -=, fire with Raise. A handler on a compiler-made closure is held weakly too,
    /// so it lives only as long as something else holds the closure.
    /// </summary>
    public class SmartWeakEvent<T> where T : Delegate
    {
        private sealed class Entry
        {
            public MethodInfo Method;

            /// <summary>
            /// Null for a static method.
            /// </summary>
            public WeakReference Target;

            public bool IsAlive
            {
                get { return Target == null || Target.IsAlive; }
            }

            public bool Matches(Delegate handler)
            {
                if (Method != handler.Method)
                {
                    return false;
                }

                return handler.Target == null ? Target == null : Target != null && ReferenceEquals(Target.Target, handler.Target);
            }
        }

        private readonly List<Entry> entries = new List<Entry>();

        public void Add(T handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (entries)
            {
                entries.RemoveAll(entry => !entry.IsAlive);
                foreach (Delegate single in handler.GetInvocationList())
                {
                    entries.Add(new Entry
                    {
                        Method = single.Method,
                        Target = single.Target == null ? null : new WeakReference(single.Target)
                    });
                }
            }
        }

        /// <summary>
        /// Removes the last subscription of each method in the handler, as removing from a normal
        /// event does.
        /// </summary>
        public void Remove(T handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (entries)
            {
                foreach (Delegate single in handler.GetInvocationList())
                {
                    var index = entries.FindLastIndex(entry => entry.Matches(single));
                    if (index >= 0)
                    {
                        entries.RemoveAt(index);
                    }
                }

                entries.RemoveAll(entry => !entry.IsAlive);
            }
        }

        public static SmartWeakEvent<T> operator +(SmartWeakEvent<T> weakEvent, T handler)
        {
            if (weakEvent == null)
            {
                weakEvent = new SmartWeakEvent<T>();
            }

            weakEvent.Add(handler);
            return weakEvent;
        }

        public static SmartWeakEvent<T> operator -(SmartWeakEvent<T> weakEvent, T handler)
        {
            if (weakEvent != null)
            {
                weakEvent.Remove(handler);
            }

            return weakEvent;
        }

        /// <summary>
        /// Calls every live handler in subscription order with (sender, e). Handlers added or
        /// removed by a handler take effect from the next Raise.
        /// </summary>
        public void Raise(object sender, EventArgs e)
        {
            var calls = new List<KeyValuePair<MethodInfo, object>>();
            lock (entries)
            {
                entries.RemoveAll(entry => !entry.IsAlive);
                foreach (var entry in entries)
                {
                    var target = entry.Target == null ? null : entry.Target.Target;
                    if (entry.Target != null && target == null)
                    {
                        continue;
                    }

                    calls.Add(new KeyValuePair<MethodInfo, object>(entry.Method, target));
                }
            }

            var arguments = new[] { sender, e };
            foreach (var call in calls)
            {
                try
                {
                    call.Key.Invoke(call.Value, arguments);
                }
                catch (TargetInvocationException ex)
                {
                    // The handler's own exception reaches the caller, as with a normal event.
                    ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
                }
            }
        }
    }
}
