using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of EtherCATConfigurationRibbonViewModel: the EtherCAT master, the configuration file and
    /// the slaves' start-up commands and mapping templates. Only loads the XAML; its resources hold
    /// the tab item under the view model's ViewKey.
    /// </summary>
    public partial class EtherCATConfigurationRibbonView : UserControl
    {
        public EtherCATConfigurationRibbonView()
        {
            InitializeComponent();
        }
    }
}
