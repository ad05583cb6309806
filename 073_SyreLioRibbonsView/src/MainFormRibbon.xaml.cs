/*
 * WPF user control whose constructor only builds the content declared in its XAML.
 */
using SyreLio.Ribbons.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Ribbons.View
{
    /// <summary>
    /// Interaction logic for MainFormRibbon.xaml
    /// </summary>
    public partial class MainFormRibbon : UserControl
    {
        public MainFormRibbon()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
