namespace SyreLio.EtherCATDiagnostics.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProcessImageView.xaml
    /// </summary>
    public partial class ProcessImageView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessImageView" /> class.
        /// </summary>
        public ProcessImageView()
        {
            // Loads the XAML-defined layout of the process image screen.
            this.InitializeComponent();
        }
    }
}
