namespace SyreLio.Core.UI.WPF.Converters
{
    using SyreLio.Core.Base.Enums;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The numeric values serve as the font sizes, so Medium is 12.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FontSize
    {
        /// <summary>
        /// The EnumItem text is the name shown for each size.
        /// </summary>
        [EnumItem("Small")] Small = 10,
        [EnumItem("Medium")] Medium = 12,
        [EnumItem("Large")] Large = 16,

        /// <summary>
        /// Another name of Medium that some callers use; hidden from the lists.
        /// </summary>
        [Browsable(false)] Size12 = Medium,
    }
}
