/*
 * Ties one RibbonTabItem to the visibility of a UserControl. While the control is visible, its tab
 * sits in a Fluent Ribbon's Tabs; when the control becomes hidden, the tab is taken out. The
 * ribbon is either passed in or found by walking the control's visual ancestors. On attach, the
 * tab gets the view model as DataContext. Non-floating view models with a TabGroup also join a
 * contextual group matched by header text; the group is created on first use with a translucent
 * brush and bindings. Setting Tab or DataContext later updates the ribbon and the tab's
 * DataContext.
 */
using SyreLio.Core.UI.WPF.Converters;
using SyreLio.Ribbons.Core.ViewModel;
using Fluent;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SyreLio.Ribbons.Core.View.Behavior
{
    /// <summary>
    /// Class Name: RibbonTabBehavior. 
    /// Purpose: This class represent an additional control to a UserControl.
    ///          The behavior goal is to controll the attachments of the RibbonTab in relation of the user control visibility.
    ///          This class obeys to the Attached Behavior Pattern.
    /// </summary>
    public class RibbonTabBehavior
    {
        // Fields
        RibbonTabItem tab;
        RibbonViewModelBase dataContext;

        /// <summary>
        /// The handler is hooked first. A control that is already visible is attached now, because
        /// IsVisibleChanged fires only on a later change.
        /// </summary>
        public RibbonTabBehavior(UserControl control, RibbonTabItem tab, RibbonViewModelBase dataContext)
        {
            this.tab = tab;
            Control = control;
            this.dataContext = dataContext;

            control.IsVisibleChanged += ControlVisibilityChanged;
            if (control.IsVisible)
            {
                AttachTabToRibbon();
            }
        }

        /// <summary>
        /// Same as the other constructor, but with a known ribbon, so GetRibbon is skipped on
        /// attach.
        /// </summary>
        public RibbonTabBehavior(UserControl control, RibbonTabItem tab, RibbonViewModelBase dataContext, Ribbon ribbon)
        {
            this.tab = tab;
            Control = control;
            this.dataContext = dataContext;
            Ribbon = ribbon;
            control.IsVisibleChanged += ControlVisibilityChanged;
            if (control.IsVisible)
            {
                AttachTabToRibbon();
            }
        }

        // Event handlers

        void ControlVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Once Tab or Control has been cleared, visibility changes are ignored.
            if ((Tab == null) || (Control == null))
                return;

            if ((bool)e.NewValue)
                AttachTabToRibbon();
            else
                DetachTabFromRibbon();
        }

        /// <summary>
        /// Attach tab item to ribbon control, and set her visibility  
        /// </summary>
        void AttachTabToRibbon()
        {
            // Any exception during attach is caught and dropped, so callers get no signal.
            try
            {
                // The ribbon is looked up lazily. If none is found, the tab is not added now, and
                // the lookup is tried again on the next attach.
                if (Ribbon == null)
                    GetRibbon();
                if (Ribbon == null)
                    return;
                Tab.DataContext = DataContext;
                Ribbon.Tabs.Add(Tab);
                // Floating ribbons never join a contextual group.
                if (DataContext.TabGroup != null && !DataContext.IsFloatingRibbon)
                {
                    InitGroup();
                }
            }
            catch (Exception)
            {
            }
        }

        void InitGroup()
        {

            TabGroupModel groupDetails = DataContext.TabGroup;
            RibbonContextualTabGroup tabGroup = Ribbon.ContextualGroups.FirstOrDefault(contextualGroup => contextualGroup.Header == groupDetails.TabGroupText);

            if (tabGroup == null)
            {
                //If the group doesn't exist create it 
                Brush groupOpacityColor = new SolidColorBrush(Color.FromArgb(150, groupDetails.TabGroupColor.R, groupDetails.TabGroupColor.G, groupDetails.TabGroupColor.B));
                tabGroup = new RibbonContextualTabGroup
                {
                    Background = groupOpacityColor,
                    BorderBrush = groupOpacityColor
                };

                // The group's Visibility follows the view model's IsVisible through the converter.
                var isVisibleBinding = new Binding("IsVisible")
                {
                    Converter = new BoolToVisibilityConverter(),
                    Source = DataContext
                };
                // The visibility of the group should it automatically 
                // bind to the boolean Tab Visiblilty property in the RibbonViewModelBase
                tabGroup.SetBinding(UIElement.VisibilityProperty, isVisibleBinding);

                Binding headerBinding = new Binding("TabGroup.TabGroupText");
                headerBinding.Source = DataContext;
                tabGroup.SetBinding(RibbonContextualTabGroup.HeaderProperty, headerBinding);
                Ribbon.ContextualGroups.Add(tabGroup);
            }

            Tab.Group = tabGroup;
        }

        /// <summary>
        /// At each ancestor level, the direct children are scanned for a Ribbon. This finds a
        /// ribbon that is a sibling of the control or of any ancestor; the nearest level wins, then
        /// the lowest child index. For example, if the control's parent Grid also holds a Ribbon,
        /// that ribbon is found on the first pass.
        /// </summary>
        void GetRibbon()
        {
            DependencyObject ancestor = VisualTreeHelper.GetParent(Control);
            // Reset so the loop searches even if a ribbon was set before.
            Ribbon = null;
            while (ancestor != null && Ribbon == null)
            {
                int count = VisualTreeHelper.GetChildrenCount(ancestor);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(ancestor, i);
                    if (child is Ribbon)
                    {
                        Ribbon = child as Ribbon;
                        break;
                    }
                }

                ancestor = VisualTreeHelper.GetParent(ancestor);
            }
        }

        void DetachTabFromRibbon()
        {
            if ((Ribbon == null) || (Tab == null))
                return;
            Ribbon.Tabs.Remove(Tab);
        }

        // Properties

        public RibbonTabItem Tab
        {
            get { return tab; }
            set
            {
                // The old tab is removed from the ribbon before the replacement is stored. A
                // non-null new tab is attached whether or not the control is visible.
                if (tab != null)
                    DetachTabFromRibbon();

                tab = value;

                if (tab != null)
                    AttachTabToRibbon();
            }
        }

        public RibbonViewModelBase DataContext
        {
            get { return dataContext; }
            set
            {
                dataContext = value;
                if (Tab != null)
                    Tab.DataContext = value;
            }
        }

        public UserControl Control { get; set; }
        public Ribbon Ribbon { get; set; }
    }
}
