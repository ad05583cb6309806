using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{

    /// <summary>
    /// Enumurator of Can IO devices
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceTypeCanIO
    {
        /// <summary>
        /// Can IO module devices
        /// </summary>
        [EnumItem("ds401", true, "ds401")]
        ds401
    };
}
