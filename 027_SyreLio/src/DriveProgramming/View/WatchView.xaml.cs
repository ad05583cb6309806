using System.Windows.Controls;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// The watch list below the program editor; DriveProgrammingView1 sets its WatchViewModel.
    /// </summary>
    public partial class WatchView : UserControl
    {
        public WatchView()
        {
            InitializeComponent();
        }
    }
}
