/*
 * Wraps a dedicated background thread that repeatedly runs a unit of work, with pause and resume
 * and an interruptible delay between passes. Start creates the thread once, running DoWorkDelegate
 * if set and otherwise DoWork, registers it with ActiveThreadPool by managed thread id, and opens
 * the pause gate. The default DoWork calls BeforeMainLoop, then loops until AbortFlag is set: wait
 * at the pause gate, call ActuallyDoWork, wait up to Timeout ms. AfterMainLoop then runs, and the
 * thread unregisters itself and clears its reference so Start can create a new one. Stop and
 * StopAndJoin end the loop cooperatively; StopThread and StopAndJoinThread call Thread.Abort.
 */
using Common.Logging;
using System;
using System.Threading;

namespace SyreLio.Core.Base.Threading
{
    using SyreLio.Core.Base.Elements;

    public class ThreadBase : NamedElement
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ThreadBase));

        private Thread _thread;
        /// <summary>
        /// Milliseconds passed to WaitOne between passes; 0 gives no delay, and Timeout.Infinite
        /// waits until WakeThreadFromSleep is called.
        /// </summary>
        private int _timeout;
        private bool _abortFlag;
        private ThreadStart _doWorkDelegate;
        private ThreadStart _actuallyDoWorkDelegate;
        /// <summary>
        /// Pause gate: created closed, so the loop blocks until Resume; Start opens it.
        /// </summary>
        ManualResetEvent _resetEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto-reset, so each Set releases one Sleep; a Set made while the thread is not sleeping
        /// makes its next Sleep return at once.
        /// </summary>
        AutoResetEvent waitHandle = new AutoResetEvent(false);

        public bool IsRunning { get { if (_thread == null) return false; else return _thread.IsAlive; } }

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public bool AbortFlag
        {
            get { return _abortFlag; }
            set { _abortFlag = value; }
        }

        public ThreadStart DoWorkDelegate
        {
            get { return _doWorkDelegate; }
            set { _doWorkDelegate = value; }
        }

        public ThreadStart ActuallyDoWorkDelegate
        {
            get { return _actuallyDoWorkDelegate; }
            set { _actuallyDoWorkDelegate = value; }
        }

        public void Start()
        {
            // Does nothing while a thread reference exists; it becomes null only when DoWork ends
            // or StopThread or StopAndJoinThread runs.
            if (_thread == null)
            {
                // Cleared so that a restart after Stop enters the loop again.
                _abortFlag = false;
                // A DoWorkDelegate replaces DoWork completely, so the loop, pause gate and
                // self-unregistration do not run for it.
                _thread = new Thread(_doWorkDelegate ?? DoWork)
                {
                    Name = Name == null ? "Unnamed Thread" : Name,
                    IsBackground = true
                };
                _thread.Start();
                ActiveThreadPool.Instance.AddThread(_thread.ManagedThreadId, this);
                Resume();
                log.Info(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} started"));
            }
        }

        /// <summary>
        /// Only sets the flag: the thread leaves after its current pass and delay, and a paused
        /// thread stays blocked at the gate until Resume.
        /// </summary>
        public void Stop()
        {
            AbortFlag = true;
            log.Info(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} is stopping"));
        }

        public void StopAndJoin()
        {
            if (_thread != null)
            {
                // Local copy, because DoWork sets _thread to null on exit, which can happen before
                // Join is reached.
                Thread thread = _thread;
                AbortFlag = true;
                // Opening the gate and cutting the delay short let a paused or sleeping thread see
                // the flag, so Join returns promptly.
                Resume();
                WakeThreadFromSleep();
                thread.Join();
                log.Info(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} stopped"));
            }
        }

        public void StopAndJoinThread()
        {
            if (_thread != null)
            {
                // Unregistered here because the aborted thread does not reach the end of DoWork,
                // where it would remove itself.
                ActiveThreadPool.Instance.RemoveThread(_thread.ManagedThreadId);
                _thread.Abort();
                _thread.Join();
                _thread = null;
                log.Info(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} stopped"));
            }
        }

        /// <summary>
        /// Unlike StopAndJoinThread, returns without waiting for the aborted thread to end.
        /// </summary>
        public void StopThread()
        {
            if (_thread != null)
            {
                ActiveThreadPool.Instance.RemoveThread(_thread.ManagedThreadId);
                _thread.Abort();
                _thread = null;
                log.Info(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} stopped"));
            }
        }

        private void Sleep(int time)
        {
            waitHandle.WaitOne(time);
        }

        public void WakeThreadFromSleep()
        {
            waitHandle.Set();
        }

        public void Resume()
        {
            log.Debug(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} resuming"));
            _resetEvent.Set();
        }

        public void Pause()
        {
            log.Debug(i => i($"Thread {(String.IsNullOrEmpty(Name) ? GetType().ToString() : Name)} pausing"));
            _resetEvent.Reset();
        }

        protected virtual void DoWork()
        {
            BeforeMainLoop();

            while (!_abortFlag)
            {
                // Blocks here while paused.
                _resetEvent.WaitOne();

                ActuallyDoWork();

                // Returns early if WakeThreadFromSleep is called.
                Sleep(_timeout);
            }

            AfterMainLoop();
            ActiveThreadPool.Instance.RemoveThread(_thread.ManagedThreadId);
            _thread = null;
        }

        protected virtual void BeforeMainLoop() { }
        protected virtual void AfterMainLoop() { }
        protected virtual void ActuallyDoWork()
        {
            if (_actuallyDoWorkDelegate != null)
                _actuallyDoWorkDelegate();
        }
    }
}
