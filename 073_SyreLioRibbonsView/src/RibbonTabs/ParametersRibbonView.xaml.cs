using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of ParametersRibbonViewModel: uploads and downloads of the devices' parameters. Only
    /// loads the XAML; its resources hold the tab item under the view model's ViewKey.
    /// </summary>
    public partial class ParametersRibbonView : UserControl
    {
        public ParametersRibbonView()
        {
            InitializeComponent();
        }
    }
}
