namespace SyreLio.EtherCATDiagnostics.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SlaveStateView.xaml
    /// </summary>
    public partial class SlaveStateView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SlaveStateView" /> class.
        /// </summary>
        public SlaveStateView()
        {
            // Loads the XAML-defined layout of the slave state screen.
            this.InitializeComponent();
        }
    }
}
