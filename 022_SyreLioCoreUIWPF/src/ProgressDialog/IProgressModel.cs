namespace SyreLio.Core.UI.WPF.ProgressDialog
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Model that is shared between the progess dialog and the control
    /// </summary>
    internal interface IProgressModel
    {
        /// <summary>
        /// This will be throw after the progress is done
        /// </summary>
        event EventHandler EndEvent;

        /// <summary>
        /// Text naming the current stage of progress.
        /// </summary>
        string Stage { get; set; }

        /// <summary>
        /// Caption of the progress dialog.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Messages shown in the dialog; an observable collection so bound lists update as items
        /// are added.
        /// </summary>
        ObservableCollection<string> StatusList { get; }

        /// <summary>
        /// sets the range of the bar chart
        /// <param name="max">the higher value of the range</param>
        /// <param name="min">the lower value of the range</param>
        /// </summary>
        void SetRange(int min, int max);

        /// <summary>
        /// Sets the higher range of the bar chart
        /// <param name="max">the higher value of the range</param>
        /// </summary>
        void SetMaxRange(int max);

        /// <summary>
        /// Adds a message text to the eventlog, the separator is now after every message (maybe add the option to send if you want separator)
        /// <param name="message">the string that you want to send and add to the log</param>
        /// </summary>
        void AddMessage(string message);

        /// <summary>
        /// Adds a message marked as an error, separate from normal messages.
        /// </summary>
        void AddErrorMessage(string message);

        /// <summary>
        /// clears the log history
        /// </summary>
        void Clear();

        /// <summary>
        /// calls when the process is end successfully
        /// </summary>
        void SetEnd();
    }

    /// <summary>
    /// Kinds of status lines, each of which can be displayed differently.
    /// </summary>
    public enum StatusDescriptionType
    {
        /// <summary>
        /// Headline marks a section title, as opposed to ordinary text.
        /// </summary>
        Headline,
        Text,
        Error,
        Important,
        Done,

        /// <summary>
        /// Other names callers use for the same kinds. Error lines are logged as errors, Text lines
        /// at debug level, Headline and Done lines as information; Important marks warnings.
        /// </summary>
        None = Headline,
        OnlyStatusList = Headline,
        Info = Headline,
        MessageDisplay = Text,
        Action = Text,
        Debug = Text,
        Normal = Text,
        Process = Text,
        OnlyLog = Error,
        Failed = Error,
        Warning = Important,
        ClearMessageDisplay = Done,
        Message = Done,
        Result = Done,
        Succeeded = Done,
        Success = Done
    }
}
