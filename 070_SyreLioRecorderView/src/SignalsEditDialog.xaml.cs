/*
 * Dialog editing a signals setup through its view model, optionally with a size.
 */
using System.Windows;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    public partial class SignalsEditDialog : Window
	{
        public SignalsEditDialog(SignalsSetupEditorModel model)
		{
            InitializeComponent();
            DataContext = new SignalsEditViewModel(model);
		}

        public SignalsEditDialog(SignalsSetupEditorModel model, double heigh,double width)
        {
            InitializeComponent();
            // Height and width are cut to integers, so 300.9 becomes 300.
            DataContext = new SignalsEditViewModel(model, (int)heigh,(int)width);
        }

	}
}
