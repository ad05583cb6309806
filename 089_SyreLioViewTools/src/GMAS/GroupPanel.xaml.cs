/*
 * Builds the group panel from its XAML, then applies the current culture as its language.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SyreLio.View.Tools.GMAS
{
    /// <summary>
    /// Interaction logic for GroupPanel.xaml
    /// </summary>
    public partial class GroupPanel : UserControl
    {
        public GroupPanel()
        {
            this.InitializeComponent();
            // Set after InitializeComponent so it replaces any Language given in XAML; child
            // elements inherit it for formatting.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }
    }
}
