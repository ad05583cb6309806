/*
 * Holds one entry of a property grid list: a display name, a wrapped value of any type, an
 * optional image, tooltip text and tag, and a checked flag. Changes to Value, DisplayName,
 * IsChecked and Tag raise PropertyChanged so bound views refresh. A user-driven IsChecked change
 * first calls ChangeListItemModelHandler, so an owner can react before the new state is stored.
 */
using System;
using System.ComponentModel;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class ListItemModel : ICloneable, INotifyPropertyChanged
    {
        private object _value;
        private string _displayName;

        public string Desc { get; set; }
        public object Value
        {
            get { return _value; }
            set
            {
                // Both operands are object, so this compares references: assigning a separately
                // boxed copy of an equal number still counts as a change and notifies.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public string Image { get; set; }

        public string ToolTipText { get; set; }

        /// <summary>
        /// True only when ToolTipText has at least one character; it is computed on read and raises
        /// no notification of its own.
        /// </summary>
        public bool ShowToolTip
        {
            get
            {
                return !string.IsNullOrEmpty(ToolTipText);
            }
            
        }

        public bool _isChecked = true;

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Subscribers to ChangeListItemModelHandler are called before _isChecked is
                // updated, so during that call IsChecked still returns the old state.
                if (value != IsChecked)
                {
                    ChangeValue(true);
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Sets the flag and notifies bindings without calling ChangeValue, so the change never
        /// reaches ChangeListItemModelHandler.
        /// </summary>
        public void SetChecked(bool value)
        {
            _isChecked = value;
            OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Shallow copy: Value, Tag and any subscribed handlers stay shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public event ChangeListItemModel ChangeListItemModelHandler;

        public void ChangeValue(bool isBoolValue)
        {
            if (ChangeListItemModelHandler != null)
            {
                ChangeListItemModelHandler(this, isBoolValue);
            }
        }

        public ListItemModel() { }

        private object _tag;

        public object Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }

        public void OnPropertyChanged(string propertyName)
        {
            var pc = PropertyChanged;
            if (pc!=null)
            {
                pc(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
