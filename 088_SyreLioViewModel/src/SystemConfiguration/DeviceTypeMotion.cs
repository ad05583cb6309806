using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    //---------------------------------------------------------------------        
    /// <summary>
    /// Enumurator of Motion devices
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceTypeMotion
    {
        /// <summary>
        /// DS402 motion devices
        /// </summary>
        [EnumItem("ds402", true, "ds402.")]
        ds402
    };
}
