namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
    /// <summary>
    /// Interaction logic for CreateEnvironmentDialog.xaml
    /// </summary>
    public partial class CreateEnvironmentDialog
    {
        public CreateEnvironmentDialog()
        {
            // Loads the XAML markup; without it, the SelectLocation_Dialog field stays null.
            InitializeComponent();
        }
    }
}
