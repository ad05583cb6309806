/*
 * Wraps an editor window backed by W5EditACT.dll. The overrides of the base Edit hooks fetch the
 * window class name and send each command through that library's K5GetClassName and
 * K5ExecuteCommand exports.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditACT : Edit {
    #region const ACT
    public const int ACT_SELECT = (0);
    public const int ACT_PASTE  = (1);
    #endregion

    #region ACT.Execute
    /*__ A C T _______________________________________________________________________*/

    [DllImport(@"W5EditACT.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    [DllImport(@"W5EditACT.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                Int32    argc,
                                                String[] argv);

    protected override Int32 _Execute(String[] argv) {
      // argc is taken from argv.Length, so the count and the array always agree; a null argv
      // throws here, before any native call.
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }
    protected override String _GetClassName() {
      return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion

    }
}
