// Stand-in for Fluent.RibbonTabItem: a plain TabItem showing its group boxes side by side. A tab
// that belongs to a contextual group is shown only while that group is visible.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fluent
{
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            "Group", typeof(RibbonContextualTabGroup), typeof(RibbonTabItem), new PropertyMetadata(null, OnGroupChanged));

        /// <summary>Comma-separated names of the group boxes, in the order they are to be reduced.</summary>
        public static readonly DependencyProperty ReduceOrderProperty = DependencyProperty.Register(
            "ReduceOrder", typeof(string), typeof(RibbonTabItem), new PropertyMetadata(null));

        public RibbonTabItem()
        {
            Groups = new ObservableCollection<RibbonGroupBox>();
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
            panel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            Content = new ItemsControl { ItemsSource = Groups, ItemsPanel = panel };
        }

        public ObservableCollection<RibbonGroupBox> Groups { get; private set; }

        public RibbonContextualTabGroup Group
        {
            get { return (RibbonContextualTabGroup)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public string ReduceOrder
        {
            get { return (string)GetValue(ReduceOrderProperty); }
            set { SetValue(ReduceOrderProperty, value); }
        }

        private static void OnGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tab = (RibbonTabItem)d;
            if (e.NewValue == null)
                BindingOperations.ClearBinding(tab, VisibilityProperty);
            else
                tab.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = e.NewValue });
        }
    }
}
