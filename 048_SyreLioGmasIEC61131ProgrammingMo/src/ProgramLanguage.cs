/*
 * Component programming languages: the six named languages are each a power of two from 1 to 32,
 * and None is 0; EnumItem's second argument is false only for SFCGRID, ANY and None.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines programming language of component.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProgramLanguage : int
    {
        [EnumItem("SFCGRID", false, "Sequential Function Chart Grid (SFC).")]
        SFCGRID         = 1,

        [EnumItem("ST", true, "Structured Text (ST).")]
        ST              = 2,

        [EnumItem("FBD", true, "Function Block Diagram (FBD).")]
        FBD             = 4,

        [EnumItem("LD", true, "Ladder Diagram (LD).")]
        LD              = 8,
        
        [EnumItem("IL", true, "Instruction List (IL).")]
        IL              = 16,
        
        [EnumItem("SFC", true, "Sequential Function Chart Free Form (SFC).")]
        SFC             = 32,

        /// <summary>
        /// 23 + 8 = 31 = 1|2|4|8|16, which are the bits of SFCGRID, ST, FBD, LD and IL; the SFC bit
        /// (32) is not included.
        /// </summary>
        [EnumItem("ANY", false, "Any language.")]
        ANY             = 23 + 8,

        [EnumItem("None", false, "No language.")]
        None            = 0
    };
}
