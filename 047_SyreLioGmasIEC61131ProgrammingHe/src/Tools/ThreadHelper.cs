using System;
using System.Threading;
using Common.Logging;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// Base for a background worker thread: Start runs DoWork on a new background thread, Abort
    /// signals it to finish. DoWork polls IsAborting, which also serves as its wait between
    /// passes.
    /// </summary>
    public abstract class ThreadHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ThreadHelper));

        private readonly ManualResetEvent abortEvent = new ManualResetEvent(false);
        private Thread workThread;

        /// <summary>
        /// The name given to the worker thread.
        /// </summary>
        public abstract string WorkThreadName { get; }

        /// <summary>
        /// The name of the abort signal, as it appears in the log.
        /// </summary>
        public abstract string AbortEventName { get; }

        /// <summary>
        /// The thread's work; it should return soon after IsAborting reports true.
        /// </summary>
        public abstract void DoWork(object data);

        public bool IsRunning
        {
            get { return workThread != null && workThread.IsAlive; }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the abort signal; true once it has been given. A
        /// timeout of 0 only checks.
        /// </summary>
        public bool IsAborting(int timeout)
        {
            return abortEvent.WaitOne(timeout);
        }

        /// <summary>
        /// Starts DoWork(data) on a background thread; does nothing while the thread still runs.
        /// </summary>
        public void Start(object data)
        {
            if (IsRunning)
            {
                return;
            }

            abortEvent.Reset();
            workThread = new Thread(Run) { Name = WorkThreadName, IsBackground = true };
            workThread.Start(data);
        }

        /// <summary>
        /// Signals the thread to finish and waits up to timeout milliseconds for it; true when it
        /// has ended.
        /// </summary>
        public bool Abort(int timeout)
        {
            log.Debug(string.Format("{0} set", AbortEventName));
            abortEvent.Set();
            var thread = workThread;
            return thread == null || thread.Join(timeout);
        }

        private void Run(object data)
        {
            try
            {
                DoWork(data);
            }
            catch (Exception ex)
            {
                // The thread is in the background: an exception would end the program, so it is
                // logged and the thread ends.
                log.Error(string.Format("{0} failed", WorkThreadName), ex);
            }
        }
    }
}
