namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// A controller upload or download run as one operation (the controller's counterpart of
    /// IOperatable): Start tells whether it began, IsStarted whether one is running, and each
    /// event hands the current GMASOperationCallbackParams to the handler.
    /// </summary>
    public interface IGMASOperatable
    {
        void Cancel();

        bool Start();

        bool IsStarted();

        event GMASOperationCallback onStart;

        event GMASOperationCallback onFinish;

        event GMASOperationCallback onFailed;

        event GMASOperationCallback onProgress;
    }
}
