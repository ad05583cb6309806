namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Values are explicit and 14 is unused, so keep each number as it is when adding or reordering
    /// modes.
    /// </summary>
    public enum FBDMode
    {
        FBD_SELECT = 0,
        FBD_ADD_FB = 1,
        FBD_ADD_VAR = 2,
        FBD_ADD_COMMENT = 3,
        FBD_ADD_ARC = 4,
        FBD_ADD_CORNER = 5,
        FBD_ADD_BREAK = 6,
        FBD_ADD_LABEL = 7,
        FBD_ADD_JUMP = 8,
        FBD_ADD_LEFTRAIL = 9,
        FBD_ADD_CONTACT = 10,
        FBD_ADD_OR = 11,
        FBD_ADD_COIL = 12,
        FBD_ADD_RIGHTRAIL = 13,
        FBD_ADDRULE = 15,
        FBD_ADD_CONDITION = 16,
        FBD_ADDITEM = 17
    };
    /// <summary>
    /// Values are sparse and explicit, so a new mode must not reuse a number already assigned here.
    /// </summary>
    public enum SFCMode
    {
        Select = 0,
        AddArc = 2,
        AddComment = 5,
        AddJump = 9,
        AddFirstStep = 15,
        AddStep = 16,
        AddTrans = 17
    };
}
