/*
 * Models one row of a property grid: a typed value of T with display text, validation limits,
 * formatting options and an optional list of ListItemModel choices. The Value setter is the hub.
 * It decides whether an assignment is a change at all, stores it and refreshes enum choices for
 * enum-array values. It then raises ValueChangedEvent, PropItemModelValueChangedEvent only for
 * user-driven changes, and PropertyChanged. The UndoRedoMode and FromHandler flags let callers set
 * Value without it counting as a user change. SetValue and GetValue convert between untyped
 * callers and T, and Clone produces a copy with all of its own event subscribers cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Shell;
using System.Windows;
using System.Collections;
using System.Collections.ObjectModel;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class PropItem<T> : IPropItem, INotifyPropertyChanged, ICloneable
    {
        public event PropItemValueChangeded PropItemModelValueChangedEvent;
        public event EventHandler ValueChangedEvent;
        
        public event EventHandler IsValidChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler IsParentExpandedChanged;

        private T currentvalue;
        private string description;
        private string _secondDescription;
        private string _displayName;
        private EPropertyType _type;
        private IList enumValues;
        private bool _isReadOnly;
        private bool _allExceptZero;
        private bool _validateRange;
        private bool _allowSetErrorValue;
        private bool _allowSetErrorText;
        private bool _fixRangeErrorToRangeLimits;
        private double _sliderFactor;
        private double _upDownFactor;
        private string _currentText = string.Empty;

        /// <summary>
        /// Rounding is allowed by default; SliderFactor and UpDownFactor stay at zero until set.
        /// </summary>
        public PropItem()
        {
            AllowRound = true;
        }

        public virtual T Value
        {
            get { return currentvalue; }

            set
            {
                // A change is either null becoming non-null or a non-null value that Equals
                // rejects. Null over null is ignored and raises nothing, while null over a
                // non-null value normally passes because Equals(null) is false.
                if ((currentvalue == null && value != null) || (currentvalue!=null && !currentvalue.Equals(value)))
                {   
                    var oldValue = currentvalue;
                    bool isRealChanged = false;
                    // Only an assignment made outside undo/redo and handler callbacks, with a
                    // non-null value on an editable item, can count as a real change that reaches
                    // PropItemModelValueChangedEvent.
                    if (!UndoRedoMode && !FromHandler && value!=null && !IsReadOnly)
                    {
                        // Since && binds tighter than ||, this is real when the old value was
                        // null, or when neither side is a ListItemModel, or when both are and
                        // either the new item is absent from ValuesList or the old one is in it.
                        // Switching between a ListItemModel and a plain value is not real.
                        if (currentvalue == null || ((!(currentvalue is ListItemModel)) && (!(value is ListItemModel)) || ((currentvalue is ListItemModel) && (value is ListItemModel) && (!ValuesList.Contains(value as ListItemModel) || (ValuesList.Contains(currentvalue as ListItemModel))))))
                        {
                            isRealChanged = true;
                        }
                    }
                    currentvalue = value;
                    // When the new value is an array of an enum type, the enum choices are rebuilt
                    // from that element type; no EnumValueslist notification is raised on this
                    // path.
                    if (currentvalue != null && (currentvalue.GetType().GetElementType() != null) && (currentvalue.GetType().GetElementType().IsEnum))
                    {
                        enumValues = EnumHelper.ToList(currentvalue.GetType().GetElementType());
                    }
                    // Notifications go in a fixed order: ValueChangedEvent with both values, then
                    // the real-change event, then PropertyChanged for bindings.
                    OnValueChanged(oldValue, currentvalue);

                    if (isRealChanged)
                    {
                        OnValueRealChanged(oldValue, currentvalue);
                    }
                    OnPropertyChanged("Value");
                    // This reset runs only after an applied change, so an undo/redo assignment of
                    // an equal value leaves UndoRedoMode set for the next assignment.
                    UndoRedoMode = false;
                }
            }
        }
        public IValueConverter ValueConverter { get; set; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public object ValueConverterParameter { get; set; }
        public bool AllowRound { get; set; }

        public string Name { get; set; }
        public string Description
        {
            get
            {
                return this.description;
            }
            set 
            {
                // Unlike DisplayName and SecondDescription, this setter notifies and clears the
                // cached tooltip even when the text is unchanged.
                this.description = value;
                OnPropertyChanged("Description");
                ResetToolTip();
            }
        }


        public string SecondDescription
        {
            get { return _secondDescription; }
            set
            {
                if (_secondDescription != value)
                {
                    _secondDescription = value;
                    OnPropertyChanged("SecondDescription");
                    ResetToolTip();
                }
            }

        }

        public bool IsSecondDescOnRight { get; set; }

        public string Category { get; set; }

        public string CategoryID { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    this._displayName = value;
                    OnPropertyChanged("DisplayName");
                    ResetToolTip();
                }
            }
        }
        private ObservableCollection<ListItemModel> valuesList = new BetterObservableCollection<ListItemModel>();


        public virtual ObservableCollection<ListItemModel> ValuesList
        {
            get { return this.valuesList; }
            set
            {
                this.valuesList = value;
                OnPropertyChanged("ValuesList");
            }
        }

        public EPropertyType Type
        {
            get { return _type; }
            set { _type = value;
            // Enum choices are loaded only when Type is Enum and T itself is an enum; setting Type
            // raises no PropertyChanged.
            if (_type == EPropertyType.Enum && typeof (T).IsEnum)
            {
                enumValues = EnumHelper.ToList(typeof (T));
            }
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public IList EnumValueslist
        {
            get { return enumValues; }
            set
            {
                enumValues = value;
                OnPropertyChanged("EnumValueslist");
            }
        }

        private bool isPropertyVisible = true;

        public bool IsPropertyVisible
        {
            get { return isPropertyVisible; }
            set
            {
                this.isPropertyVisible = value;
                OnPropertyChanged("IsPropertyVisible");
            }
        }

        public bool IsDescriptionVisible { get; set; }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }

        private float? _minValue = null;
        public float? MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        private float? _maxValue = null;
        public float? MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }

        public bool AllExceptZero
        {
            get { return _allExceptZero; }
            set
            {
                this._allExceptZero = value;
                OnPropertyChanged("AllExceptZero");
            }
        }

        public bool ValidateRange
        {
            get { return _validateRange; }
            set
            {
                this._validateRange = value;
                OnPropertyChanged("ValidateRange");
            }
        }

        private bool _allowExponent = true;
        public bool AllowExponent
        {
            get { return _allowExponent; }
            set
            {
                if (_allowExponent != value)
                {
                    _allowExponent = value;
                    OnPropertyChanged("AllowExponent");
                }
            }
        }

        public bool AllowSetErrorValue
        {
            get { return _allowSetErrorValue; }
            set
            {
                this._allowSetErrorValue = value;
                OnPropertyChanged("AllowSetErrorValue");
            }
        }

        public bool AllowSetErrorText
        {
            get
            {
                return _allowSetErrorText;
            }
            set
            {
                this._allowSetErrorText = value;
                OnPropertyChanged("AllowSetErrorText");
            }
        }

        public bool FixRangeErrorToRangeLimits
        {
            get
            {
                return _fixRangeErrorToRangeLimits;
            }
            set
            {
                this._fixRangeErrorToRangeLimits = value;
                OnPropertyChanged("FixRangeErrorToRangeLimits");
            }
        }

        public double SliderFactor
        {
            get { return _sliderFactor; }
            set
            {
                this._sliderFactor = value;
                OnPropertyChanged("SliderFactor");
            }
        }

        public double UpDownFactor
        {
            get { return _upDownFactor; }
            set
            {
                this._upDownFactor = value;
                OnPropertyChanged("UpDownChange");
            }
        }

        private int _fractionalDigits = 4;
        public int FractionalDigits
        {
            get
            {
                return _fractionalDigits;
            }
            set
            {
                this._fractionalDigits = value;
                OnPropertyChanged("FractionalDigits");
            }
        }

        private int _exponentZeroNumber = 5;
        public int ExponentZeroNumber
        {
            get
            {
                return _exponentZeroNumber;
            }
            set
            {
                this._exponentZeroNumber = value;
                OnPropertyChanged("ExponentZeroNumber");
            }
        }

        /// <summary>
        /// Reports the simple name of T; for example, PropItem&lt;double&gt; gives Double.
        /// </summary>
        public virtual string ValueType
        {
            get { return typeof(T).Name; }
        }

        /// <summary>
        /// Returns false here; because it is virtual, derived types can override it.
        /// </summary>
        public virtual bool IsShowText
        {
            get
            {
                return false;
            }
        }

        public string CurrentText { get { return _currentText; }
            set
            {
                _currentText = value;
                OnPropertyChanged("CurrentText");
            }
        }


        private bool _isValid = true;
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool IsValid
        {

            get { return _isValid; }
            set
            {
                // Raises IsValidChangedEvent on every assignment, even when the value is the same,
                // and raises no PropertyChanged.
                this._isValid = value;
                OnIsValidChanged();
            }
        }

        private bool _isParentExpanded = true;
        public bool IsParentExpanded
        {
            get { return _isParentExpanded; }
            set
            {
                // Signals only through IsParentExpandedChanged, not PropertyChanged, and only when
                // the value actually flips.
                if (_isParentExpanded != value)
                {
                    _isParentExpanded = value;
                    if (IsParentExpandedChanged != null)
                    {
                        IsParentExpandedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool IsExpanded { get; set; }

        private string _toolTip; 
        /// <summary>
        /// Tooltip for the name column: concatenates the display name,
        /// the second description and, if visible, the description.
        /// </summary>
        public string ToolTip
        {
            get
            {
                // The text is built on first read and cached until ResetToolTip clears it. For
                // example, DisplayName Width and SecondDescription mm give Width mm, followed by a
                // line break and Description when IsDescriptionVisible is true.
                if (_toolTip == null)
                {
                    _toolTip = DisplayName;
                    if (!string.IsNullOrEmpty(SecondDescription))
                    {
                        _toolTip = _toolTip + " " + SecondDescription;
                    }

                    if (IsDescriptionVisible)
                    {
                        _toolTip = _toolTip + "\r\n" + Description;
                    }

                }
                return _toolTip;
            }
            set
            {
                // An explicitly set tooltip replaces the built text until the next name or
                // description change resets it.
                _toolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// Called by the DisplayName, Description and SecondDescription setters so the next read
        /// rebuilds the text from current values.
        /// </summary>
        public void ResetToolTip()
        {
            _toolTip = null;
            OnPropertyChanged("ToolTip");
        }

        private string _errorMessage;
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string ErrorMessage
        {
        	get
        	{
        		return _errorMessage;
        	}
        	set
        	{
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged("Value");
                }
        	}
        }

        public IPropItemChangedHandler PropItemChangedHandler { get; set; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool FromSetModel { get; set; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool FromHandler { get; set; }

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// The event args carry Name with both the old and the new value; it is raised on every
        /// applied change, including undo/redo and handler-driven ones.
        /// </summary>
        public void OnValueChanged(object oldValue, object newValue)
        {
            if (ValueChangedEvent != null)
            {
                ValueChangedEvent(this, new PropItemValueChangedEventArgs(Name, oldValue, newValue));
            }
        }

        private void OnValueRealChanged(object oldValue, object newValue)
        {
            if (PropItemModelValueChangedEvent != null)
            {
                PropItemModelValueChangedEvent(this, oldValue, newValue, this.Name);
            }
        }

        private void OnIsValidChanged()
        {
            if (IsValidChangedEvent != null)
            {
                IsValidChangedEvent(this, EventArgs.Empty);
            }
        }

        private bool itsClone = false;
        public bool UndoRedoMode
        {
            get { return itsClone;}
            set { itsClone = value; }
        }

        public virtual object Clone()
        {
            // MemberwiseClone also copies the event backing fields, so each one is nulled to keep
            // the clone's notifications from reaching the original's subscribers.
            var result = (PropItem<T>)this.MemberwiseClone();
            result.PropertyChanged = null;
            result.ValueChangedEvent = null;
            result.PropItemModelValueChangedEvent = null;
            result.IsValidChangedEvent = null;
            result.IsParentExpandedChanged = null;
            // The clone gets its own collection instance, created from the current ValuesList,
            // while the ListItemModel objects themselves remain shared between the two.
            if (valuesList != null)
            {
                result.ValuesList = new BetterObservableCollection<ListItemModel>(ValuesList);
            }
            // ListItemModel implements ICloneable, so it enters this branch and the clone keeps
            // the same item reference, which can still match an entry in the shared choices; other
            // cloneable values get their own copy. The clone's handlers are already cleared, so
            // this assignment notifies no one outside it.
            if (Value is ICloneable) //In this case we have a pointer to value item and we Undo/Redo to the same object... ->
            {//ListItemModel does not inherit from ICloneable, therefor no special handling we create for each prop item a new list with the same ListItemModels
                if (Value is ListItemModel)
                {
                    result.Value = Value;
                }
                else
                {
                    // If the copy does not Equal the original, the setter runs on the clone,
                    // stores the copy and resets the clone's UndoRedoMode.
                    result.Value = (T)((ICloneable)Value).Clone();
                }
            }
            return result;
        }

        public object GetCurrentValue()
        {
            return Value;
        }

        public void SetValue(object value)
        {
            // Conversion runs only for a non-null IConvertible that is not already exactly T, when
            // T is not an enum and the value is not an array. For example, a boxed int 5 on
            // PropItem<double> becomes 5.0, and text that cannot be parsed makes
            // Convert.ChangeType throw.
            if (value != null && !value.GetType().Equals(typeof(T)) && !typeof(T).IsEnum && !value.GetType().IsArray && value is IConvertible)
            {
                value = Convert.ChangeType(value,typeof (T));
            }
            // A null value reaches the cast unchanged; the cast succeeds only when T is a
            // reference type or a nullable type.
            Value = (T)value;
        }

        public virtual object GetValue()
        {
            // Unwraps a chosen ListItemModel to its underlying Value, whereas GetCurrentValue
            // returns the wrapper itself.
            if (Value is ListItemModel)
            {
                return (Value as ListItemModel).Value;
            }
            return Value;
        }

        private bool _searchTextInComboBox = false;
        /// <summary>
        /// Plain flag with no change notification, so bindings do not see updates to it.
        /// </summary>
        public bool SearchTextInComboBox
        {
            get
            {
                return _searchTextInComboBox;
                
            }
            set
            {
                _searchTextInComboBox = value;
            }
        }
        
    }
}
