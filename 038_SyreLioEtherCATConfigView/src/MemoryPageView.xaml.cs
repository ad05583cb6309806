namespace SyreLio.EtherCATConfig.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MemoryPageView.xaml
    /// </summary>
    public partial class MemoryPageView : UserControl
    {
        public MemoryPageView()
        {
            this.InitializeComponent();
        }
    }
}
