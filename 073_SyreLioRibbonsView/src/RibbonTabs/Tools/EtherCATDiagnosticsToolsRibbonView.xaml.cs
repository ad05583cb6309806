using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs.Tools
{
    public partial class EtherCATDiagnosticsToolsRibbonView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the tools tab takes the group box out of the content control and
        /// gives it the tool's panel view model.
        /// </summary>
        public EtherCATDiagnosticsToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
