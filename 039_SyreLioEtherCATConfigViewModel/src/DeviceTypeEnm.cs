/*
 * Defines two device kinds, MotionDeviceDS402 as 0 and GeneralDevice as 1, each carrying an
 * EnumItemAttribute and converted through EnumTypeConverter.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;


namespace SyreLio.EtherCATConfig.ViewModel
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DeviceTypeEnm
    {
        [EnumItemAttribute("Motion Device DS402", true, "Motion Device DS402.")]
        MotionDeviceDS402 = 0,

        [EnumItemAttribute("General Device", true, "General Device.")]
        GeneralDevice,
    }
}
