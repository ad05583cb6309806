/*
 * Runs queued Action delegates one at a time, in the order they were appended, on a single
 * BackgroundWorker thread that starts as soon as the object is constructed. Callers add work with
 * AppendWork. The worker loop dequeues under a lock on the queue, runs each action, logs and
 * swallows any exception, and checks again once a second while the queue is empty. Abort empties
 * the queue and ends the loop, after which IsRunning turns false and Notify is raised with
 * IsCompleted set. WaitStop blocks until that happens.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace SyreLio.Core.Base.Threading
{
    public class QueuedWorker
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(QueuedWorker));

        /// <summary>
        /// Shared between calling threads and the worker; the queue object itself is the lock used
        /// by AppendWork, Abort and the dequeue step.
        /// </summary>
        private Queue<Action> _queue;
        private BackgroundWorker _worker;
        public QueuedWorker()
        {
            _queue = new Queue<Action>();
            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            // Set before RunWorkerAsync so that a WaitStop call made right after construction
            // already waits, even if the worker has not started yet.
            IsRunning = true;
            IsRunningAction = false;
            keepRunning = true;
            _worker.RunWorkerAsync();
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsRunning = false;
        }

        /// <summary>
        /// Loop condition of the worker; only Abort clears it, so without Abort the worker never
        /// finishes.
        /// </summary>
        private bool keepRunning;

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            IsRunning = true;
            Action act = null;

            while (keepRunning)
            {
                if (_queue.Count > 0)
                {
                    lock (_queue)
                    {
                        act = _queue.Dequeue();
                        log.Debug(i => i($"Getting a action"));
                    }
                    if (act != null)
                    {
                        try
                        {
                            log.Debug("Run the action");
                            IsRunningAction = true;
                            act.Invoke();
                            log.Debug("Action terminated");
                        }
                        catch (Exception ex)
                        {
                            log.Error( i => i($"Exception -> {ex.ToString()}"));
                        }
                        act = null;
                        IsRunningAction = false;
                    }
                }
                else
                    Thread.Sleep(1000);
            }
            IsRunning = false;

            // Raised on the worker thread; act is null here because each run resets it, and
            // AppendWork never queues null.
            if (Notify != null)
                Notify(act, new QueuedWorkerEventArgs() { IsCompleted = true });
        }

        public void AppendWork(Action action)
        {
            if (action != null)
            {
                lock (_queue)
                {
                    _queue.Enqueue(action);
                }
            }
        }

        public bool IsBusy { get { return TasksPending > 0 || IsRunningAction; } }
        public bool IsRunningAction { get; private set; }
        public int TasksPending
        {
            get
            {
                return _queue.Count;
            }
        }

        /// <summary>
        /// Discards pending actions but does not interrupt one already running; the loop ends after
        /// that action returns.
        /// </summary>
        public void Abort()
        {
            lock (_queue)
            {
                _queue.Clear();
                keepRunning = false;
            }
        }

        public bool IsRunning { get; private set; }

        public event QueuedWorkerEventHandler Notify;

        /// <summary>
        /// Polls every 100 ms and returns only once the worker loop has exited, so it blocks until
        /// Abort has been called and any running action has finished.
        /// </summary>
        public void WaitStop()
        {
            while (IsRunning)
            {
                Thread.Sleep(100);
                log.Debug("wating for action to terminate!");
            }
        }
    }
}
