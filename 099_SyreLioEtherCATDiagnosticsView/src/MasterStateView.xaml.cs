namespace SyreLio.EtherCATDiagnostics.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MasterStateView.xaml
    /// </summary>
    public partial class MasterStateView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterStateView" /> class.
        /// </summary>
        public MasterStateView()
        {
            // Loads the XAML-defined layout of the master state screen.
            this.InitializeComponent();
        }
    }
}
