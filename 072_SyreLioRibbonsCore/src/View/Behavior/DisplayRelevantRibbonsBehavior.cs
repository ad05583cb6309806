/*
 * Keeps the Fluent ribbon named "ribbon" inside the associated UserControl in step with the bound
 * VisibleRibbons collection of ribbon view models. When the collection is replaced or raises
 * CollectionChanged, each added view model gets its view built into the grid named "gridViews",
 * and the tab from that view's resources is handed to a RibbonTabBehavior. Removed view models
 * have their tabs taken out. The dictionary maps each created tab to its behavior so removal can
 * undo the view, the contextual group and the references. Tabs of singleton view models are only
 * shown or hidden through IsVisible.
 */
#region Imports
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Fluent;
using System.Collections;
using System.Linq;
using System;
using System.Windows.Interactivity;

using GalaSoft.MvvmLight.Command;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Core.UI.WPF.Utils;
#endregion


namespace SyreLio.Ribbons.Core.View.Behavior
{
    /// <summary>
    /// Class Name: DisplayRelevantRibbonsBehavior
    /// </summary>
    public class DisplayRelevantRibbonsBehavior : Behavior<UserControl>
    {
        #region Dependency Properties

        public ObservableCollection<RibbonViewModelBase> VisibleRibbons
        {
            get { return (ObservableCollection<RibbonViewModelBase>)GetValue(VisibleRibbonsProperty); }
            set { SetValue(VisibleRibbonsProperty, value); }
        }
        /// <summary>
        /// Defaults to null; every change goes through VisibleRibbonsListChanged.
        /// </summary>
        public static readonly DependencyProperty VisibleRibbonsProperty = DependencyProperty.Register("VisibleRibbons", typeof(ObservableCollection<RibbonViewModelBase>), typeof(DisplayRelevantRibbonsBehavior), new PropertyMetadata(null, VisibleRibbonsListChanged));


        #endregion

        #region Methods

        private static void VisibleRibbonsListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DisplayRelevantRibbonsBehavior sender = d as DisplayRelevantRibbonsBehavior;
            // This is a reference comparison, so assigning the same collection instance again does
            // nothing.
            if (sender != null && e.NewValue != e.OldValue)
            {
                ObservableCollection<RibbonViewModelBase> oldList = e.OldValue as ObservableCollection<RibbonViewModelBase>;
                if(oldList != null)
                {
                    // The handler is unhooked before the old tabs are removed, so later edits to
                    // the old list no longer reach this ribbon.
                    oldList.CollectionChanged -= sender.ribbons_CollectionChanged;

                    sender.HideIrrelevantTabs(oldList);
                }

                ObservableCollection<RibbonViewModelBase> newList = e.NewValue as ObservableCollection<RibbonViewModelBase>;
                if (newList != null)
                {
                    newList.CollectionChanged += sender.ribbons_CollectionChanged;

                    // Items already in the new list are added here because CollectionChanged only
                    // reports changes made after subscribing.
                    foreach (RibbonViewModelBase vm in newList)
                    {
                        sender.AddNewTab(vm);
                    }
                }
            }
        }

