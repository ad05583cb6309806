namespace SyreLio.View.Tools.ParameterExplorer.ColumnsList
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Represnets a view model of the parameters explorer columns list.
    /// </summary>
    public class ColumnsListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This field is kept in step with the subscriptions to it and its items, so change it only
        /// through Columns.
        /// </summary>
        private ObservableCollection<ColumnItem> columns;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsListViewModel"/> class.
        /// </summary>
        /// <param name="columns">
        /// A collection of items containing a header and a tooltip. 
        /// </param>
        public ColumnsListViewModel(ObservableCollection<ColumnItem> columns)
        {
            // This goes through the setter so items already in the collection get subscribed.
            this.Columns = columns;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsListViewModel"/>
        /// class.
        /// </summary>
        /// <param name="columns">
        /// A collection of items containing a header and a tooltip.
        /// </param>
        public ColumnsListViewModel(IList<ColumnItem> columns) : 
            this(new ObservableCollection<ColumnItem>(columns))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsListViewModel"/> class.
        /// </summary>
        public ColumnsListViewModel()
            : this(new ObservableCollection<ColumnItem>())
        {
        }

        /// <summary>
        /// An event raised when a column's show state changed.
        /// </summary>
        public event EventHandler<ColumnEventArgs> ChooseColumnsChanged;
        
        /// <summary>
        /// Notifies when a property was changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the collection of columns.
        /// </summary>
        public ObservableCollection<ColumnItem> Columns
        {
            get
            {
                return this.columns;
            }

            set
            {
                if (this.columns != null)
                {
                    // Detach from the old collection and its items first. Otherwise they would
                    // keep forwarding changes through this view model and hold a reference to it.
                    this.columns.CollectionChanged -= this.columns_CollectionChanged;
                    this.UnregisterEvent(this.columns);
                }

                this.columns = value;

                // A null value is accepted; Columns then returns null and no changes are
                // forwarded.
                if (this.columns != null)
                {
                    this.columns.CollectionChanged += this.columns_CollectionChanged;
                    this.RegisterEvent(this.columns);
                }

                // This is raised on every assignment, even when the same collection is set again.
                this.OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        /// Unregister events from the given collection.
        /// </summary>
        /// <param name="columns">
        /// A collection containing the items to unregister from.
        /// </param>
        private void UnregisterEvent(ObservableCollection<ColumnItem> columns)
        {
            foreach (ColumnItem item in columns)
            {
                // This removes one subscription per occurrence, matching RegisterEvent for
                // duplicates.
                item.ChooseColumnChanged -= this.item_ChooseColumnChanged;
            }
        }

        /// <summary>
        /// Registers events from the given collection.
        /// </summary>
        /// <param name="columns">
        /// A collection containing the items to register to.
        /// </param>
        private void RegisterEvent(ObservableCollection<ColumnItem> columns)
        {
            foreach (ColumnItem item in columns)
            {
                // An item listed twice is subscribed twice and forwards each change twice.
                item.ChooseColumnChanged += this.item_ChooseColumnChanged;
            }
        }
        
        /// <summary>
        /// An event handler which gets called when an element has been added or removed from
        /// the <see cref="Columns"/> collection.
        /// </summary>
        /// <param name="sender">The event sender. (<see cref="Columns"/> collection)</param>
        /// <param name="e">Information about the changed item or items.</param>
        private void columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unregisters the removed items
            if (e.OldItems != null)
            {
                // This is wrapped only to reuse UnregisterEvent, and OfType drops entries that are
                // not ColumnItem. A Replace fills both OldItems and NewItems, so both branches
                // run.
                this.UnregisterEvent(new ObservableCollection<ColumnItem>(e.OldItems.OfType<ColumnItem>()));
            }

            // Registers the added items
            if (e.NewItems != null)
            {
                this.RegisterEvent(new ObservableCollection<ColumnItem>(e.NewItems.OfType<ColumnItem>()));
            }
        }
        
        /// <summary>
        /// An event handler which gets called when an <see cref="Columns"/>'s element is changed.
        /// </summary>
        /// <param name="sender">
        /// The element which has been changed.
        /// </param>
        /// <param name="e">
        /// Information about the changes made to this element.
        /// </param>
        private void item_ChooseColumnChanged(object sender, ColumnEventArgs e)
        {
            // With no subscriber the change is dropped.
            if (this.ChooseColumnsChanged != null)
            {
                // The changed item, not this view model, is passed on as sender, with its
                // arguments unchanged.
                this.ChooseColumnsChanged(sender, e);
            }
        }        

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">
        /// Information regarding the changed property.
        /// </param>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
