/*
 * Wraps the editor window backed by W5EditTL.dll and holds its constant sets: style, filter and
 * file bit masks, sort choices, the TYPE_, TC_ and IDSTL_ code series. Five creation methods each
 * ask the library for its window class, create a child window of that class under the given parent
 * and keep the handle in m_hWnd. The list methods then send named commands with their arguments
 * through the base Execute and ExecuteBool.
 */
using System;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    public class EditTL : Edit {
        /*__ T L _______________________________________________________________________*/

        #region const
        public const UInt32 TL_HIDEHEADER           = (0x00000001);
        /// <summary>
        /// Together with TL_HIDEHEADER above, these style bits are distinct powers of two from 0x1
        /// to 0x4000, so they combine with OR. For example, TL_HASLINES | TL_LINESATROOT |
        /// TL_HASBUTTONS is 0x380.
        /// </summary>
        public const UInt32 TL_DISABLEDND           = (0x00000002);
        public const UInt32 TL_NOTOOLTIP            = (0x00000004);
        public const UInt32 TL_NOHORZSCROLL         = (0x00000008);
        public const UInt32 TL_COMMENTWITHNAME      = (0x00000010);
        public const UInt32 TL_MULTISEL             = (0x00000020);
        public const UInt32 TL_ONESELSELECTION      = (0x00000040);
        public const UInt32 TL_HASLINES             = (0x00000080);
        public const UInt32 TL_LINESATROOT          = (0x00000100);
        public const UInt32 TL_HASBUTTONS           = (0x00000200);
        public const UInt32 TL_SHOWSELALWAYS        = (0x00000400);
        public const UInt32 TL_DISABLEHEADERRESIZE  = (0x00000800);
        public const UInt32 TL_AUTOEDIT             = (0x00001000);
        public const UInt32 TL_HOTHEADER            = (0x00002000);
        public const UInt32 TL_DISABLEHEADERVERTRESIZE = (0x00004000);

        /// <summary>
        /// The filter bits are powers of two from 0x1 to 0x10; TLFILTER_ONLYGLOBAL |
        /// TLFILTER_HIDEINSTANCE is 0xC. TLFILTER_HIDESTRUCT has the same value, 2, as
        /// Const.TLFILTER_HIDESTRUCT. TLFILTER_ONLYSTRUCTURE shares the value 1 with
        /// Const.TLFILTER_SHOWSTRUCT.
        /// </summary>
        public const UInt32 TLFILTER_ONLYSTRUCTURE  = (0x00000001);
        public const UInt32 TLFILTER_HIDESTRUCT     = (0x00000002);
        public const UInt32 TLFILTER_HIDEINSTANCE   = (0x00000004);
        public const UInt32 TLFILTER_ONLYGLOBAL     = (0x00000008);
        public const UInt32 TLFILTER_ONLYSINGLETYPE = (0x00000010);

        /// <summary>
        /// The file bits run from 0x1 to 0x40. TLFILE_NONE has no bits, so test it by equality,
        /// because mask &amp; TLFILE_NONE is always zero.
        /// </summary>
        public const UInt32 TLFILE_NONE            = (0x00000000);
        public const UInt32 TLFILE_SPY             = (0x00000001);
        public const UInt32 TLFILE_RECIPE          = (0x00000002);
        public const UInt32 TLFILE_GRAPHICS        = (0x00000004);
        public const UInt32 TLFILE_SIGNAL          = (0x00000008);
        public const UInt32 TLFILE_STRINGTABLE     = (0x00000010);
        public const UInt32 TLFILE_CURVE           = (0x00000020);
        public const UInt32 TLFILE_IEC850          = (0x00000040);

        /// <summary>
        /// Sort choices are plain values 0 to 2 and are meant to be compared, not combined.
        /// </summary>
        public const Int32 TLSORT_NONE = 0;
        public const Int32 TLSORT_ALPHABETIC = 1;
        public const Int32 TLSORT_EXEC = 2;

        /// <summary>
        /// These are consecutive codes from NO_TYPE (0) to TYPE_CELL (16), so they are single
        /// values rather than flags. OR-ing them would be ambiguous: TYPE_NAME | TYPE_TYPE gives 3,
        /// which is TYPE_DIM.
        /// </summary>
        public const Int32 NO_TYPE = (0);
        public const Int32 TYPE_NAME = (1);
        public const Int32 TYPE_TYPE = (2);
        public const Int32 TYPE_DIM = (3);
        public const Int32 TYPE_ATTR = (4);
        public const Int32 TYPE_INIT = (5);
        public const Int32 TYPE_ALIAS = (6);
        public const Int32 TYPE_COMM = (7);
        public const Int32 TYPE_VALUE = (8);
        public const Int32 TYPE_SYB = (9);
        public const Int32 TYPE_PROPS = (10);
        public const Int32 TYPE_CUSTOM = (11);
        public const Int32 TYPE_ADD = (12);						// special line for "Add new Variables"
        public const Int32 TYPE_ITEM = (13);		// array item
        public const Int32 TYPE_VARUSERGROUP = (14);		// only global var_config
        public const Int32 TYPE_CONTENT = (15);		// main struct GRAPHIQUE
        public const Int32 TYPE_CELL = (16);		// cell GRAPHIQUE
        /// <summary>
        /// These are also consecutive single values, from TC_NONE (0) to TC_EDITMULTI (20).
        /// TC_GRID1 (19) sits after TC_NOTIF, not next to TC_GRID2 (14).
        /// </summary>
        public const Int32 TC_NONE                   = (0);
        public const Int32 TC_EDIT                   = (1);
        public const Int32 TC_COLOR                  = (2);
        public const Int32 TC_FILEPATH               = (3);
        public const Int32 TC_ENUM                   = (4);
        public const Int32 TC_SELECTVAR              = (5);
        public const Int32 TC_FONTNAME               = (6);
        public const Int32 TC_FONTSIZE               = (7);
        public const Int32 TC_CHECK                  = (8);
        public const Int32 TC_SPIN                   = (9);
        public const Int32 TC_BITMAP                 = (10);
        public const Int32 TC_PROGRESS               = (11);
        public const Int32 TC_ENUMEDIT               = (12);
        public const Int32 TC_MAGNETO                = (13);
        public const Int32 TC_GRID2                  = (14);
        public const Int32 TC_PASSWORD               = (15);
        public const Int32 TC_BASEFILE               = (16);
        public const Int32 TC_OEM                    = (17);
        public const Int32 TC_NOTIF                  = (18);
        public const Int32 TC_GRID1                  = (19);
        public const Int32 TC_EDITMULTI              = (20);			// only variables init
        public const Int32 IDSTL_OK                  = (0);
        public const Int32 IDSTL_CANCEL              = (1);
        public const Int32 IDSTL_HELP                = (2);
        #endregion

        #region TL.Execute
    
    /// <summary>
    /// The export names match the other editor libraries, so W5EditTL.dll is what selects this
    /// window class.
    /// </summary>
    [DllImport(@"W5EditTL.dll", EntryPoint = "K5GetClassName", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetClassName();

    [DllImport(@"W5EditTL.dll", EntryPoint = "K5ExecuteCommand", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 ExecuteCommand(	IntPtr   hWnd,
                                                Int32    argc,
                                                String[] argv );
		
    /// <summary>
    /// Sends the command with the handle from the most recent successful or failed creation, since
    /// each Create method overwrites m_hWnd.
    /// </summary>
    protected override Int32 _Execute(String[] argv){
        return ExecuteCommand(m_hWnd,argv.Length,argv);
    }
    protected override String _GetClassName() {
        return Marshal.PtrToStringAnsi(GetClassName());
    }
    #endregion

        #region NewWindow

        /// <summary>
        /// Makes a visible, bordered child window at 0,0, sized 100 by 100, whose class comes from
        /// _GetClassName. iID is passed as hMenu, which Win32 treats as the child's control ID. The
        /// result is false when CreateWindowEx returns a zero handle. All five creation methods use
        /// the same class; apart from the size, only the window name string differs between them.
        /// </summary>
        public Boolean CreateGraphic(uint dwStyle,int x,int y,int width,int height,IntPtr hWndParent,uint iID ){
            IntPtr menu		= new IntPtr(iID);
            String csClass	= this._GetClassName();

            m_hWnd = CWnd.CreateWindowEx( 0, csClass, "7FD1EE27-77A8-4a6c-8B4E-2B65E125DF7D", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, 100, 100,
                                     hWndParent, menu, IntPtr.Zero, IntPtr.Zero );
            return (m_hWnd != IntPtr.Zero);
        }
        /// <summary>
        /// Same steps as CreateGraphic, except that width and height are passed through instead of
        /// the fixed 100 by 100. For example, 300 and 200 give a 300 by 200 window at 0,0.
        /// </summary>
        public Boolean CreateProperties(uint dwStyle,int x,int y,int width,int height,IntPtr hWndParent,uint iID){
            IntPtr menu		= new IntPtr(iID);
            String csClass	= this._GetClassName();

            m_hWnd = CWnd.CreateWindowEx(0, csClass, "D044821C-EC19-4a84-9F49-C5F0434504AD", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, width, height, hWndParent, menu, IntPtr.Zero, IntPtr.Zero);

            return (m_hWnd != IntPtr.Zero);
        }

        /// <summary>
        /// Overrides the base Edit CreateDico, so a caller holding an Edit reference to this object
        /// gets this window class from W5EditTL.dll. Unlike the others, it uses a readable window
        /// name.
        /// </summary>
        public override Boolean CreateDico(uint dwStyle, int x, int y, int width, int height, IntPtr hWndParent, uint iID ){
          IntPtr menu		= new IntPtr(iID);
          String csClass	= this._GetClassName();

          m_hWnd = CWnd.CreateWindowEx( 0, csClass, "W5EDITTL_DICO", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, 100, 100,
          hWndParent, menu, IntPtr.Zero, IntPtr.Zero );
          return (m_hWnd != IntPtr.Zero);
        }

        /// <summary>
        /// Same shape as CreateGraphic at 100 by 100, differing only in the window name string
        /// passed.
        /// </summary>
        public Boolean CreateSpylict(uint dwStyle,int x,int y,int width,int height,IntPtr hWndParent,uint iID) {
            IntPtr menu		= new IntPtr(iID);
            String csClass	= this._GetClassName();

            m_hWnd = CWnd.CreateWindowEx( 0, csClass, "88436D06-4A09-49c1-B066-E08BD110CCFD", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, 100, 100,
                                     hWndParent, menu, IntPtr.Zero, IntPtr.Zero );
            return (m_hWnd != IntPtr.Zero);
        }

        /// <summary>
        /// Same shape as CreateGraphic at 100 by 100, differing only in the window name string
        /// passed.
        /// </summary>
        public Boolean CreateRecipe(uint dwStyle,int x,int y,int width,int height,IntPtr hWndParent,uint iID) {
            IntPtr menu		= new IntPtr(iID);
            String csClass	= this._GetClassName();

            m_hWnd = CWnd.CreateWindowEx( 0, csClass, "004DD65A-25E8-463c-9A61-4324C85CC4B2", CWnd.WS_CHILD | CWnd.WS_VISIBLE | CWnd.WS_BORDER, 0, 0, 100, 100,
                                     hWndParent, menu, IntPtr.Zero, IntPtr.Zero );
            return (m_hWnd != IntPtr.Zero);
        }
        #endregion

        #region Lists
        /// <summary>
        /// Dictionary, spy list and recipe commands; groups and variables are named as in the
        /// project database.
        /// </summary>
        public void SetStyle(uint style) { Execute("SetStyle", style); }
        /// <summary>
        /// Each wrapper sends a command name, then its arguments in parameter order, through
        /// Execute, or through ExecuteBool when a Boolean is returned. The names are plain strings,
        /// so a misspelling is not caught at compile time.
        /// </summary>
        public void SetFilter(uint filter) { Execute("SetFilter", filter); }
        public void FilterGroup(String groups) { Execute("FilterGroup", groups); }
        public void FocusGroup(String group) { Execute("FocusGroup", group); }
        public void FocusVar(String group, String name) { Execute("FocusVar", group, name); }
        /// <summary>
        /// The command result is cast to uint before it is returned as the ID.
        /// </summary>
        public uint GetSelVarID() { return (uint)Execute("GetSelVarID"); }
        public uint GetGroupID() { return (uint)Execute("GetGroupID"); }
        public Boolean IsEnable() { return ExecuteBool("IsEnable"); }
        public void SetEnable(bool enable) { Execute("SetEnable", enable); }
        public void InsertItem(bool select, String item) { Execute("InsertItem", select, item); }
        /// <summary>
        /// InsertStructure does not consult CanInsertStructure itself; any check has to be made by
        /// the caller first.
        /// </summary>
        public Boolean CanInsertStructure() { return ExecuteBool("CanInsertStructure"); }
        public void InsertStructure() { Execute("InsertStructure"); }
        /// <summary>
        /// Likewise, Sort does not call CanSort for the same column; pairing the two is left to the
        /// caller.
        /// </summary>
        public Boolean CanSort(int column) { return ExecuteBool("CanSort", column); }
        public void Sort(int column) { Execute("Sort", column); }
        /// <summary>
        /// Both strings go to the command unchanged, graphic object first, then properties.
        /// </summary>
        public void SetGraphicProperties(String graphicObject, String properties) { Execute("SetGraphicProperties", graphicObject, properties); }
        #endregion
    }
}
