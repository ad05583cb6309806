/*
 * Kinds of component comment (a short tag, long text or multiline text), with display names and
 * descriptions supplied to EnumTypeConverter through EnumItem attributes.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CommentType : int
    {
        [EnumItem("Short", true, "Short tag for graphic languages.")]
        Short               = 1,

        [EnumItem("Long", true, "Long description text.")]
        Long                = 2,

        [EnumItem("Multiline", true, "Multiline description text.")]
        Multiline           = 3
    }
}
