using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for StatusMonitorToolView.xaml: the drive status monitor's tool view. Its
    /// DataContext is a DriveStatusMonitorViewModel, which reads the rows' commands from their drives
    /// while the tool is active.
    /// </summary>
    public partial class StatusMonitorToolView : UserControl, IToolView, IHelpService
    {
        public StatusMonitorToolView()
        {
            InitializeComponent();
            DataContext = new DriveStatusMonitorViewModel();
        }

        /// <summary>
        /// A model of another type leaves the view model with none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return ((DriveStatusMonitorViewModel)DataContext).ToolModel; }
            set { ((DriveStatusMonitorViewModel)DataContext).ToolModel = value as StatusMonitorToolModel; }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
