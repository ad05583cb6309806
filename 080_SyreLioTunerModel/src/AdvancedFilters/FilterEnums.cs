/*
 * Enumerations for the advanced filter pages: FilterFamily sorts filters into velocity, position
 * and scheduling families, and VelocityDesignScheduling lists the velocity scheduling modes, each
 * tagged with EnumItem and converted through EnumTypeConverter.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.AdvancedFilters
{
    public enum FilterFamily
    {
        Velocity,
        Position,
        Scheduling
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum VelocityDesignScheduling
    {
        [EnumItem]
        Off = 0,

        [EnumItem]
        BySpeed = 64,

        [EnumItem]
        ByPosition = 65,

        [EnumItem]
        BestSettling = 66,

        [EnumItem]
        Manual = 1,

        [EnumItem]
        ByPDOLowBits = 67,
        [EnumItem]
        ByPDOHighBits = 68,
        /// <summary>
        /// Has no explicit value, so it takes 69, one past ByPDOHighBits; the members after it
        /// continue up to VelocityPlantModel at 77, and inserting a member here shifts every later
        /// value.
        /// </summary>
        [EnumItem]
        PosCommand,
        [EnumItem]
        LegacyInternal,
        [EnumItem]
        VelocityVector,
        [EnumItem]
        ScheduledByIndex,
        [EnumItem]
        DesignFilterWhileOperating,
        [EnumItem]
        PDO,
        [EnumItem]
        PhaseAdvanced,
        [EnumItem]
        PositionDual,
        [EnumItem]
        VelocityPlantModel
    } ;
}
