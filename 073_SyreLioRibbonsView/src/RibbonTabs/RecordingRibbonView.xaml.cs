using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of RecordingRibbonViewModel: the recorder's target, recording, trigger, signals,
    /// configurations and presets. Only loads the XAML; its resources hold the tab item under the
    /// view model's ViewKey.
    /// </summary>
    public partial class RecordingRibbonView : UserControl
    {
        public RecordingRibbonView()
        {
            InitializeComponent();
        }
    }
}
