namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for FoeActionControl.xaml
    /// </summary>
    public partial class FoeActionControl
    {
        public FoeActionControl()
        {
            InitializeComponent();
        }
    }
}
