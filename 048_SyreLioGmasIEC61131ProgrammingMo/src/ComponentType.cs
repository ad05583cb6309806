/*
 * Component kinds of a project, numbered 0 to 5 from GlobalDefines to Graphic.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public enum ComponentType : int
    {
        GlobalDefines   = 0,
        DataTypes       = 1,
        Program         = 2,
        Profiles        = 3,
        Variables       = 4,
        Graphic         = 5,
    }
}
