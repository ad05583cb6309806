using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base.Errors;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.ErrorProcessing.ErrorMessageWindow;

namespace SyreLio.ErrorProcessing
{
    /// <summary>
    /// Sets error parameters and shows error window
    /// </summary>
    public class ErrorDispatchingService
    {
        #region Fields
        private static ErrorDispatchingService _instance;
        private static readonly ILog log = LogManager.GetLogger(typeof(ErrorDispatchingService)); 
        #endregion
        #region cons

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDispatchingService"/> class.
        /// </summary>
        private ErrorDispatchingService()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ErrorDispatchingService Instance
        {
            get { return GetInstance(); }
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns></returns>
        public static ErrorDispatchingService GetInstance()
        {
            // The lock makes sure threads calling at the same time all get one shared instance.
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new ErrorDispatchingService();
                }
            }
            return _instance;
        }

        /// <summary>
        /// Shows the drive command error window.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="error">The error.</param>
        public void ShowDriveCommandErrorMessage(string command, string error)
        {
            // command failed, tell user why
            if (string.IsNullOrEmpty(error))
            {
                // With no error text, the command name fills the details placeholder.
                ShowErrorMessage(MessageCategoryEnum.Communication, true, "CommandFailureNoError", command);
            }
            else
            {
                // With error text, the error text fills the details placeholder and the command
                // name is not shown.
                ShowErrorMessage(MessageCategoryEnum.Communication, true, "CommandFailureWithError", error);
            }
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        /// <param name="codeID">The code ID.</param>
        /// <param name="detailsParams">The details params.</param>
        public void ShowErrorMessage(MessageCategoryEnum category, bool isError, string codeID, params string[] detailsParams)
        {
            // Defaults to showing the window, never throwing.
            ShowErrorMessage(category, isError, codeID, false, detailsParams);
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        /// <param name="codeID">The code ID.</param>
        /// <param name="silentMode">if set to <c>true</c> [silent mode].</param>
        /// <param name="detailsParams">The details params.</param>
        /// <exception cref="SyreLio.Core.Base.Errors.EasException">
        /// Thrown in silent mode, carrying the details and resolution of the message.
        /// </exception>
        public void ShowErrorMessage(MessageCategoryEnum category, bool isError, string codeID, bool silentMode, params string[] detailsParams)
        {

            InternalErrorMessage ErrorMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(category, isError, codeID, detailsParams);
            // In silent mode no window is shown; the caller receives the details and resolution
            // texts as an exception instead.
            if (silentMode == true)
            {
                EasException e = new EasException();
                e.Details = ErrorMessage.DetailsMessage;
                e.Resolution = ErrorMessage.ResolutionMessage;
                throw e;
            }

            this.ShowErrorMessage(ErrorMessage, null);
            InternalErrorMessageFactory.Instance.ReturnErrorMessage(ErrorMessage);
        }   

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="deviceErrorMessage">The device error message.</param>
        public void ShowErrorMessage(DeviceErrorMessage deviceErrorMessage)
        {
            // special case for GMAS warnings - if user indicated to ignore them, we are out of
            // here
            if (deviceErrorMessage.IsError == false && deviceErrorMessage.DeviceFamilyType == DeviceFamilyType.GMAS &&
                EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IgnoreGMASWarnings == true)
            {
                // Skipped warnings are still marked closed and not an error, so callers see the
                // same outcome as a dismissed dialog.
                deviceErrorMessage.IsError = false;
                deviceErrorMessage.IsClose = true;
                return;
            }

            // Show must finish before CloseMessage reads ResetButtonPressed, which is only set
            // once the user closes the window.
            InternalErrorMessage ErrorMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(deviceErrorMessage);
            this.ShowErrorMessage(ErrorMessage, deviceErrorMessage);
            // save the Reset/No Reset state in the device message
            deviceErrorMessage.CloseMessage(ErrorMessage.ResetButtonPressed);
            // return the borrowed message
            InternalErrorMessageFactory.Instance.ReturnErrorMessage(ErrorMessage);
        }

        /// <summary>
        /// Shows a message that no device error stands behind.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowErrorMessage(InternalErrorMessage message)
        {
            this.ShowErrorMessage(message, null);
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="deviceErrorMessage">The device error message.</param>
        /// <param name="isInvoked">if set to <c>true</c> [is invoked].</param>
        public void ShowErrorMessage(InternalErrorMessage message, DeviceErrorMessage deviceErrorMessage, bool isInvoked = false)
        {
            // Invoke runs the window on the UI thread and blocks the calling thread until the
            // dialog closes, so callers may call this from worker threads and read results right
            // after it returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Callers that are already marshalled pass isInvoked as true to skip the stack
                // trace log.
                if (!isInvoked)
                {
                    // Logs the caller's stack with file and line info so a dialog can be traced
                    // back to its source.
                    log.Debug(new StackTrace(true));
                }
                ErrorMessageWindow.ErrorMessageWindow errorWIndow = new ErrorMessageWindow.ErrorMessageWindow(message);
                // center the message window in the main window
                VisualHelper.CenterInMainWindow(errorWIndow);
                // ShowDialog is modal, so the lines after it see the state the user left in the
                // message.
                errorWIndow.ShowDialog();
                // Device messages get the final error and close state copied back only after the
                // user has closed the window.
                if (deviceErrorMessage != null)
                {
                    // save error indication in the device error message
                    deviceErrorMessage.IsError = message.IsError;
                    deviceErrorMessage.IsClose = message.IsClose;
                }
            }));
        }

        /// <summary>
        /// Dumps the exception.
        /// </summary>
        /// <param name="ex">The exception to dump.</param>
        /// <returns>A string containing the dump of the exception</returns>
        public string DumpException(Exception ex)
        {
            StringBuilder exDump = new StringBuilder();

            // Walks the inner exception chain from outer to inner; a null exception gives an empty
            // string. An exception with one inner one yields two blocks, each with message,
            // separator lines and stack trace.
            while (ex != null)
            {
                exDump.AppendLine(ex.Message);
                exDump.AppendLine("StackTrace:");
                exDump.AppendLine("=======================================================");
                exDump.AppendLine(ex.StackTrace);
                exDump.AppendLine("=======================================================");
                // Moves one level inward, so the loop ends when the innermost exception has been
                // written.
                ex = ex.InnerException;
            }
            return exDump.ToString();
        } 

        #endregion

        #region Fields

        /// <summary>
        /// Static field initializers run before the first static member use, so syncRoot is set
        /// before GetInstance locks on it.
        /// </summary>
        private static object syncRoot = new Object();

        #endregion

        #region Internal Types

        private delegate void ShowErrorMessageDelegate(InternalErrorMessage message, DeviceErrorMessage deviceErrorMessage, bool isInvoked);

        #endregion

        #region Properties
        private Stack<InternalErrorMessage> messagePool = new Stack<InternalErrorMessage>();
        #endregion
    }
}
