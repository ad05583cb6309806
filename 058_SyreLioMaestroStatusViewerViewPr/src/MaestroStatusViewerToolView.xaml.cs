using System.ComponentModel;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.MaestroStatusViewer.ViewModel;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;

namespace SyreLio.MaestroStatusViewer.View
{
    /// <summary>
    /// Interaction logic for MaestroStatusViewerToolView.xaml: the status viewer's tool view. Its
    /// DataContext is the tool model, which builds the status table's columns from its settings.
    /// </summary>
    public partial class MaestroStatusViewerToolView : UserControl, IToolView, IHelpService
    {
        private MaestroStatusViewerToolModel _toolModel;

        public MaestroStatusViewerToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    _toolModel.PropertyChanged -= ToolModel_PropertyChanged;
                }

                _toolModel = value as MaestroStatusViewerToolModel;
                DataContext = _toolModel;

                if (_toolModel != null)
                {
                    _toolModel.PropertyChanged += ToolModel_PropertyChanged;
                }
                UpdateColumns();
            }
        }

        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StatusCollectionColumns")
            {
                UpdateColumns();
            }
        }

        /// <summary>
        /// The table shows the columns the tool model holds now; a column belongs to one table at
        /// a time, so the ones shown before are taken off first.
        /// </summary>
        private void UpdateColumns()
        {
            statusGrid.Columns.Clear();
            if (_toolModel != null && _toolModel.StatusCollectionColumns != null)
            {
                foreach (DataGridColumn column in _toolModel.StatusCollectionColumns)
                {
                    statusGrid.Columns.Add(column);
                }
            }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
