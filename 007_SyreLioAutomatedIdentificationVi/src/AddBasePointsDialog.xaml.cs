using System.Windows;

namespace SyreLio.AutomatedIdentification.View
{
    /// <summary>
    /// Interaction logic for AddBasePointsDialog.xaml
    /// </summary>
    public partial class AddBasePointsDialog
    {
        /// <summary>
        /// The dialog's layout lives in its XAML; this class adds no behaviour beyond loading it.
        /// </summary>
        public AddBasePointsDialog()
        {
            InitializeComponent();
        }
    }
}
