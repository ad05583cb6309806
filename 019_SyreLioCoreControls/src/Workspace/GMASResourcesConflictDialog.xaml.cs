/*
 * Shows the resources-conflict window, with its content supplied by the given view model.
 */
using SyreLio.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SyreLio.Core.Controls.Workspace
{
    /// <summary>
    /// Interaction logic for GMASResourcesConflictDialog.xaml
    /// </summary>
    public partial class GMASResourcesConflictDialog : Window
    {
        public GMASResourcesConflictDialog(GMASResourcesConflictViewModel viewModel)
        {
            InitializeComponent();

            // This is set after InitializeComponent, so the bindings declared in the XAML resolve
            // against this view model.
            DataContext = viewModel;
        }
    }
}
