/*
 * Signature for queued worker events carrying QueuedWorkerEventArgs.
 */
namespace SyreLio.Core.Base.Threading
{
	public delegate void QueuedWorkerEventHandler(object sender, QueuedWorkerEventArgs e);
}
