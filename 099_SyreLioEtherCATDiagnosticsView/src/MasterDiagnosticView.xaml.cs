namespace SyreLio.EtherCATDiagnostics.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MasterDiagnosticView.xaml
    /// </summary>
    public partial class MasterDiagnosticView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterDiagnosticView" /> class.
        /// </summary>
        public MasterDiagnosticView()
        {
            // Loads the XAML-defined layout of the master diagnostic screen.
            this.InitializeComponent();
        }
    }
}
