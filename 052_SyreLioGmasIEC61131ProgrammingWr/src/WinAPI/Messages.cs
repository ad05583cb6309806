namespace SyreLio.GmasIEC61131Programming.Wrappers.WinAPI
{
    /// <summary>
    /// The window messages the editor panels compare or send, under the names their code uses;
    /// all take their values from Const.
    /// </summary>
    public enum WindowMessages
    {
        WM_SETFOCUS = Const.WM_SETFOCUS,
        WM_COMMAND = Const.WM_COMMAND
    }

    public enum MessageBase
    {
        WM_COMMAND = Const.WM_COMMAND
    }

    public static class WindowMassage
    {
        public const int WM_SETFOCUS = Const.WM_SETFOCUS;
        public const int WM_COMMAND = Const.WM_COMMAND;
    }

    public static class W32
    {
        public const int WM_COMMAND = Const.WM_COMMAND;
    }
}
