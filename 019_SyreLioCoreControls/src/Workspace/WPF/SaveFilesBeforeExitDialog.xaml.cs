using System.Windows;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// Lists the unsaved files of a SaveFilesBeforeExitDialogVM. Save and Discard run their command
    /// and close with a true result; Cancel closes with a false one.
    /// </summary>
    public partial class SaveFilesBeforeExitDialog : Window
    {
        public SaveFilesBeforeExitDialog()
        {
            InitializeComponent();
        }
    }
}
