/*
 * Keeps a list of property-grid items tied to one model object and reruns a set of handlers
 * whenever the model, the list or the handler set changes. Setting Model subscribes through
 * PropertyChangedEventManager, so each change to a model property reaches ReceiveWeakEvent and
 * reruns the handlers with that property's name. Setting PropertiesList subscribes to its
 * collection changes, so added items get the model pushed into them. Handlers run only once both
 * Model and PropertiesList are set, and CollectionChanged is raised when any handler reports that
 * it modified the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.ComponentModel;
using System.Collections.Specialized;

namespace SyreLio.Core.PropertyGrid
{
    public class PropertyGridVM : IWeakEventListener
    {
        public event System.EventHandler CollectionChanged;

        private ObservableCollection<IPropItem> _propertiesList;
        public ObservableCollection<IPropItem> PropertiesList
        {
            get { return _propertiesList; }
            set
            {
                // The old list is unsubscribed before the swap, so a replaced collection no longer
                // calls back into this instance.
                if (_propertiesList != value)
                {
                    if (_propertiesList != null)
                        _propertiesList.CollectionChanged -= PropertiesList_CollectionChanged;
                    _propertiesList = value;
                    if (_propertiesList != null)
                        _propertiesList.CollectionChanged += PropertiesList_CollectionChanged;
                    SetModelInPropertyList();
                }
            }
        }

        private INotifyPropertyChanged _model;
        public INotifyPropertyChanged Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    // The Model property still returns the old model at this point, so the
                    // listener is removed from the right object; the empty name listens to every
                    // property.
                    if (_model != null)
                        PropertyChangedEventManager.RemoveListener(Model, this, string.Empty);
                    _model = value;
                    if (_model != null)
                        PropertyChangedEventManager.AddListener(Model, this, string.Empty);
                    SetModelInPropertyList();
                }
            }
        }

        private List<IModelPropertyChangedHandler> _handlers = new List<IModelPropertyChangedHandler>();
        public List<IModelPropertyChangedHandler> Handlers
        {
            get { return _handlers; }
            set
            {
                if (_handlers != value)
                {
                  _handlers = value;
                  ExecuteHandlers(); }
            }
        }

        private void SetModelInPropertyList()
        {
            if (Model == null || PropertiesList == null)
                return;

            foreach (IPropItem prop in PropertiesList)
                SetModelInItem(prop);

            ExecuteHandlers();
        }

        private void ExecuteHandlers(string propertyName = null)
        {
            if (Model == null || PropertiesList == null)
                return;

            bool ChangePropertyList = false;

            foreach (var handler in Handlers)
            {
                bool DoesModify;
                handler.Execute(Model, PropertiesList, propertyName, out DoesModify);
                // Every handler runs even after one has reported a change; the flags are OR-ed so
                // a single CollectionChanged event covers the whole pass.
                ChangePropertyList = ChangePropertyList || DoesModify;
            }
            if (ChangePropertyList && CollectionChanged != null)
                CollectionChanged(this, System.EventArgs.Empty);
        }

        private void PropertiesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //if modelobj null return
            if (Model == null)
                return;
            // Only additions matter here: removals, moves and resets carry no new items and skip
            // the handlers.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (IPropItem prop in e.NewItems)
                    SetModelInItem(prop);

                ExecuteHandlers();
            }
        }

        private void SetModelInItem(IPropItem prop)
        {
            Type propType = prop.GetType();
            // Only items whose runtime type is a closed ModelBindingPropItem<T> get the model, set
            // by reflection through their Model property; other types, including subclasses of it,
            // are left alone.
            if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(ModelBindingPropItem<>))
                propType.GetProperty("Model").SetValue(prop, Model, null);
        }

        //CallBack on model proprties change
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            PropertyChangedEventArgs eventArgs = e as PropertyChangedEventArgs;
            ExecuteHandlers(eventArgs.PropertyName);
            return true;
        }
    }
}
