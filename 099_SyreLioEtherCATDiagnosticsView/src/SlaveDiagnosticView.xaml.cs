namespace SyreLio.EtherCATDiagnostics.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SlaveDiagnosticView.xaml
    /// </summary>
    public partial class SlaveDiagnosticView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SlaveDiagnosticView" /> class.
        /// </summary>
        public SlaveDiagnosticView()
        {
            // Loads the XAML-defined layout of the slave diagnostic screen.
            this.InitializeComponent();
        }
    }
}
