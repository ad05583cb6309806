using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Wrappers.WinAPI {
  /// <summary>
  /// The user32 window calls the editors and list boxes are driven with, with the message, style
  /// and key values their callers pass. The values are those of WinAPI.Const.
  /// </summary>
  public class CWnd {
    public const uint WS_CHILD = Const.WS_CHILD;
    public const uint WS_VISIBLE = Const.WS_VISIBLE;
    public const uint WS_BORDER = Const.WS_BORDER;

    public const int WM_SETFOCUS = Const.WM_SETFOCUS;
    public const int WM_KEYDOWN = Const.WM_KEYDOWN;
    public const int WM_COMMAND = Const.WM_COMMAND;

    public const int VK_INSERT = Const.VK_INSERT;
    public const int VK_DELETE = Const.VK_DELETE;
    public const int VK_END = Const.VK_END;
    public const int VK_HOME = Const.VK_HOME;

    /// <summary>
    /// Creates a window of a registered class; the control ID of a child window goes in hMenu.
    /// Returns IntPtr.Zero when the window could not be created.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern IntPtr CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle,
                                               int x, int y, int nWidth, int nHeight,
                                               IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

    [DllImport("user32.dll")]
    public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Called once per child window; returning false stops the enumeration.
    /// </summary>
    public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

    /// <summary>
    /// With IntPtr.Zero as parent this walks the top-level windows.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, int lParam);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    /// <summary>
    /// The overloads differ only in how wParam and lParam are marshalled: a StringBuilder lParam
    /// is an ANSI text buffer the window reads (LB_INSERTSTRING) or fills (LB_GETTEXT), so it must
    /// have the capacity the message needs.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, StringBuilder lParam);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    public static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
  }
}
