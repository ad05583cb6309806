using System.Windows.Controls;

namespace SyreLio.ErrorMapping.View.Experiment
{
    /// <summary>
    /// Interaction logic for ExperimentView.xaml: the error mapping tool's experiment tab, which
    /// shows the correction table's settings above the motion grid.
    /// </summary>
    public partial class ExperimentView : UserControl
    {
        public ExperimentView()
        {
            InitializeComponent();
        }
    }
}
