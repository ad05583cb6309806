using System.Collections.Generic;

namespace SyreLio.Core.Base.Threading
{
    /// <summary>
    /// The worker threads now running, by managed thread id, so that closing the application can
    /// stop them all.
    /// </summary>
    public class ActiveThreadPool
    {
        private static readonly ActiveThreadPool _instance = new ActiveThreadPool();

        private readonly Dictionary<int, ThreadBase> _threads = new Dictionary<int, ThreadBase>();

        private ActiveThreadPool()
        {
        }

        public static ActiveThreadPool Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// A second thread with the same id replaces the first.
        /// </summary>
        public void AddThread(int managedThreadId, ThreadBase thread)
        {
            lock (_threads)
            {
                _threads[managedThreadId] = thread;
            }
        }

        public void RemoveThread(int managedThreadId)
        {
            lock (_threads)
            {
                _threads.Remove(managedThreadId);
            }
        }

        /// <summary>
        /// A copy, so the caller may stop threads (which remove themselves) while walking it.
        /// </summary>
        public IList<ThreadBase> GetActiveThreads()
        {
            lock (_threads)
            {
                return new List<ThreadBase>(_threads.Values);
            }
        }
    }
}
