/*
 * Hosts the tuner's extra buttons. The code-behind only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for TunerExtraButtons.xaml
    /// </summary>
    public partial class TunerExtraButtons : UserControl
    {
        public TunerExtraButtons()
        {
            InitializeComponent();
        }
    }
}
