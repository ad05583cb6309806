using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of ErrorMappingRibbonViewModel: the error mapping files, table, device, experiment and
    /// verification. Only loads the XAML; its resources hold the tab item under the view model's
    /// ViewKey.
    /// </summary>
    public partial class ErrorMappingRibbonView : UserControl
    {
        public ErrorMappingRibbonView()
        {
            InitializeComponent();
        }
    }
}
