using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for DriveMultiAxesMotionPanel.xaml: the drive multi-axes motion tool's view.
    /// Its DataContext is a DriveMultiAxesMotionToolViewModel, which lays out the columns when the
    /// tool is shown and holds the motion commands.
    /// </summary>
    public partial class DriveMultiAxesMotionPanel : UserControl, IToolView, IHelpService
    {
        public DriveMultiAxesMotionPanel()
        {
            InitializeComponent();
            DataContext = new DriveMultiAxesMotionToolViewModel();
        }

        public IToolModel ToolModel
        {
            get { return ((DriveMultiAxesMotionToolViewModel)DataContext).ToolModel; }
            set { ((DriveMultiAxesMotionToolViewModel)DataContext).ToolModel = value; }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
