namespace SyreLio.EtherCATConfig.View
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for EtherCATNetCompareView.xaml: the configured network beside the scanned
    /// one; its DataContext is the EtherCATNetCompareViewModel, and each accept button runs its
    /// command on the compare model, then closes the window with a true DialogResult.
    /// </summary>
    public partial class EtherCATNetCompareView : Window
    {
        public EtherCATNetCompareView()
        {
            this.InitializeComponent();
        }
    }
}
