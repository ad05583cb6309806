using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    //---------------------------------------------------------------------        
    /// <summary>
    /// Enumurator of available parity options
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ConfigParity
    {
        /// <summary>
        /// No serial conversion error detection, no overhead.
        /// </summary>
        [EnumItem("None (Default)", true, "None (Default)")]
        None,

        /// <summary>
        /// Odd number of value bits includes parity bit.
        /// </summary>
        Odd,

        /// <summary>
        /// Even number of value bits includes parity bit.
        /// </summary>
        Even
    };
}
