/*
 * Enumerations for external reference settings such as working mode, master source, interpolation,
 * injection point, table type and FIR length; three carry EnumTypeConverter.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;


namespace SyreLio.ApplicationTools.Model.ExternalReference
{
    public enum WorkingModeEnum
    {
        Follower = 0x0000,
        NonPeriodicalECAM = 0x0001,
        PeriodicalECAM = 0x0002,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MasterReferenceSourceEnum
    {
        Sensor = 0x0000,
        MainProfiler = 0x0001,
    }

    /// <summary>
    /// Disable is 0, so an unset field of this type reads as Disable.
    /// </summary>
    public enum EnableDisableEnum
    {
        Enable = 0x01,
        Disable = 0x00,
    }

    public enum IndexSearchModeEnum
    {
        Incremental = 0x0000,
        Direct = 0x0001,
    }

    public enum InterpolationTypeEnum
    {
        Quadratic = 0x0000,
        Linear = 0x0001,
    }
    
    /// <summary>
    /// None is 6 rather than 0, so an unset field holds 0, which is not a named member.
    /// </summary>
    public enum InjectionPoint
    {
        None = 0x0006,
        Position = 0x0003,
        Velocity = 0x0002,
        Current = 0x0001,
        Yaw = 0x0004,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum TableTypeEnum
    {
        ConstantMasterGap = 0x0000,
        NonConstantMasterGap = 0x0001,
    }

    /// <summary>
    /// No member has code 1; from F2 to F8 each code equals the number in its name.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FirEnum
    {
        Disable = 0x0000,
        F2 = 0x0002,
        F3 = 0x0003,
        F4 = 0x0004,
        F5 = 0x0005,
        F6 = 0x0006,
        F7 = 0x0007,
        F8 = 0x0008
    }
}
