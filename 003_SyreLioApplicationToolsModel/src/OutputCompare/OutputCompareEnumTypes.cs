/*
 * Enumerations for output compare settings; each one uses EnumTypeConverter, and each member has
 * EnumItem display text.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    /// <summary>
    /// Uses the same codes as OutputCompareMode and adds two values that occur only as status,
    /// NoMorePulses (-1) and PulsesAreGeneratedNow (2).
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareModeStatus
    {
        [EnumItem("No More Pulses", true)]
        NoMorePulses = -1,

        [EnumItem("Off", true)]
        Off = 0,

        [EnumItem("Start Position + Delta Time", true)]
        StartPositionDelta = 1,

        [EnumItem("Pulses are generated now", true)]
        PulsesAreGeneratedNow = 2,

        [EnumItem("Table Pos on, Pos Off", true)]
        TablePosOnPosOff = 3,

        [EnumItem("Table Position + Time", true)]
        TablePositionTime = 4,
    }

    /// <summary>
    /// Code 2 is skipped because it appears only as a status, so casting a status of 2 or -1 to
    /// this type gives an unnamed value.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareMode
    {
        [EnumItem("Off", true)]
        Off = 0,

        [EnumItem("Start Position + Delta Time", true)]
        StartPositionDelta = 1,

        [EnumItem("Table Pos On, Pos Off", true)]
        TablePosOnPosOff = 3,

        [EnumItem("Table Position + Time", true)]
        TablePositionTime = 4,
    }

    /// <summary>
    /// Values are implicit from 0 to 4, so MainPositionFeedback is the default and Socket1 to
    /// Socket4 are 1 to 4.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareSensorSelection
    {
        [EnumItem("Main Position Feedback", true)]
        MainPositionFeedback,
        
        [EnumItem("Socket 1", true)]
        Socket1,

        [EnumItem("Socket 2", true)]
        Socket2,

        [EnumItem("Socket 3", true)]
        Socket3,

        [EnumItem("Socket 4", true)]
        Socket4
    }


    /// <summary>
    /// The codes jump from Output4 (4) to the port C lines (14 to 16); None is 0, has empty display
    /// text and is the default.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareOutput
    {

        [EnumItem("", true)]
        None = 0,

        [EnumItem("Output 1", true)]
        Output1 = 1,

        [EnumItem("Output 2", true)]
        Output2 = 2,

        [EnumItem("Output 3", true)]
        Output3 = 3,

        [EnumItem("Output 4", true)]
        Output4 = 4,

        [EnumItem("Port C,A", true)]
        PortCA = 14,

        [EnumItem("Port C,B", true)]
        PortCB = 15,

        [EnumItem("Port C,Index", true)]
        PortCIndex = 16

    }

    /// <summary>
    /// None is 0 with empty display text; the five tables have codes 1 to 5.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareTableSelect
    {
        [EnumItem("", true)]
        None = 0,

        [EnumItem("ZX", true)]
        ZX = 1,

        [EnumItem("NT", true)]
        NT = 2,

        [EnumItem("ET", true)]
        ET = 3,

        [EnumItem("UI", true)]
        UI = 4,

        [EnumItem("BH", true)]
        BH = 5
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareSpecialModeSelection
    {
        [EnumItem("Position", true)]
        Position,

        [EnumItem("Time Loop", true)]
        TimeLoop
    }

    /// <summary>
    /// BiDirectional is 0, so it is the default direction.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum OutputCompareAxisDirection
    {
        [EnumItem("Bi-Directional", true)]
        BiDirectional,

        [EnumItem("Positive only", true)]
        Positive,

        [EnumItem("Negative only", true)]
        Negative
    }
}
