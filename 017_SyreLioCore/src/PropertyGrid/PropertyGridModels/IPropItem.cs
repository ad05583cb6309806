using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Untyped view of a settings grid row (PropItem&lt;T&gt;), so lists, handlers and templates can
    /// work with rows of any value type.
    /// </summary>
    public interface IPropItem : INotifyPropertyChanged, ICloneable
    {
        event PropItemValueChangeded PropItemModelValueChangedEvent;
        event EventHandler ValueChangedEvent;
        event EventHandler IsValidChangedEvent;
        event EventHandler IsParentExpandedChanged;

        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get; set; }
        string SecondDescription { get; set; }
        bool IsSecondDescOnRight { get; set; }
        string Category { get; set; }
        string CategoryID { get; set; }
        EPropertyType Type { get; set; }
        IList EnumValueslist { get; set; }
        ObservableCollection<ListItemModel> ValuesList { get; set; }
        IValueConverter ValueConverter { get; set; }
        object ValueConverterParameter { get; set; }
        bool AllowRound { get; set; }

        bool IsPropertyVisible { get; set; }
        bool IsDescriptionVisible { get; set; }
        bool IsReadOnly { get; set; }
        float? MinValue { get; set; }
        float? MaxValue { get; set; }
        bool AllExceptZero { get; set; }
        bool ValidateRange { get; set; }
        bool AllowExponent { get; set; }
        bool AllowSetErrorValue { get; set; }
        bool AllowSetErrorText { get; set; }
        bool FixRangeErrorToRangeLimits { get; set; }
        double SliderFactor { get; set; }
        double UpDownFactor { get; set; }
        int FractionalDigits { get; set; }
        int ExponentZeroNumber { get; set; }
        string ValueType { get; }
        bool IsShowText { get; }
        string CurrentText { get; set; }
        bool IsValid { get; set; }
        bool IsParentExpanded { get; set; }
        bool IsExpanded { get; set; }
        string ToolTip { get; set; }
        string ErrorMessage { get; set; }
        IPropItemChangedHandler PropItemChangedHandler { get; set; }
        bool FromSetModel { get; set; }
        bool FromHandler { get; set; }
        bool UndoRedoMode { get; set; }
        bool SearchTextInComboBox { get; set; }

        void OnPropertyChanged(string propName);
        void ResetToolTip();
        object GetCurrentValue();
        void SetValue(object value);
        object GetValue();
    }
}
