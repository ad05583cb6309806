// Stand-in for Prism 4 (Microsoft.Practices.Prism): finds the WPF application's dispatcher, if
// one exists, for UI-thread event delivery and CanExecuteChanged.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Microsoft.Practices.Prism
{
    internal static class UiDispatcher
    {
        private static bool _noWpf;

        /// <summary>The running WPF application's dispatcher, or null (no application, or no
        /// PresentationFramework, as under Mono).</summary>
        public static Dispatcher Current
        {
            get
            {
                if (_noWpf) return null;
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

        // Kept apart so that a missing PresentationFramework fails here, where it is caught.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher ApplicationDispatcher()
        {
            var app = System.Windows.Application.Current;
            var dispatcher = app == null ? null : app.Dispatcher;
            return dispatcher == null || dispatcher.HasShutdownStarted ? null : dispatcher;
        }

        /// <summary>Runs the action on the UI dispatcher (queued) when one exists and this is not
        /// its thread; else runs it here.</summary>
        public static void Run(Action action, bool queueAlways)
        {
            var dispatcher = Current;
            if (dispatcher != null && (queueAlways || !dispatcher.CheckAccess()))
                dispatcher.BeginInvoke(action);
            else
                action();
        }
    }
}
