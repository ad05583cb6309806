using System;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
    /// <summary>
    /// K5DBOpt proxy class
    /// </summary>
    public class DBOpt
    {
        #region function prototypes
        /// <summary>
        /// The native call returns a program handle; the wrappers below pass 0 for the folder
        /// handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5DBOPT.dll", EntryPoint = "K5DBOPT_EditPrg", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern uint _EditPrg(IntPtr hwndParent, string sProjectPath, uint hPrg, uint hFolder, uint dwFlags);
        [System.Runtime.InteropServices.DllImport("K5DBOPT.dll", EntryPoint = "K5DBOPT_EditMult", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool _EditMult(IntPtr hwndParent, string sProjectPath, string sSel, uint dwFlags);
        [System.Runtime.InteropServices.DllImport("K5DBOpt.dll", EntryPoint = "K5DBOPT_EditLibraries", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void EditLibraries(IntPtr hwndParent, string projectPath, UInt32 dwFlags);

        #endregion
        #region constants
        public const UInt32 K5DBOPT_EDIT = 0;
        public const UInt32 K5DBOPT_CREATEPRG = 1;
        public const UInt32 K5DBOPT_READONLY = 2;
        /// <summary>
        /// Only meaningful together with K5DBOPT_CREATEPRG, which limits the dialog to the
        /// parameter page.
        /// </summary>
        public const UInt32 K5DBOPT_PARAMETERS = 4;	// With K5DBOPT_CREATEPRG, parameter dialog only
        public const UInt32 K5DBOPT_UPDATE = 8;
        #endregion

        #region shortcut functions
        /// <summary>
        /// Display the program creation dialog box
        /// </summary>
        /// <param name="hWnd">handle to the parent window</param>
        /// <param name="sProjectPath">Project path</param>
        /// <param name="hPrgParent">handle to the parent program</param>
        /// <returns>New program handle</returns>
        public static uint DisplayCreateProgram(IntPtr hWnd, string sProjectPath, UInt32 hPrgParent = 0U)
        {
            // An empty path returns 0 without opening a dialog. A null path throws here, because
            // Length is read without a null check.
            if (sProjectPath.Length == 0)
                return 0;
            // hPrgParent defaults to 0, which the call passes through as a program with no parent.
            return _EditPrg(hWnd, sProjectPath, hPrgParent, 0/*UNUSED*/, K5DBOPT_CREATEPRG);
        }

        /// <summary>
        /// Dispay the program properties dialog box
        /// </summary>
        /// <param name="hWnd">handle to the parent window</param>
        /// <param name="sProjectPath">Project path</param>
        /// <param name="hPrg">Program handle</param>
        /// <param name="bRO">true to force the read-only mode</param>
        public static uint EditProgramProp(IntPtr hWnd, string sProjectPath, uint hPrg, bool bRO = false)
        {
            // Same rule as for creation: an empty path returns 0 and a null path throws.
            if (sProjectPath.Length == 0)
                return 0;
            // With the read-only flag off the value becomes 0, which equals K5DBOPT_EDIT, so the
            // dialog opens in normal edit mode.
            UInt32 dwF = bRO ? K5DBOPT_READONLY : 0U;
            return _EditPrg(hWnd, sProjectPath, hPrg, 0, dwF);
        }
        #endregion

        /// <summary>
        /// Display the project settings dialog box
        /// </summary>
        /// <param name="hWnd">handle to the parent window</param>
        /// <param name="sProjectPath">Project path</param>
        /// <param name="bReadOnly">true to force the read-only mode</param>
        public static bool EditProjectSettings(IntPtr hWnd, string sProjectPath, bool bReadOnly = false)
        {
            // An empty path gives false without calling the native dialog.
            if (sProjectPath.Length == 0)
                return false;
            UInt32 dwF = bReadOnly ? K5DBOPT_READONLY : 0U;
            // The project path is passed both as the project and as the selection, so the dialog
            // opens on the project itself.
            return _EditMult(hWnd, sProjectPath, sProjectPath, dwF);
        }
    }
}
