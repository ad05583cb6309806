/*
 * Window editing a chart model through a view model, optionally given a height and width.
 */
using System.Windows;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    public partial class ChartEditor : Window
	{
        public ChartEditor(ChartEditorModel model)
		{
            InitializeComponent();
            DataContext = new ChartEditorViewModel(model);
		}

        public ChartEditor(ChartEditorModel model, double heigh,double width)
        {
            InitializeComponent();
            // Height and width are truncated to whole numbers, so 480.7 becomes 480.
            DataContext = new ChartEditorViewModel(model, (int)heigh, (int)width);
        }
    }
}
