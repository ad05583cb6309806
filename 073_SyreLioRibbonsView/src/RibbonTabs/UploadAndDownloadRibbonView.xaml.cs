using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of UploadAndDownloadRibbonViewModel: user files, firmware and personality of the
    /// devices, and the workspace files. Only loads the XAML; its resources hold the tab item under
    /// the view model's ViewKey.
    /// </summary>
    public partial class UploadAndDownloadRibbonView : UserControl
    {
        public UploadAndDownloadRibbonView()
        {
            InitializeComponent();
        }
    }
}
