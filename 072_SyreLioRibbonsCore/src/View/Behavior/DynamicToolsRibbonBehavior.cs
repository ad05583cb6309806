#region Imports
using SyreLio.Ribbons.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Fluent;
using System.Windows.Data;

#endregion

namespace SyreLio.Ribbons.Core.View.Behavior
{
    /// <summary>
    /// Represent a behavior the must operate on a RibbonTab.
    /// </summary>
    public class DynamicToolsRibbonBehavior : Behavior<RibbonTabItem>
    {
        #region Dependency Properties

        /// <summary>
        /// Bound collection of tool view models. Each item becomes a RibbonGroupBox inside the
        /// associated tab.
        /// </summary>
        public static readonly DependencyProperty VisibilityToolsProperty =
            DependencyProperty.Register("VisibilityTools", typeof(ObservableCollection<DynamicToolVM>), typeof(DynamicToolsRibbonBehavior), new PropertyMetadata(null, VisibilityToolsChanged));

        #endregion

        #region public properties

        public ObservableCollection<DynamicToolVM> VisibilityTools
        {
            get { return (ObservableCollection<DynamicToolVM>)GetValue(VisibilityToolsProperty); }
            set { SetValue(VisibilityToolsProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// On a list swap, the old list's groups are removed before the new list's groups are
        /// added, then the reduce order is rebuilt once.
        /// </summary>
        static void VisibilityToolsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DynamicToolsRibbonBehavior sender = d as DynamicToolsRibbonBehavior;
            if (sender != null && e.NewValue != e.OldValue && sender.AssociatedObject != null)
            {
                ObservableCollection<DynamicToolVM> oldList = e.OldValue as ObservableCollection<DynamicToolVM>;
                if (oldList != null)
                {
                    oldList.CollectionChanged -= sender.toolsList_CollectionChanged;
                    foreach (DynamicToolVM dynamicToolVM in oldList)
                    {
                        sender.RemoveGroupBox(dynamicToolVM);
                    }
                }

                ObservableCollection<DynamicToolVM> newList = e.NewValue as ObservableCollection<DynamicToolVM>;
                if (newList != null)
                {
                    newList.CollectionChanged += sender.toolsList_CollectionChanged;
                    foreach (DynamicToolVM dynamicToolVM in newList)
                    {
                        sender.AddNewGroupBox(dynamicToolVM);
                    }
                }

                sender.RefreshReduceOrder();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            //register to collection changed event
            //Important: sometimes dynamic bindings are much more efficient than default bindings.
            //Thats why we want the control will bind to the behavior property 
            //and not to the associated object directly. Thats way we must register to Collection changed event.
            if (VisibilityTools != null)
            {
                // Covers a collection that was set before attaching. VisibilityToolsChanged
                // only subscribes while attached, so the list is subscribed once.
                VisibilityTools.CollectionChanged += toolsList_CollectionChanged;
                foreach (DynamicToolVM dynamicToolVM in VisibilityTools)
                {
                    AddNewGroupBox(dynamicToolVM);
                }
                RefreshReduceOrder();
            }

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (VisibilityTools != null)
            {
                VisibilityTools.CollectionChanged -= toolsList_CollectionChanged;
            }
        }

        void toolsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // If an item was added to the list
            if (e.NewItems != null)
            {
                //it fine to iterate over new items because collection contains only new items
                foreach (object newItem in e.NewItems)
                {
                    DynamicToolVM dynamicToolVM = newItem as DynamicToolVM;
                    if (dynamicToolVM != null)
                    {
                        AddNewGroupBox(dynamicToolVM);
                    }
                }
            }

            // If an item was removed from the list
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    DynamicToolVM dynamicToolVM = oldItem as DynamicToolVM;
                    // An item that is not a DynamicToolVM becomes null here and matches any group
                    // whose DataContext is null.
                    RemoveGroupBox(dynamicToolVM);
                }
            }

            RefreshReduceOrder();

        }

        void RemoveGroupBox(DynamicToolVM toolVm)
        {
            // Groups are matched by DataContext, so only the first group created for a given view
            // model is removed.
            RibbonGroupBox groupToRemove = AssociatedObject.Groups.FirstOrDefault(x => x.DataContext == toolVm);
            if (groupToRemove != null)
            {
                AssociatedObject.Groups.Remove(groupToRemove);
            }
        }

        void AddNewGroupBox(DynamicToolVM toolVm)
        {
            RibbonGroupBox groupBox = null;

            if (toolVm.ViewType != null)
            {
                //Create the the view.
                var view = (UserControl)Activator.CreateInstance(toolVm.ViewType);
                if (view != null)
                {
                    // The view is expected to wrap its RibbonGroupBox in a ContentControl. A view
                    // that does not throws NullReferenceException here.
                    ContentControl contentControl = view.Content as ContentControl;
                    groupBox = contentControl.Content as RibbonGroupBox;
                    // Detaches the group box from its parent so it can be added to the tab; an
                    // element can have only one logical parent.
                    contentControl.Content = null;
                }
            }

            if(groupBox == null)
                groupBox = new RibbonGroupBox();

            // The header is bound relative to the DataContext that is assigned just below, so it
            // reads ToolModel.DisplayName from the tool view model.
            Binding binding = new Binding("ToolModel.DisplayName");
            groupBox.SetBinding(RibbonGroupBox.HeaderProperty, binding);

            //assing the info from the view model
            groupBox.DataContext = toolVm;

            if ((toolVm.TargetSelection != null) && (toolVm.ShowTargetPanel))
            {
                groupBox.Items.Add(new TargetControl());
            }

            // The offset of one places tool groups after the tab's first group. For example, the
            // tool at index 0 goes to position 1. This requires the tab to already hold enough
            // groups for the index to be valid.
            int index = VisibilityTools.IndexOf(toolVm) + 1;
            AssociatedObject.Groups.Insert(index, groupBox);
            AssociatedObject.UpdateLayout();
        }

        void RefreshReduceOrder()
        {
            List<string> reduceOrder = new List<string>();
            foreach (RibbonGroupBox group in AssociatedObject.Groups)
            {
                // Unnamed groups never appear in the reduce order, so they are never collapsed.
                if (!string.IsNullOrEmpty(group.Name))
                {
                    //the keys for these values are the groupbox's names. All groupboxes have the same key.   
                    for (int i = 0; i < 3; i++)
                    {
                        reduceOrder.Add(group.Name);
                    }
                }
            }
            AssociatedObject.ReduceOrder = string.Join(",", reduceOrder);
        }
        #endregion
    }
}
