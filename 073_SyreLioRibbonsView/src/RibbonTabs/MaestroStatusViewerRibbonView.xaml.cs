using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    public partial class MaestroStatusViewerRibbonView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the tools tab takes the group box out of the content control and
        /// gives it the tool's panel view model.
        /// </summary>
        public MaestroStatusViewerRibbonView()
        {
            InitializeComponent();
        }
    }
}
