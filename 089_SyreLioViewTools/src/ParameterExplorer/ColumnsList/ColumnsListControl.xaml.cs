namespace SyreLio.View.Tools.ParameterExplorer.ColumnsList
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ColumnsListControl.xaml.
    /// </summary>
    public partial class ColumnsListControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsListControl"/> class.
        /// </summary>
        public ColumnsListControl()
        {
            // This loads the XAML and sets the columnsList field, which is null before this call.
            this.InitializeComponent();
        }
    }
}
