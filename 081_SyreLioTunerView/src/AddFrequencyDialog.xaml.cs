using System.Windows;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for AddFrequencyDialog.xaml
    /// </summary>
    public partial class AddFrequencyDialog : Window
    {
        /// <summary>
        /// Opened by OpenFrequencyEditWindow in adding mode, which sets its DataContext and size.
        /// </summary>
        public AddFrequencyDialog()
        {
            InitializeComponent();
        }
    }
}
