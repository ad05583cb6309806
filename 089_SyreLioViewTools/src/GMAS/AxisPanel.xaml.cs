/*
 * Loads the panel's XAML layout, then sets its display language from the current culture.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SyreLio.View.Tools.GMAS
{
    /// <summary>
    /// Interaction logic for AxisPanel.xaml
    /// </summary>
    public partial class AxisPanel : UserControl
    {
        public AxisPanel()
        {
            this.InitializeComponent();
            // Without this, WPF formats bound numbers and dates as en-US, whatever the user's
            // culture.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }
       
    }
}
