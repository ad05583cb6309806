/*
 * Wraps the editor window backed by W5EditST.dll. The overridden base hooks fetch the window class
 * name and forward each command, with the handle m_hWnd, to that library. It also declares one
 * info constant.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditST : Edit {

        #region const
        public const int W5EDITINFOS_STLINENB = (2);
        #endregion

     /*__ S T _______________________________________________________________________*/
    #region ST.Execute

    [DllImport(@"W5EditST.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    [DllImport(@"W5EditST.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                Int32    argc,
                                                String[] argv );
		
    protected override Int32 _Execute(String[] argv) {
      // argc is derived from argv.Length, so the native side gets exactly the array's entries.
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }

    protected override String _GetClassName() {
      return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion


    }
}
