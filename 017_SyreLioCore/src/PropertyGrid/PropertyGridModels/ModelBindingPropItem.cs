/*
 * Ties a property grid item to one named property of an object that raises PropertyChanged, and
 * keeps both sides in step. Setting Model or PropertyName registers a weak listener again for that
 * property and reads the model's current value into the item through SetPropertyInfo. The model's
 * change notifications trigger that read again. Assigning Value writes the new value back into the
 * model through reflection. The _loading flag keeps the two directions apart, so a value read from
 * the model is not written back to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class ModelBindingPropItem<T> : PropItem<T>, IWeakEventListener
    {
        private PropertyInfo _propertyInfo;
        private bool _loading;

        private INotifyPropertyChanged _model = null;
        public INotifyPropertyChanged Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    // The listener is removed through Model while it still returns the old object,
                    // before _model is replaced.
                    if (_model != null)
                        PropertyChangedEventManager.RemoveListener(Model, this, PropertyName);

                    _model = value;

                    if (_model != null)
                        PropertyChangedEventManager.AddListener(Model, this, PropertyName);

                    SetPropertyInfo();
                }
            }
        }

        private string _propertyName = null;

        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
            set
            {
                if (_propertyName != value)
                {
                    if (Model != null)
                    {
                        // The listener moves from the old name to the new one before _propertyName
                        // changes, because removing it needs the old name.
                        PropertyChangedEventManager.RemoveListener(Model, this, _propertyName);
                        PropertyChangedEventManager.AddListener(Model, this, value);
                    }

                    _propertyName = value;
                    SetPropertyInfo();
                }
            }
        }

        public override T Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;

                // The write-back is skipped while SetPropertyInfo is loading the model's value, so
                // a value pulled from the model is not pushed straight back into it.
                if (!_loading)
                {
                    // Non-null values are converted to the model property's type; for example, a
                    // double 3.0 becomes int 3 for an int property. For a ListItemModel, its inner
                    // Value is written rather than the item itself.
                    if (value == null)
                        _propertyInfo.SetValue(Model, value, null);
                    else if (value is ListItemModel)
                        _propertyInfo.SetValue(Model, Convert.ChangeType((value as ListItemModel).Value, _propertyInfo.PropertyType), null);
                    else
                        _propertyInfo.SetValue(Model, Convert.ChangeType(value, _propertyInfo.PropertyType), null);
                }
            }
        }

        private void SetPropertyInfo()
        {
            if (Model != null && !string.IsNullOrEmpty(PropertyName))
            {
                _propertyInfo = Model.GetType().GetProperty(_propertyName);
                // Set around the SetValue calls, so any Value assignment they cause skips the
                // write-back.
                _loading = true;
                var modelVal = _propertyInfo.GetValue(Model, null);
                if (typeof(T) == typeof(ListItemModel))
                {
                    // Matches by string form, so a model value of 2 selects the entry whose Value
                    // prints as 2. With no match, the item's current value is left as it is.
                    var item = ValuesList.FirstOrDefault(x => x.Value.ToString() == modelVal.ToString());
                    if (item != null)
                        SetValue(item);
                }
                else
                {
                    SetValue(modelVal);
                }

                _loading = false;
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var args = e as PropertyChangedEventArgs;
            // Only notifications for the bound property name trigger a reload. The method returns
            // true for every notification it receives.
            if (args.PropertyName == this.PropertyName)
            {
                SetPropertyInfo();
            }

            return true;
        }
    }
}
