/*
 * Wraps the editor window backed by W5EditLD.dll. The overridden base hooks fetch the window class
 * name and pass each command, with the handle m_hWnd, to that library.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditLD : Edit {
    /*__ L D _______________________________________________________________________*/
    #region LD.Execute

    [DllImport(@"W5EditLD.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    [DllImport(@"W5EditLD.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                Int32    argc,
                                                String[] argv );
		
    protected override Int32 _Execute(String[] argv) {
      // argc comes from argv.Length, so the count and the array cannot disagree.
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }

    protected override String _GetClassName() {
      return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion
    }
}
