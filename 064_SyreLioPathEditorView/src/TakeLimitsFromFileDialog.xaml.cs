/*
 * Code-behind for a WPF dialog window whose constructor loads its XAML-defined layout.
 */
using System.Windows.Controls;
using System.Windows;
using SyreLio.PathEditor.ViewModel;
using SyreLio.PathEditor.Model;

namespace SyreLio.PathEditor.View
{
    /// <summary>
    /// Interaction logic for TakeLimitsFromFileDialog.xaml
    /// </summary>
    public partial class TakeLimitsFromFileDialog : Window
    {
        public TakeLimitsFromFileDialog()
        {
            // Builds the controls from the XAML, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
