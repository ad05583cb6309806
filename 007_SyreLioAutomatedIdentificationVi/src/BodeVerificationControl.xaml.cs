/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML-defined layout in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.Core.UI.WPF;

namespace SyreLio.AutomatedIdentification.View
{
    /// <summary>
    /// Interaction logic for BodeVerificationControl.xaml
    /// </summary>
    public partial class BodeVerificationControl : UserControl
    {
        public BodeVerificationControl()
        {
            InitializeComponent();
        }
    }
}
