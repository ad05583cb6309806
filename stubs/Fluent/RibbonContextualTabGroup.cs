// Stand-in for Fluent.RibbonContextualTabGroup: a named, coloured group of ribbon tabs; its
// tabs follow its Visibility (see RibbonTabItem.Group).
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    public class RibbonContextualTabGroup : Control
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(string), typeof(RibbonContextualTabGroup), new PropertyMetadata(null));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
