using System.Windows.Controls;

namespace SyreLio.GmasConfigurator.View
{
    /// <summary>
    /// View of the configurator's axis feedback page; its DataContext is the AxisFeedbackPageVM.
    /// </summary>
    public partial class AxisFeedbackPageView : UserControl
    {
        public AxisFeedbackPageView()
        {
            InitializeComponent();
        }
    }
}
