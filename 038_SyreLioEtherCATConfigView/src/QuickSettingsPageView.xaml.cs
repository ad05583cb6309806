/*
 * Code-behind for a WPF user control that only loads its XAML layout, plus a struct holding one
 * static string.
 */
using SyreLio.Core;
using SyreLio.Core.PropertyGrid;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.EtherCATConfig.View
{
    public struct CheckBoxId
    {
        /// <summary>
        /// Being static, this is one value shared across the whole process rather than per struct
        /// instance; it starts null.
        /// </summary>
        public static string checkBoxId;
    }

    /// <summary>
    /// Interaction logic for QuickSettingsPageView.xaml
    /// </summary>
    public partial class QuickSettingsPageView : UserControl
    {
        public QuickSettingsPageView()
        {
            InitializeComponent();
        }
    }
}
