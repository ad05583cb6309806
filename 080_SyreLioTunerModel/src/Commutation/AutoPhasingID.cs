/*
 * Auto phasing methods whose display names and descriptions come from EnumItem and are converted
 * through EnumTypeConverter. Every value is explicit. For 1 through 7, the description quotes the
 * same number as its CA[17] setting. For 0 and 8 to 11, the description gives no such setting.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.Commutation
{
    /// <summary>
    /// Enumerates the available Auto Phasing methods. Enum description will present the method name.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AutoPhasingID
    {
        /// <summary>
        /// Set to -1 so it lies outside the method numbers; default(AutoPhasingID), such as an
        /// unset field, is therefore DcMotor at 0, not Undefined.
        /// </summary>
        [EnumItem("Undefined", true, "Undefined Auto Phasing Method")]
        Undefined = -1,

        [EnumItem("DC Motor", true, "Auto Phasing Method for DC Motor")]
        DcMotor = 0,

        [EnumItem("Digital Halls", true, "Auto Phasing Method Digital Halls, CA[17]=1")]
        DigitalHalls = 1,

        [EnumItem("Stepper", true, "Auto Phasing Method Stepper, CA[17]=2")]
        Stepper = 2,

        [EnumItem("Binary Search", true, "Auto Phasing Method Binary Search, CA[17]=3")]
        BinarySearch = 3,

        [EnumItem("Analog Halls", true, "Auto Phasing Method Analog Halls, CA[17]=4")]
        AnalogHalls = 4,

        [EnumItem("Absolute Serial", true, "Auto Phasing Method Absolute Serial, CA[17]=5")]
        AbsoluteSerial = 5,

        [EnumItem("Gurley", true, "Auto Phasing Method for Virtual Absolute Gurley Encoder, CA[17]=6")]
        Gurley = 6,

        [EnumItem("Slave Commutation Angle", true, "Auto Phasing Method for Gantry Slave Commutation, CA[17]=7")]
        GantrySlave = 7,
        /// <summary>
        /// From here on the descriptions cite no CA[17] value, though the numbering continues
        /// without gaps up to 11.
        /// </summary>
        [EnumItem("Displacement", true, "Auto Phasing Method Displacement")]
        Displacement = 8,
        [EnumItem("Closed Loop Displacement", true, "Auto Phasing Method Closed Loop Displacement")]
        ClosedLoopDisplacement = 9,
        [EnumItem("Resolver", true, "Auto Phasing Method Resolver")]
        Resolver = 10,
        [EnumItem("Lorvolin Halls", true, "Auto Phasing Method Lorvolin Halls")]
        LorvolinHalls = 11
    }
}
