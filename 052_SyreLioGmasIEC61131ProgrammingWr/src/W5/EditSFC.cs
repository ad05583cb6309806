/*
 * Wraps an editor window whose class name and commands come from W5EditFF.dll, the same library
 * EditFF binds to. It adds CreateNewSfcWnd, which creates the window and stores its handle in
 * m_hWnd. _Execute then passes that handle with every command.
 */
using System;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditSFC : Edit {

     /*__ S F C _______________________________________________________________________*/

        #region const
        //------------------------------------- FIFO LV2
        public const int W5EDITSFCLV2_NONE = 0;
        public const int W5EDITSFCLV2_STIL = 1;
        public const int W5EDITSFCLV2_LD = 2;
        public const int W5EDITSFCLV2_FBD = 3;
        public const int W5EDITSFCLV2_FFLD = 4;

        /// <summary>
        /// These are in the same order as W5EDITN_SFCOPENDEFAULT to W5EDITN_SFCOPENP0 (30 to 34) in
        /// Const. Such a notification minus 30 therefore gives the value here: 32 (Priority 1)
        /// minus 30 is LV2_P1.
        /// </summary>
        public const int LV2_DEFAULT = 0;	// default body used is considered as priority 2
        public const int LV2_NOTE = 1;	// all bodies will be considered as notes
        public const int LV2_P1 = 2;	// body used are considered as priority 1
        public const int LV2_N = 3;	// body used are considered as priority n (n>2)
        public const int LV2_P0 = 4;	// body used are considered as priority 0

        public const int DISPLAY_ALL = 0;
        public const int DISPLAY_NOTE = 1;
        public const int DISPLAY_ACTION = 2;
        #endregion

        #region SFC.Execute
    /// <summary>
    /// The entry points share their names with every other editor's library, so the DLL name alone
    /// selects which native code runs.
    /// </summary>
    [DllImport(@"W5EditFF.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    [DllImport(@"W5EditFF.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(IntPtr hWnd,
                                                Int32 argc,
                                                String[] argv);

    protected override Int32 _Execute(String[] argv) {
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }
    protected override String _GetClassName() {
        return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion

        #region ISO_SFC specific
        public Boolean CreateNewSfcWnd(uint dwStyle,int x,int y,int width,int height,IntPtr hWndParent,uint iID) {
            IntPtr menu = new IntPtr(iID);
            String csClass = this._GetClassName();

            // Creates a visible, bordered child window at 0,0, sized 100 by 100, with a fixed
            // window name. iID is passed as hMenu, which Win32 uses as a child window's control
            // ID. A zero handle means creation failed, for example when the class is not
            // registered.
            m_hWnd = CWnd.CreateWindowEx(0, csClass, "DD95689E-5636-4d4f-A764-638BBFD19B88", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, 100, 100, hWndParent, menu, IntPtr.Zero, IntPtr.Zero);
            return (m_hWnd != IntPtr.Zero);
        }
        #endregion

    }
}
