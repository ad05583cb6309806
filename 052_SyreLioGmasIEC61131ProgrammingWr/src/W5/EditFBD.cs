/*
 * Wraps the editor window backed by W5EditFBD.dll. Two overrides send class-name lookups and
 * commands to that library. Everything else is constants: the editing modes, the notification
 * codes re-exported as uint for comparison with the high word of WM_COMMAND, and two symmetry
 * values. Commands reach the native editor through the window handle m_hWnd held by the base Edit
 * class.
 */
using System;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditFBD : Edit {

    #region Mode
    /// <summary>
    /// The mode values run from FBD_SELECT (0) to FBD_ADDRULE (15) with no gaps.
    /// </summary>
    public const int FBD_SELECT        = (0);
    public const int FBD_ADD_FB       = (1);
    public const int FBD_ADD_VAR       =(2);
    public const int FBD_ADD_COMMENT   =(3);
    public const int FBD_ADD_ARC       =(4);
    public const int FBD_ADD_CORNER    =(5);
    public const int FBD_ADD_BREAK     =(6);
    public const int FBD_ADD_LABEL     =(7);
    public const int FBD_ADD_JUMP      =(8);
    public const int FBD_ADD_LEFTRAIL  =(9);
    public const int FBD_ADD_CONTACT   =(10);
    public const int FBD_ADD_OR	      =(11);
    public const int FBD_ADD_COIL      =(12);
    public const int FBD_ADD_RIGHTRAIL =(13);
    public const int FBD_PASTE         =(14);
    public const int FBD_ADDRULE       =(15);
    #endregion
    #region Notification
    /// <summary>
    /// Notification codes the editor sends in the high word of WM_COMMAND; they are the
    /// W5EDITN_ codes of Const.
    /// </summary>
    public const uint ContextMenuF          = Const.W5EDITN_RCLICK;
    /// <summary>
    /// These uint copies of int constants compile because each value is a non-negative constant.
    /// The uint type lets them be compared directly with an unsigned high word.
    /// </summary>
    public const uint SelChangedF           = Const.W5EDITN_SELCHANGE;
    public const uint ModelessEditorF       = Const.W5EDITN_EDITPROPS;
    public const uint SelectSymbolNoTypeF   = Const.W5EDITN_SETVARFIRSTCHAR;
    public const uint SelectSymbolWithTypeF = Const.W5EDITN_SETVAR;
    public const uint FBDblClickedF         = Const.W5EDITN_SETFB;
    public const uint SelFBChangedF         = Const.W5EDITN_GETFOCUS;
    public const uint StatusChangedF        = Const.W5EDITN_MODIFIED;
    #endregion
    #region Symmetric
    public const int SYM_VERT          =(1);
    public const int SYM_HORZ          =(2);

    #endregion

    #region FBD.Execute
    [DllImport(@"W5EditFBD.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    /// <summary>
    /// This import is declared internal, unlike the public ones of most other editors here. Code
    /// outside this assembly reaches the FBD library only through _Execute.
    /// </summary>
    [DllImport(@"W5EditFBD.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    internal static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                    Int32    argc,
                                                    String[] argv);
   
    protected override Int32 _Execute(String[] argv) {
      // argc comes from argv.Length, keeping the count and the array in step.
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }

    protected override String _GetClassName() {
      return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion
			
    }
}