        /// <summary>
        /// For a Replace, both lists are set: the new items are added first, then the old items'
        /// tabs are removed.
        /// </summary>
        void ribbons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //If an item was added to the list
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    // An item that is not a RibbonViewModelBase becomes null, and AddNewTab
                    // ignores it.
                    AddNewTab(newItem as RibbonViewModelBase);
                }
            }

            //If an item was removed from the list
            if (e.OldItems != null)
            {
                HideIrrelevantTabs(e.OldItems);
            }
        }

        private void HideIrrelevantTabs(IList oldList)
        {
            // If no ribbon is found by name, nothing is removed.
            Ribbon ribbon = VisualUtils.FindVisualChildByName<Ribbon>(AssociatedObject, "ribbon");
            if (ribbon != null)
            {
                // The list is copied out first so RemoveTab can change ribbon.Tabs without
                // breaking this enumeration.
                List<RibbonTabItem> tabsToRemove = ribbon.Tabs.Where(tab => oldList.Contains(tab.DataContext)).ToList();
                foreach (var tab in tabsToRemove)
                {
                    RemoveTab(tab);
                }
            }
        }

        private void RemoveTab(RibbonTabItem item)
        {
            if (item != null && item.DataContext != null)
            {
                RibbonViewModelBase dataContext = item.DataContext as RibbonViewModelBase;
                // A singleton tab stays in the ribbon and is only hidden through its view model.
                if (dataContext != null && dataContext.IsSingletoneRibbon)
                {
                    dataContext.IsVisible = false;
                    return;
                }
                Grid grid = VisualUtils.FindVisualChildByName<Grid>(AssociatedObject, "gridViews");
                Ribbon ribbon = VisualUtils.FindVisualChildByName<Ribbon>(AssociatedObject, "ribbon");

                // Both the ribbon and the grid must be found, or the tab and its view stay in
                // place.
                if (ribbon != null && grid != null)
                {
                    item.DataContext = null;

                    ribbon.Tabs.Remove(item);

                    // The tab's contextual group is dropped along with the tab.
                    if (item.Group != null && ribbon.ContextualGroups.Contains(item.Group))
                    {
                        ribbon.ContextualGroups.Remove(item.Group);
                    }

                    grid.Children.Remove(dic[item].Control);

                    // The behavior's properties are cleared in this order on purpose. Clearing
                    // DataContext also nulls the tab's DataContext. Ribbon is nulled before Tab,
                    // so the Tab setter's DetachTabFromRibbon returns at once instead of touching
                    // the ribbon again.
                    dic[item].Control = null;
                    dic[item].DataContext = null;
                    dic[item].Ribbon = null;
                    dic[item].Tab = null;

                    dic.Remove(item);
                }   
            }
        }

        // Fields 
        Dictionary<RibbonTabItem, RibbonTabBehavior> dic = new Dictionary<RibbonTabItem, RibbonTabBehavior>();

        /// <summary>
        /// Add tab item and all her tabs
        /// </summary>
        /// <param name="vm">The view model of the ribbon to add</param>
        void AddNewTab(RibbonViewModelBase vm)
        {
            if (vm != null)
            {
                // IsVisible is set even for singleton ribbons that get no new view here.
                vm.IsVisible = true;
                if (vm.ViewType != null)
                {
                    // A view is built for non-singleton ribbons and for floating ones.
                    if (!vm.IsSingletoneRibbon || vm.IsFloatingRibbon)
                    {
                        //Create the the view.
                        UserControl control = (UserControl)Activator.CreateInstance(vm.ViewType);
                        if (control != null)
                        {
                            Grid grid = VisualUtils.FindVisualChildByName<Grid>(AssociatedObject, "gridViews");
                            //Add the view to the main view. (just so it can get the data from resources.
                            if (grid != null)
                                grid.Children.Add(control);
                            // The layout pass places the new control in the visual tree before its
                            // tab is read. The RibbonTabBehavior constructor then attaches the tab
                            // only if control.IsVisible.
                            AssociatedObject.UpdateLayout();
                            //find the tab in th view's resourcess
                            RibbonTabItem tab = control.Resources[vm.ViewKey] as RibbonTabItem;
                            // A view can supply its own behavior through the RibbonTabControl
                            // attached property. That behavior is reused instead of a new one
                            // being created.
                            RibbonTabBehavior ribbonTab = control.GetValue(View.AttachedProperties.RibbonTabControl.RibbonTabBehaviorProperty) as RibbonTabBehavior;
                            if (ribbonTab == null)
                            {
                                //create the behavior to do all the work
                                ribbonTab = new RibbonTabBehavior(control, tab, vm);
                            }

                            // Through the DataContext setter, this also sets the tab's
                            // DataContext, which matters when the behavior came from the attached
                            // property.
                            ribbonTab.DataContext = vm;

                            //save in dictionary for easy remove
                            dic.Add(tab, ribbonTab);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
