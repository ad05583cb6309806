using System.Windows.Controls;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
    /// <summary>
    /// Static view class for the createEnvironment model dialog
    /// </summary>
    public static class CreateEnvironment
    {
        /// <summary>
        /// Shows the create environment dialog
        /// </summary>
        /// <param name="createEnvironmentVM">ViewModel of the createEnvironmentWindow</param>
        /// <returns>Returns true if the dialog was committed, false if it was closed with 'cancel' button.</returns>
        public static bool ShowDialog(CreateEnvironmentDialogViewModel createEnvironmentVM)
        {
            // The view model is handed to the window as DataContext, so the window's bindings and
            // the caller read the same model.
            var createEnvironmentWindow = new CreateEnvironmentDialog() { DataContext = createEnvironmentVM };

            VisualHelper.CenterInMainWindow(createEnvironmentWindow);
            // Blocks until the window closes; the window's own dialog result is ignored.
            createEnvironmentWindow.ShowDialog();
            // The result comes from Model.Commited, so it is only true if the dialog code set it
            // before closing.
            return createEnvironmentVM.Model.Commited;
        }
    }
}
