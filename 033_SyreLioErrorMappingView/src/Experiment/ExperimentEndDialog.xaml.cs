using System.Windows;

namespace SyreLio.ErrorMapping.View.Experiment
{
    /// <summary>
    /// Interaction logic for ExperimentEndDialog.xaml: tells that the experiment ended; its
    /// cancel button closes it.
    /// </summary>
    public partial class ExperimentEndDialog : Window
    {
        public ExperimentEndDialog()
        {
            InitializeComponent();
        }
    }
}
