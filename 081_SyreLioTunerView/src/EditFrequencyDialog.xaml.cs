using System.Windows;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for EditFrequencyDialog.xaml
    /// </summary>
    public partial class EditFrequencyDialog : Window
    {
        /// <summary>
        /// Opened by OpenFrequencyEditWindow in editing mode, which sets its DataContext and size.
        /// </summary>
        public EditFrequencyDialog()
        {
            InitializeComponent();
        }
    }
}
