/*
 * Hosts the recorder tool as a user control whose data context is a view model created at
 * construction. The tool model, the close-button flag, the viewer state and clearing are all
 * forwarded to that view model.
 */
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.View.Tools;
using SyreLio.Recorder.ViewModel;
using SyreLio.Tools.Model;

namespace SyreLio.Recorder.View
{
    public partial class RecorderViewExt : UserControl, IToolView, IHelpService, ISupportViewer
    {
        private RecorderViewModel _viewModel;

        private RecorderToolModel _toolModel;
        private string helpKey;

        public bool ShowCloseButton
        {
            get { return _viewModel.ShowCloseButton; }

            set { _viewModel.ShowCloseButton = value; }
        }

        public RecorderViewExt()
        {
            InitializeComponent();
            // The tool model is still null here, so the view model starts without one until the
            // setter below supplies it.
            _viewModel = new RecorderViewModel { ToolModel = ToolModel as RecorderToolModel };
            DataContext = _viewModel;
        }

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                // Assigning the same instance again is ignored, and any value that is not a
                // recorder tool model is stored as null.
                if (!ReferenceEquals(_toolModel, value))
                {
                    _toolModel = value as RecorderToolModel;
                    // Pushes the new model into the view model so bindings see it.
                    if (DataContext != null)
                    {
                        (DataContext as RecorderViewModel).ToolModel = _toolModel;
                    }
                }
            }
        }

        public void ClearViewer()
        {
            _viewModel.ClearViewer();
        }

        public bool IsInViewer
        {
            set
            {
                _viewModel.SetIsInViewer(value);
            }
        }

        public string HelpKey
        {
            get
            {
                // With no key of its own, the view uses the tool model's key.
                if (string.IsNullOrWhiteSpace(helpKey) && ToolModel != null) {
                    return ToolModel.HelpKey;
                }
                return helpKey;
            }
            set { helpKey = value; }
        }
    }
}
