namespace SyreLio.Core.UI.WPF.FindView
{
    using SyreLio.Core.Base.Enums;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Search location use in find text
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SearchLocation
    {
        /// <summary>
        /// Values start at 1, so a default zero SearchLocation matches no named member.
        /// </summary>
        [EnumItem(true)] Solution = 1,
        [EnumItem(true)] CurrentFile = 2,
    }
}
