using System.Windows;
using SyreLio.GMASEventLogger.ViewModel;

namespace SyreLio.View.Tools.EventLogger
{
    /// <summary>
    /// Interaction logic for EventFiltersDialog.xaml; its DataContext is a FilterDialogViewMode.
    /// </summary>
    public partial class EventFiltersDialog : Window
    {
        public EventFiltersDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the edited filters to the event receiver, which saves them, and closes.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((FilterDialogViewMode)DataContext).SaveCommand.Execute(null);
            DialogResult = true;
        }
    }
}
