using System.Windows.Controls;

namespace SyreLio.View.Tools.GMAS
{
    /// <summary>
    ///     Interaction logic for GmasAxisMotionPanel.xaml
    /// </summary>
    public partial class GmasAxisMotionPanel : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML-defined layout; no other setup happens here.
        /// </summary>
        public GmasAxisMotionPanel()
        {
            InitializeComponent();
        }
    }
}
