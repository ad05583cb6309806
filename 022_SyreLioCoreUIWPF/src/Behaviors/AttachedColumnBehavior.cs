/*
 * Generates DataGrid columns from a bindable collection of header objects and keeps them in step
 * with it. Each header becomes a CustomBoundColumn built from the behavior's templates and placed
 * after InsertColumnsFromIndex. Each row in ItemsSource must implement IDynamicValues, and it gets
 * a DoubleValue stored under that header in its Values dictionary. Collection events add, remove
 * or re-sync columns, Loaded re-syncs and subscribes, and Unloaded and detaching unsubscribe.
 * Rebuilds and resets choose which columns to drop from CustomBoundColumn instances only, so other
 * columns declared on the grid stay.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
    public class AttachedColumnBehavior : Behavior<DataGrid>
    {
        #region Dependency Properties

        /// <summary>
        /// Each element serves as a column Header and as the key into every row's Values
        /// dictionary. The property callback and Loaded only act when the collection implements
        /// INotifyCollectionChanged.
        /// </summary>
        public static readonly DependencyProperty HeadersCollectionProperty =
            DependencyProperty.Register("HeadersCollection", typeof(IEnumerable), typeof(AttachedColumnBehavior),
            new UIPropertyMetadata(null, OnHeadersCollectionPropertyChanged));

        public IEnumerable HeadersCollection
        {
            get { return (IEnumerable)GetValue(HeadersCollectionProperty); }
            set { SetValue(HeadersCollectionProperty, value); }
        }


        /// <summary>
        /// Like CellTemplate and CellEditingTemplate, this is read only when a column is created,
        /// so a later change leaves existing generated columns as they were.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(AttachedColumnBehavior), new UIPropertyMetadata(null));

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        #region CellTemplate

        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(AttachedColumnBehavior), new UIPropertyMetadata(null));

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        #endregion CellTemplate

        #region CellEditingTemplate

        public static readonly DependencyProperty CellEditingTemplateProperty =
            DependencyProperty.Register("CellEditingTemplate", typeof(DataTemplate), typeof(AttachedColumnBehavior), new UIPropertyMetadata(null));

        public DataTemplate CellEditingTemplate
        {
            get { return (DataTemplate)GetValue(CellEditingTemplateProperty); }
            set { SetValue(CellEditingTemplateProperty, value); }
        }

        #endregion CellEditingTemplate

        /// <summary>
        /// Headers at position n in the collection land at this index plus n, so columns before it
        /// stay in front.
        /// </summary>
        public static readonly DependencyProperty InsertColumnsFromIndexProperty =
          DependencyProperty.Register("InsertColumnsFromIndex", typeof(int), typeof(AttachedColumnBehavior), new UIPropertyMetadata(0));

        public int InsertColumnsFromIndex
        {
            get { return (int)GetValue(InsertColumnsFromIndexProperty); }
            set { SetValue(InsertColumnsFromIndexProperty, value); }
        }

        /// <summary>
        /// Handed to each new column and used to seed the row entry for a new header.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(double?), typeof(AttachedColumnBehavior), new PropertyMetadata(null));

        public double? DefaultValue
        {
            get { return (double?)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        #endregion Dependency Properties

        #region protected

        /// <summary>
        /// Subscribing to the header collection waits for Loaded, which also syncs with whatever
        /// was bound before the grid existed.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        /// <summary>
        /// Dropping the collection handler stops the collection's event from keeping this behavior
        /// reachable.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;

            var collection = HeadersCollection as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= HeadersCollection_CollectionChanged;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Before attachment there is no grid, so it returns early and Loaded does the work later.
        /// Otherwise it moves the handler to the new collection, discards all generated columns and
        /// builds a fresh set.
        /// </summary>
        private static void OnHeadersCollectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as AttachedColumnBehavior;
            var dataGrid = behavior.AssociatedObject;
            if (dataGrid == null) return;
            var oldHeadersCollection = e.OldValue as INotifyCollectionChanged;
            if (oldHeadersCollection != null)
            {
                oldHeadersCollection.CollectionChanged -= behavior.HeadersCollection_CollectionChanged;
            }
            var newHeadersCollection = e.NewValue as INotifyCollectionChanged;
            if (newHeadersCollection != null)
            {
                // Removing before adding leaves exactly one subscription even if Loaded already
                // subscribed to this collection.
                newHeadersCollection.CollectionChanged -= behavior.HeadersCollection_CollectionChanged;
                newHeadersCollection.CollectionChanged += behavior.HeadersCollection_CollectionChanged;

                //Remove old columns.
                RemoveAllColumns(dataGrid, behavior);

                //Add new columns.
                AddColumns(dataGrid, behavior.HeadersCollection, behavior, 0);
            }
        }

        /// <summary>
        /// Remove drops the removed headers' columns and row values, Add inserts at the collection
        /// position, and Reset re-syncs against the whole collection. Replace and Move leave the
        /// columns unchanged.
        /// </summary>
        private void HeadersCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var behavior = this;
            var dataGrid = behavior.AssociatedObject;
            if (dataGrid == null) return;
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                RemoveColumns(dataGrid, e.OldItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ResetColumnsKeepValues(dataGrid, HeadersCollection, behavior);
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddColumns(dataGrid, e.NewItems, behavior, e.NewStartingIndex);
            }
        }

        /// <summary>
        /// Adding and moving come first and pruning second, so kept headers retain their row
        /// values. This works because AddColumns only fills in missing keys.
        /// </summary>
        private static void ResetColumnsKeepValues(DataGrid dataGrid, IEnumerable headers, AttachedColumnBehavior behavior)
        {
            AddColumns(dataGrid, headers, behavior, 0);
            RemoveUnUsedColumns(dataGrid, headers);
        }

        /// <summary>
        /// A header without a column gets a new column inserted at the running index, and an
        /// existing one only gets its DisplayIndex set. For example, with InsertColumnsFromIndex 2,
        /// an Add at NewStartingIndex 1 carrying two headers fills indexes 3 and 4.
        /// </summary>
        private static void AddColumns(DataGrid dataGrid, IEnumerable headers, AttachedColumnBehavior behavior, int newStartingIndex)
        {
            var insertColumnIndex = behavior.InsertColumnsFromIndex + newStartingIndex;
            foreach (var header in headers)
            {
                // The == on object-typed values compares references, so a header matches only the
                // very object its column was created with.
                DataGridColumn column = dataGrid.Columns.FirstOrDefault(_column => _column.Header == header);
                if (column == null)
                {
                    var newColumn = new CustomBoundColumn()
                    {
                        Header = header,
                        HeaderTemplate = behavior.HeaderTemplate,
                        CellTemplate = behavior.CellTemplate,
                        CellEditingTemplate = behavior.CellEditingTemplate,
                        DefaultValue = behavior.DefaultValue,
                        MinWidth = 50,
                        MaxWidth = 150
                    };
                    //Insert the new column from behavior.InsertColumnsFromIndex position.
                    dataGrid.Columns.Insert(insertColumnIndex, newColumn);

                    //Update the DynamicObject, so we can do binding.
                    if (dataGrid.ItemsSource != null)
                    {
                        // The cast throws InvalidCastException for a row that is not
                        // IDynamicValues. Existing keys are kept, so values survive a column being
                        // recreated.
                        foreach (IDynamicValues dynamicObject in dataGrid.ItemsSource)
                        {
                            if (!dynamicObject.Values.ContainsKey(header))
                            {
                                dynamicObject.Values[header] = new DoubleValue(behavior.DefaultValue);
                            }
                        }
                    }
                }
                else
                {
                    //Move the existing column only.
                    column.DisplayIndex = insertColumnIndex;
                }
                // Advances for moved columns too, so each header takes the slot right after the
                // previous one.
                insertColumnIndex++;
            }
        }

        /// <summary>
        /// For each header, deletes that key from every row and then removes the column whose
        /// Header is the same object.
        /// </summary>
        private static void RemoveColumns(DataGrid dataGrid, IEnumerable headers)
        {
            foreach (var header in headers)
            {
                var column = dataGrid.Columns.FirstOrDefault(x => x.Header == header);
                if (column != null && dataGrid.ItemsSource != null)
                {
                    foreach (IDynamicValues dynamicObject in dataGrid.ItemsSource)
                    {
                        if (dynamicObject.Values.ContainsKey(header))
                        {
                            dynamicObject.Values.Remove(header);
                        }
                    }
                    dataGrid.Columns.Remove(column);
                }
            }
        }

        /// <summary>
        /// The ToList snapshot is needed because removing from Columns while enumerating it would
        /// throw; row values are left in place.
        /// </summary>
        private static void RemoveAllColumns(DataGrid dataGrid, AttachedColumnBehavior behavior)
        {
            //Remove old columns.
            foreach (var column in dataGrid.Columns.OfType<CustomBoundColumn>().ToList())
            {
                dataGrid.Columns.Remove(column);
            }
        }

        /// <summary>
        /// For example, with A, B, C shown and the collection now B, D, the list after AddColumns
        /// is A, B, C, D. It loses B and D, so A and C are removed.
        /// </summary>
        private static void RemoveUnUsedColumns(DataGrid dataGrid, IEnumerable headers)
        {
            var headersToRemove = dataGrid.Columns.OfType<CustomBoundColumn>().Select(x => x.Header).ToList();

            //Notice: we remove headers, that we want to add later on.
            foreach (var header in headers)
            {
                object headerToRemove = headersToRemove.FirstOrDefault(h => h == header);
                if (headerToRemove != null)
                {
                    headersToRemove.Remove(headerToRemove);
                }
            }
            //The list contains all the extra columns from the old collection.
            RemoveColumns(dataGrid, headersToRemove);
        }

        /// <summary>
        /// Changes made while unloaded were not observed, so each load re-syncs before subscribing.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            var collection = HeadersCollection as INotifyCollectionChanged;
            if (collection != null)
            {
                ResetColumnsKeepValues(this.AssociatedObject, HeadersCollection, this);
                collection.CollectionChanged -= HeadersCollection_CollectionChanged;
                collection.CollectionChanged += HeadersCollection_CollectionChanged;
            }
        }

        /// <summary>
        /// Loaded re-syncs and subscribes again when the grid returns to the visual tree.
        /// </summary>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            var collection = HeadersCollection as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= HeadersCollection_CollectionChanged;
            }
        }

        #endregion
    }
}
