namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// Reports a changed device parameter by name (for example "PC[5]") together with its new
    /// value.
    /// </summary>
    public delegate void ParameterChangedEventHandler(string ChangedParamName, object value);

    /// <summary>
    /// Raised when modulo mode forces a new interval exponent on the mapped array.
    /// </summary>
    public delegate void WarningModuloMode(int newInterval, ArrayMappedEnum arrayName);
}
