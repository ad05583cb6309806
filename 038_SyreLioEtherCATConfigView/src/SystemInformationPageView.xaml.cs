/*
 * Code-behind for a WPF user control whose constructor only loads the layout from its matching
 * XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.EtherCATConfig.View
{
    /// <summary>
    /// Interaction logic for SystemInformationPageView.xaml
    /// </summary>
    public partial class SystemInformationPageView : UserControl
    {
        public SystemInformationPageView()
        {
            InitializeComponent();
        }
    }
}
