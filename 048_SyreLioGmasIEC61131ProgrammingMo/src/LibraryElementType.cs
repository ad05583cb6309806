/*
 * Kinds of library element, where None (0) marks no element.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public enum LibraryElementType
    {
        None            = 0,
        UDFB            = 1,
        Struct          = 2,
        SubProgram      = 3,
    }
}
