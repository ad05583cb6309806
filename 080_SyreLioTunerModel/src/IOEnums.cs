/*
 * Declares two enumerations that IOHelper reads from and writes into packed I/O words: a two-state
 * logic level and an input functional behavior. Both carry EnumTypeConverter, and each member
 * carries an EnumItem attribute, so conversion and display go through those types rather than
 * plain enum names.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;
using SyreLio.Core.Base;

namespace SyreLio.Tuner.Model
{
    public class IOEnums
    {
        [TypeConverter(typeof(EnumTypeConverter))]
        public enum LogicLevel
        {
            [EnumItem]
            LowLevel = 0,

            [EnumItem]
            HighLevel = 1,
        }

        [TypeConverter(typeof(EnumTypeConverter))]
        public enum InputFunctionalBehavior
        {
            [EnumItem]
            Inhibit = 0,
            [EnumItem]
            HardStop = 1,
            [EnumItem]
            Ignore = 2,
            [EnumItem]
            GeneralPurpose = 3,
            [EnumItem]
            ReverseDirection = 4,
            [EnumItem]
            ForwardDirection = 5,
            [EnumItem]
            Begin = 6,
            [EnumItem]
            SoftStop = 7,
            [EnumItem]
            HomeSwitch = 8,
            [EnumItem]
            AuxiliaryHomeSwitch = 9,
            [EnumItem]
            HardAndSoftStop = 10,
            [EnumItem]
            Abort = 11,
            /// <summary>
            /// Numbering jumps from 11 to 14. IOHelper casts to and from these explicit values, so
            /// they must keep their numbers.
            /// </summary>
            [EnumItem]
            EngageExtRef = 14,
            [EnumItem]
            DisengageExtRef = 15,
        }
    }
}
