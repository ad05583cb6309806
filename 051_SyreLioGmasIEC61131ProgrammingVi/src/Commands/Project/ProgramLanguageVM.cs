/*
 * Lists five programming languages as single-bit values from 2 to 32, each tagged with an EnumItem
 * text naming the language and its short form.
 */
using SyreLio.Core.Base.Enums;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public enum ProgramLanguageVM
    {
        [EnumItem("Structured Text (ST)")]
        ST = 2,
        [EnumItem("Function Block Diagram (FBD)")]
        FBD = 4,
        [EnumItem("Ladder Diagram (LD)")]
        LD = 8,
        [EnumItem("Instruction List (IL)")]
        IL = 16,
        [EnumItem("Sequential Function Chart (SFC)")]
        SFC = 32
    }
}
