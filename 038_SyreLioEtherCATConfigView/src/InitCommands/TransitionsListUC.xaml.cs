/*
 * WPF user control code-behind that only loads its XAML markup and adds no logic.
 */
namespace SyreLio.EtherCATConfig.View.InitCommands
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TransitionsListUC.xaml
    /// </summary>
    public partial class TransitionsListUC : UserControl
    {
        public TransitionsListUC()
        {
            this.InitializeComponent();
        }
    }
}
