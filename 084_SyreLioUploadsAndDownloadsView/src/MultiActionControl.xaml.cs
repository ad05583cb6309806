namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for MultiActionControl.xaml
    /// </summary>
    public partial class MultiActionControl
    {
        public MultiActionControl()
        {
            InitializeComponent();
        }
    }
}
