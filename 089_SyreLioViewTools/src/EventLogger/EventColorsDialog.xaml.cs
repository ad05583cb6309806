using System.Windows;

namespace SyreLio.View.Tools.EventLogger
{
    /// <summary>
    /// Interaction logic for EventColorsDialog.xaml; its DataContext is a ColorDialogViewModel,
    /// whose Save (the OK button's command) hands the edited colours to the event receiver.
    /// </summary>
    public partial class EventColorsDialog : Window
    {
        public EventColorsDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
