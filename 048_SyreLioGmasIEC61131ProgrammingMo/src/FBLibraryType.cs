/*
 * Kinds of function-block library source, with All as value 0.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public enum FBLibraryType
    {
        All             = 0,
        Project         = 1,
        GallerexLibrary     = 2,
        InternalLibrary = 3,
        ExternalLibrary = 4
    }
}
