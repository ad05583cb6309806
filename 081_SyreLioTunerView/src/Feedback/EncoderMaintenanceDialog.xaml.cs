using System.Windows;

namespace SyreLio.Tuner.View.Feedback
{
    /// <summary>
    /// Interaction logic for EncoderMaintenanceDialog.xaml
    /// </summary>
    public partial class EncoderMaintenanceDialog : Window
    {
        /// <summary>
        /// Opened by OpenEncoderMaintenanceBehavior, which sets its DataContext to an EncoderMaintenanceDialogVM.
        /// </summary>
        public EncoderMaintenanceDialog()
        {
            InitializeComponent();
        }
    }
}
