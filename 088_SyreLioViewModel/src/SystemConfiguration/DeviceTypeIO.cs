using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    //---------------------------------------------------------------------        
    /// <summary>
    /// Enumurator of IO modules
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceTypeIO
    {
        
        /// <summary>
        /// Can and IO module devices
        /// </summary>
        [EnumItem("Non DS402", true, "Non-ds402")]
        ds401        
    };
}
