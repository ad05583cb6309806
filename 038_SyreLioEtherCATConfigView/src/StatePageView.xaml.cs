using System.Windows.Controls;

namespace SyreLio.EtherCATConfig.View
{
    /// <summary>
    /// Interaction logic for StatePageView.xaml
    /// </summary>
    public partial class StatePageView : UserControl
    {
        public StatePageView()
        {
            // Loads the XAML-declared controls; named elements are null before this call.
            InitializeComponent();
        }
    }
}
