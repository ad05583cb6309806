/*
 * Code-behind for a WPF user control whose constructor only loads the layout from its matching
 * XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.EtherCATConfig.View
{
    /// <summary>
    /// Interaction logic for SlaveModularDevicePageView.xaml
    /// </summary>
    public partial class SlaveModularDevicePageView : UserControl
    {
        public SlaveModularDevicePageView()
        {
            InitializeComponent();
        }

    }
}
