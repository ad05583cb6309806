/*
 * Code-behind for a WPF user control whose only code builds the layout declared in its XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.AutomatedIdentification.ViewModel;

namespace SyreLio.AutomatedIdentification.View
{
    /// <summary>
    /// Interaction logic for FastIdentificationControl.xaml
    /// </summary>
    public partial class FastIdentificationControl : UserControl
    {
        #region Ctor

        public FastIdentificationControl()
        {
            InitializeComponent();
        }
        #endregion

    }
}
