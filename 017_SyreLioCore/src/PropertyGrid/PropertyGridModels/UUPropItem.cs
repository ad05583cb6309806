/*
 * A numeric property item carrying unit settings: whether DS402 units are used, their factor, a
 * selected display unit and a display factor. Each of these setters raises a change notification
 * only when the new value differs from the stored one. Items whose underlying type is int or uint
 * report Double as their value type.
 */
using System;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class UUPropItem<T> : PropItem<T>
    {
        private bool _useDS402Units;
        public bool UseDS402Units
        {
            get { return _useDS402Units; }
            set
            {
                // Skips the notification when the value is unchanged, so setting the same flag
                // twice raises only one event.
                if (_useDS402Units != value)
                {
                    _useDS402Units = value;
                    OnPropertyChanged("UseDS402Units");
                }
            }
        }

        private double _dS402UnitsFactor;
        public double DS402UnitsFactor
        {
            get { return _dS402UnitsFactor; }
            set
            {
                if (_dS402UnitsFactor != value)
                {
                    _dS402UnitsFactor = value;
                    OnPropertyChanged("DS402UnitsFactor");
                }
            }
        }

        private Enum _selectedDisplayUnits;
        public Enum SelectedDisplayUnits
        {
            get { return _selectedDisplayUnits; }
            set
            {
                if (_selectedDisplayUnits != value)
                {
                    _selectedDisplayUnits = value;
                    OnPropertyChanged("SelectedDisplayUnits");
                }
            }
        }

        private double _displayUnitsFactor;
        public double DisplayUnitsFactor
        {
            get { return _displayUnitsFactor; }
            set
            {
                if (_displayUnitsFactor != value)
                {
                    _displayUnitsFactor = value;
                    OnPropertyChanged("DisplayUnitsFactor");
                }
            }
        }

        public bool OriginalTypeInt
        {
            // True only for int and uint; other integer types such as long are not included.
            get { return (typeof(T) == typeof(int) || typeof(T) == typeof(uint)); }
        }

        public override string ValueType
        {
            get
            {
                // Integer-typed items present as Double; a UUPropItem<int> reports "Double"
                // instead of the base item's value type.
                if (OriginalTypeInt) return typeof(Double).Name;
                return base.ValueType;
            }
        }

        public UUPropItem()
        {
            // Every instance starts with the UUNumber kind, set here before any caller can change
            // Type.
            this.Type = EPropertyType.UUNumber;
        }

    }
}
