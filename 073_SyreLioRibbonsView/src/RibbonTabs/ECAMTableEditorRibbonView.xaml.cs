using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    public partial class ECAMTableEditorRibbonView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the tab's buttons act through its view model.
        /// </summary>
        public ECAMTableEditorRibbonView()
        {
            InitializeComponent();
        }
    }
}
