/*
 * Opens the upload parameters handling dialog modally, with the application's main window as its
 * owner through the Win32 handle.
 */
using SyreLio.Core.UI;
using SyreLio.UploadsAndDownloads.View.ParametersHandling;
using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace SyreLio.Workspace.Command
{
    public class UploadParametersHandlingDialogCommand : ICommand
    {
        /// <summary>
        /// Holds the most recently opened dialog; each Execute replaces it.
        /// </summary>
        private UploadHandlingParamsDialog dlg;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            dlg = new UploadHandlingParamsDialog();

            IntPtr handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            // The owner is set through the native handle instead of the WPF Owner property, tying
            // the dialog to the main window.
            WindowInteropHelper interopHelper = new WindowInteropHelper(dlg);

            interopHelper.Owner = handle;
            // This call blocks until the dialog closes.
            dlg.ShowDialog();
        }

        #endregion
    }
}
