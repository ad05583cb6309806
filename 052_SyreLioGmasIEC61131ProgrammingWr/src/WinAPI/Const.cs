using System;
using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Wrappers.WinAPI {
  /// <summary>
  /// Win32 message, style and key values; they must match the Windows SDK.
  /// </summary>
  public class Const {
    public const uint WS_CHILD = 0x40000000;
    public const uint WS_VISIBLE = 0x10000000;
    public const uint WS_BORDER	= 0x00800000;

    public const Int32 WM_SETFOCUS      =0x0007;
    public const Int32 WM_SETREDRAW     =0x000B;
    public const Int32 WM_PAINT         =0x000F;
    public const Int32 WM_SYSCOLORCHANGE=0x0015;	// system color change
    /// <summary>
    /// Has the same value as WM_NOTIFY, 0x004E, even though the name is spelled differently.
    /// </summary>
    public const Int32 WM_NOFITY		=0x004E;	// notification
    public const Int32 WM_CLOSE			=0x0010;

    // Keyboard msg
    public const Int32 WM_KEYDOWN		=0x100;
    public const Int32 WM_KEYUP			=0x101;
    public const Int32 WM_CHAR          =0x102;
    public const Int32 WM_SYSKEYDOWN	=0x104;

    // List Box messages
    public const Int32 WM_COMMAND       =0x0111;
    /// <summary>
    /// Private messages for a window class start at WM_USER, which is 0x0400.
    /// </summary>
    public const Int32 WM_USER			=0x0400;
    public const Int32 WM_MOUSEMOVE     =0x0200;
    public const Int32 WM_LBUTTONDOWN   =0x0201;
    public const Int32 WM_LBUTTONUP     =0x0202;

    public const Int32 LB_ADDSTRING     =0x0180;
    public const Int32 LB_INSERTSTRING  =0x0181;
    public const Int32 LB_DELETESTRING  =0x0182;
    public const Int32 LB_RESETCONTENT  =0x0184;
    public const Int32 LB_SETCURSEL     =0x0186;
    public const Int32 LB_GETCURSEL     =0x0188;
    public const Int32 LB_GETTEXT       =0x0189;
    public const Int32 LB_GETCOUNT      =0x018B;

    public const Int32 VK_INSERT        =0x2D;
    public const Int32 VK_DELETE        =0x2E;
    public const Int32 VK_END			=0x23;
    public const Int32 VK_HOME          =0x24;
    public const Int32 VK_UP			=0x26;
    public const Int32 VK_DOWN			=0x28;

    public const uint MOUSEEVENTF_MOVE		=0x0001; /* mouse move */
    public const uint MOUSEEVENTF_LEFTDOWN	=0x0002; /* left button down */
    public const uint MOUSEEVENTF_LEFTUP	=0x0004; /* left button up */
    public const uint MOUSEEVENTF_RIGHTDOWN	=0x0008; /* right button down */
    public const uint MOUSEEVENTF_RIGHTUP	=0x0010; /* right button up */
    /// <summary>
    /// Mouse event flags; ABSOLUTE must be combined with MOVE to position the pointer.
    /// </summary>
    public const uint MOUSEEVENTF_ABSOLUTE		=0x8000; /* absolute move */

    // general notification
    public const Int32 W5EDITN_DBLCLK		=1;	// double Clic sur l'editeur
    public const Int32 W5EDITN_RCLICK		=2;	// Right Clic sur l'editeur
    public const Int32 W5EDITN_SELCHANGE	=3;	// selection change
    public const Int32 W5EDITN_CHAR         =23; // Char Event (only ST now)
    public const Int32 W5EDITN_KEYDOWN      =24; // KeyDown Event (only ST now)

    /// <summary>
    /// Maximum Windows path length, including the terminating null.
    /// </summary>
    public const Int32 _MAX_PATH = 260;
  }
}
