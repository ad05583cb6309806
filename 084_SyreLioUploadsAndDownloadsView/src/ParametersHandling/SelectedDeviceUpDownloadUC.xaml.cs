/*
 * Code-behind for a XAML control; its constructor only loads the markup, with no other logic.
 */
namespace SyreLio.UploadsAndDownloads.View.ParametersHandling
{
    /// <summary>
    /// Interaction logic for SelectedDeviceUpDownloadUC.xaml
    /// </summary>
    public partial class SelectedDeviceUpDownloadUC
    {
        public SelectedDeviceUpDownloadUC()
        {
            InitializeComponent();
        }
    }
}
