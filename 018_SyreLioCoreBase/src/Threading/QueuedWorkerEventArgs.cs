using System;

namespace SyreLio.Core.Base.Threading
{
    /// <summary>
    /// Sent by <see cref="QueuedWorker"/> when its loop has ended.
    /// </summary>
    public class QueuedWorkerEventArgs : EventArgs
    {
        public bool IsCompleted { get; set; }
    }
}
