// Stand-in for Fluent.Ribbon: a plain TabControl whose tabs are the Tabs collection; it keeps the
// contextual tab groups in ContextualGroups.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    [ContentProperty("Tabs")]
    public class Ribbon : TabControl
    {
        public Ribbon()
        {
            Tabs = new ObservableCollection<RibbonTabItem>();
            ContextualGroups = new ObservableCollection<RibbonContextualTabGroup>();
            ItemsSource = Tabs;
        }

        public ObservableCollection<RibbonTabItem> Tabs { get; private set; }

        public ObservableCollection<RibbonContextualTabGroup> ContextualGroups { get; private set; }
    }
}
