namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Editor kind of a grid row; CellTemplateSelector and HeaderColumnTemplateSelector pick the
    /// cell and header templates from it. The other names are the ones the tools set on their
    /// rows; they get the default (empty) template.
    /// </summary>
    public enum EPropertyType
    {
        String,
        IPAddress,
        Number,
        HexNumber,
        UUNumber,
        Boolean,
        Enum,
        List,
        Range,
        EditableCombo,
        Generic,
        Array,
        BoolArray,
        EnumArray,
        ListArray,
        ObjectListArray,
        ObjectListArrayCheckBox,
        ALL_Array,
        Bool,
        BoolEnum,
        BoolList,
        Button,
        Byte,
        CheckBox,
        ComboBox,
        Combobox,
        COG_ScrollGrid_double_Type_with_PositiveNonZeroAllowNagative_Validation,
        Double,
        DoubleSpin,
        EnumComboBox,
        Enumeration,
        Float,
        ICollectionView,
        Int32,
        Integer,
        IpAddress,
        Label,
        ListItem,
        Long,
        Numeric,
        NumericText,
        PositiveNonZeroDouble,
        PropertyGridSelector,
        SchedulingItem,
        Single,
        Text,
        TextBox,
        TUInt32,
        Value,
        bool_type,
        int_type
    }
}
