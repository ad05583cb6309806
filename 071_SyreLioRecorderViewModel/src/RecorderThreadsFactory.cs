/*
 * Keeps one shared, reusable pool of ValuesAndStatisticCalculationThread objects. Borrowing pops a
 * pooled instance, or creates one when the pool is empty, then attaches the given view model.
 * Returning detaches the view model and pushes the instance back for later reuse. One lock guards
 * both the lazy singleton creation and the pool.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.Recorder.ViewModel
{
    public class RecorderThreadsFactory
    {
        private static RecorderThreadsFactory _instance;
        /// <summary>
        /// Shared by GetInstance and both pool methods, so instance creation and stack access never
        /// interleave.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Last-in first-out with no size cap, so the most recently returned object is handed out
        /// next.
        /// </summary>
        private Stack<ValuesAndStatisticCalculationThread> _valuesAndStatisticCalculationThreadPool = new Stack<ValuesAndStatisticCalculationThread>();

        private RecorderThreadsFactory() { }

        public static RecorderThreadsFactory Instance { get { return GetInstance(); } }

        public static RecorderThreadsFactory GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new RecorderThreadsFactory();
                return _instance;
            }
        }

        public ValuesAndStatisticCalculationThread BorrowValuesAndStatisticCalculationThread(RecorderViewModel viewModel)
        {
            ValuesAndStatisticCalculationThread thread = null;
            lock (syncRoot)
            {
                if (_valuesAndStatisticCalculationThreadPool.Count > 0)
                {
                    thread = _valuesAndStatisticCalculationThreadPool.Pop();
                }
                else
                {
                    thread = new ValuesAndStatisticCalculationThread();
                }
            }
            // Set outside the lock because the popped or new object is no longer reachable through
            // the pool.
            thread.ViewModel = viewModel; 
            return thread;
        }

        public void ReturnValuesAndStatisticCalculationThread(ValuesAndStatisticCalculationThread thread)
        {
            // A null argument is ignored and not pushed, so Borrow never pops null.
            if (thread != null)
            {
                // Cleared before pooling so an idle pooled object keeps no reference to its last
                // view model.
                thread.ViewModel = null;
                lock (syncRoot)
                {
                    _valuesAndStatisticCalculationThreadPool.Push(thread);
                }
            }
        }
    }
}
