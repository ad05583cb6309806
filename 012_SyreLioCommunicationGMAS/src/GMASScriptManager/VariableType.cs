/*
 * Enumerates variable types; its sole member, PathSelectHandle, has code zero.
 */
namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    #region Arguments enums

    public enum VariableType
    {
        PathSelectHandle = 0x0000,
    }
    #endregion
}
