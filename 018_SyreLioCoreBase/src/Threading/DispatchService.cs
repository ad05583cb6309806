using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace SyreLio.Core.Base.Threading
{
    /// <summary>
    /// Runs work on the UI thread: Invoke waits for it, BeginInvoke queues it. With no running WPF
    /// application (or none yet), or on the UI thread itself, the work runs at once on the caller's
    /// thread.
    /// </summary>
    public static class DispatchService
    {
        private static bool _noWpf;

        public static void Invoke(Action action)
        {
            Invoke(action, DispatcherPriority.Normal);
        }

        public static void Invoke(Action action, DispatcherPriority priority)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                InvokeOn(dispatcher, action, priority);
            }
        }

        /// <summary>
        /// True on the UI thread, or with no running WPF application (where work runs on the caller's
        /// thread).
        /// </summary>
        public static bool CheckAccess()
        {
            var dispatcher = UiDispatcher;
            return dispatcher == null || dispatcher.CheckAccess();
        }

        public static void BeginInvoke(Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                BeginInvokeOn(dispatcher, action);
            }
        }

        /// <summary>
        /// The running application's dispatcher, or null; null also where PresentationFramework is
        /// missing (as under Mono).
        /// </summary>
        private static Dispatcher UiDispatcher
        {
            get
            {
                if (_noWpf)
                {
                    return null;
                }

                try
                {
                    return ApplicationDispatcher();
                }
                catch (Exception)
                {
                    _noWpf = true;
                    return null;
                }
            }
        }

        // The dispatcher calls are kept apart, and use the Delegate overloads, so that where WPF is
        // incomplete (Mono) nothing fails unless a dispatcher is really there.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeOn(Dispatcher dispatcher, Action action, DispatcherPriority priority)
        {
            dispatcher.Invoke(priority, (Delegate)action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginInvokeOn(Dispatcher dispatcher, Action action)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, (Delegate)action);
        }

        // Kept apart so that a missing PresentationFramework fails here, where it is caught.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher ApplicationDispatcher()
        {
            var app = System.Windows.Application.Current;
            var dispatcher = app == null ? null : app.Dispatcher;
            return dispatcher == null || dispatcher.HasShutdownStarted ? null : dispatcher;
        }
    }
}
