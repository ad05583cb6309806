using System.Windows;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// Lists the targets of its DataContext with a check box each; OK closes it with a true result.
    /// </summary>
    public partial class SelectTargetsDialog : Window
    {
        public SelectTargetsDialog()
        {
            InitializeComponent();
        }
    }
}
