/*
 * Two internal enums pick the icons for project tree entries: LeftIconID covers the entry kind,
 * such as project, folder, dictionary or a program in a given language, and RightIconID marks
 * child, sub-program or UDFB roles.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    #region LeftIconID Enum

    internal enum LeftIconID
    {
        Project,
        LibProject,
        Folder,
        Dictionary,
        DataTypes,
        Defines,
        Profiles,
        Graphic,
        Program,
        FbdProgram,
        IlProgram,
        LdProgram,
        SfcProgram,
        StProgram,
        XML,
        WrongProgram,
    }

    #endregion LeftIconID Enum

    #region RightIconID Enum

    internal enum RightIconID
    {
        Child,
        SubProgram,
        UDFB
    }

    #endregion RightIconID Enum
}
