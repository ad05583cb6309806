namespace SyreLio.Core.UI.WPF.ProgressDialog
{
    using System;

    /// <summary>
    /// Interface shared with the progress dialog.
    /// </summary>
    public interface IProgressAccessor
    {
        /// <summary>
        /// This will be throw after the progress is done
        /// </summary>
        event EventHandler EndEvent;

        /// <summary>
        /// Starts progress with an explicit range; the overload without arguments leaves the range
        /// unset.
        /// </summary>
        void Begin(int minimum, int maximum);
        void Begin();

        /// <summary>
        /// Patterns the dialog may match message text against to mark failure or success.
        /// </summary>
        string[] FailureMessagePatterns {get; set;}
        string[] SuccessMessagePatterns {get; set;}

        /// <summary>
        /// Sets the range of the progress bar chart.
        /// </summary>
        void SetRange(int minimum, int maximum);

        /// <summary>
        /// Adds a message text.
        /// The stage of progress with the form "Processing x from equation y" or "Step x out of y for...".
        /// </summary>
        void SetText(string text);

        /// <summary>
        /// Add an error message to the dialog
        /// </summary>
        /// <param name="text">The error text.</param>
        void SetError(string text);

        /// <summary>
        /// Step to a given value. This overrides the "Increment" function.
        /// </summary>
        void StepTo(int val);

        /// <summary>
        /// Increment the progress with given amount.
        /// </summary>
        void Increment(int val);

        /// <summary>
        /// Do an endless loop of one direction only. This will fill up the progress bar and then it will clear out.
        /// This is for when the progress is unknown but it's not done.
        /// </summary>
        void EndlessLoopIncrement();

        /// <summary>
        /// Makes sure that no error accurs when handling an error
        /// </summary>
        void BeforeHandleError();

        /// <summary>
        /// End the process and wrap up.
        /// </summary>
        void End();

        /// <summary>
        /// True if the user aborted.
        /// </summary>
        bool IsAborting { get; }
    }
}
