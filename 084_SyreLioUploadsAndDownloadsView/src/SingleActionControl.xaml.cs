/*
 * Code-behind for a XAML control whose single step is loading its markup at construction.
 */
namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for SingleActionControl.xaml
    /// </summary>
    public partial class SingleActionControl
    {
        public SingleActionControl()
        {
            InitializeComponent();
        }
    }


}
