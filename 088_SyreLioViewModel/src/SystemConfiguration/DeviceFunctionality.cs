using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    //---------------------------------------------------------------------        
    /// <summary>
    /// Enumurator of device functionalities.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceFunctionality
    {
        /// <summary>
        /// Motion Device
        /// </summary>
        [EnumItem("Motion Device", true, "Motion Device.")]
        Motion,

        /// <summary>
        /// General Device
        /// </summary>
        [EnumItem("General Device", true, "General Device.")]
        General
    };
}
