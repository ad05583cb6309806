using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    //---------------------------------------------------------------------        
    /// <summary>
    /// Enumurator of General devices
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceTypeGeneral
    {

        /// <summary>
        /// Non DS402 devices
        /// </summary>
        [EnumItem("Non DS402", true, "Non-ds402")]
        ds301        
    };
}
