namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// Asks the user a yes/no question from a worker thread, on the UI thread of the consumer.
    /// </summary>
    public interface IMessageModelConsumerCrossThread
    {
        /// <summary>
        /// Returns true when the user answers yes.
        /// </summary>
        bool ShowQuestionCrossThread(string question, string title);
    }
}
