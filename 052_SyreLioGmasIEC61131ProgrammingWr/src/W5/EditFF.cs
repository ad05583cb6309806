/*
 * Wraps the editor window backed by W5EditFF.dll. Its mode table mixes contacts, coils and power
 * rails with steps, transitions and macro steps. Class-name lookup and each command are forwarded
 * to that library through the two overridden base hooks, using the handle m_hWnd.
 */
using System;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditFF : Edit {
    #region Mode
    public const int MODE_SELECT	 = (0);	// selection
    public const int MODE_PASTE		 = (1);
    public const int MODE_ARC			 = (2);	// arc selection for cut / or/ vert / and
    public const int MODE_FB			 = (3);	// functions block 
    public const int MODE_VAR			 = (4);	// variables
    public const int MODE_COMMENT	 = (5);	// comment 
    public const int MODE_CORNER		 = (6);
    public const int MODE_BREAK		 = (7);	// break	
    public const int MODE_LABEL		 = (8);	// label  
    public const int MODE_JUMP		 = (9);	// jump
    public const int MODE_CONTACT	 = (10);// contact 
    public const int MODE_OR			 = (11);// or 
    public const int MODE_COIL		 = (12);// coils 
    public const int MODE_LEFTRAIL	 = (13);// left power rail
    public const int MODE_RIGHTRAIL  = (14);// right power rail
    public const int MODE_ISTEP		 = (15);	// initial step
    public const int MODE_STEP		 = (16);	// step
    public const int MODE_TRANS		 = (17);	// transition
    public const int MODE_MACRO		 = (18);	// macro step (IEC61131)
    public const int MODE_INOUT		 = (19);	// IN/OUT association in macro step
			
    /// <summary>
    /// This is the count of modes, one past the highest value, MODE_INOUT (19). A valid mode m
    /// satisfies 0 &lt;= m &lt; NB_MODE. A new mode appended at 20 would need this raised to 21.
    /// </summary>
    public const int NB_MODE		     = (20);
    #endregion

    #region FF.Execute
    /// <summary>
    /// This import has no access modifier, so it is private. Other classes get the class name only
    /// through _GetClassName.
    /// </summary>
    [DllImport(@"W5EditFF.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr GetClassName();

    [DllImport(@"W5EditFF.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                Int32    argc,
                                                String[] argv );
		
    protected override Int32 _Execute(String[] argv) {
      return ExecuteCommand(m_hWnd, argv.Length, argv);
    }
    protected override String _GetClassName() {
      return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion
    }
}
