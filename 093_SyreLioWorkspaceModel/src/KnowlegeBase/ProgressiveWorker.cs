using System;
using System.Threading;
using Common.Logging;
using SyreLio.Core.UI.WPF.ProgressDialog;

namespace SyreLio.Workspace.Model.KnowlegeBase
{
    /// <summary>
    /// Base of a job that runs on a background thread and reports its progress through
    /// ProgressAccessor (usually a progress dialog).
    /// </summary>
    public abstract class ProgressiveWorker
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ProgressiveWorker));

        /// <summary>
        /// Where the job reports its progress; must be set before Start.
        /// </summary>
        public IProgressAccessor ProgressAccessor { get; set; }

        /// <summary>
        /// Runs DoWork(data) on a background thread; an exception of the job ends the progress
        /// with its message as error.
        /// </summary>
        public Thread Start(object data)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    DoWork(data);
                }
                catch (Exception ex)
                {
                    log.Error("Background work failed", ex);
                    if (ProgressAccessor != null)
                    {
                        ProgressAccessor.SetError(ex.Message);
                        ProgressAccessor.End();
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// The job itself; it calls ProgressAccessor.Begin first and End last.
        /// </summary>
        protected abstract void DoWork(object data);
    }
}
