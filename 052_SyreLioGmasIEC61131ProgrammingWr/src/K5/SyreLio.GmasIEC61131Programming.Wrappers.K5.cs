/*
 * Exposes a native drawing-settings library to managed code through one static class. Each public
 * method forwards its arguments unchanged to one Cdecl export of K5GDI.dll and returns that
 * export's result. .NET strings are marshaled as ANSI, and a returned font name is copied back
 * from a native pointer. The uint constants name numeric identifiers of the type that the style
 * and object parameters take. Two helpers convert between System.Drawing.Color and a packed uint
 * with red in the low byte, green next and blue in bits 16 to 23.
 */
namespace SyreLio.GmasIEC61131Programming.Wrappers.K5 {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///Proxy class for accessing the K5GDI DLL
    ///</summary>
    public class GDI {
        /// <summary>
        /// Style values 0 to 2 have the uint type of SetStyle's parameter. GetStyle returns int, so
        /// comparing its result with these needs a cast.
        /// </summary>
        public const uint GDISTYLE_XP = 0;
        public const uint GDISTYLE_VISTA = 1;
        public const uint GDISTYLE_VS2013 = 2;
        /// <summary>
        /// Identifiers of the uint type that the fnObject and u32Object parameters take. The
        /// numbering has gaps (61 to 69, 73 to 79, 88 to 99), so these cannot be treated as one
        /// contiguous range for loops or array indexing.
        /// </summary>
        public const uint GDI_NORMAL = 1;
        public const uint GDI_BACK_LD = 2;
        public const uint GDI_BACK_SFC = 3;
        public const uint GDI_BACKSELECT_LD = 4;
        public const uint GDI_BACKSELECT_SFC = 5;
        public const uint GDI_GRID_LD = 6;
        public const uint GDI_GRID_SFC = 7;
        public const uint GDI_BACKGHOST = 8;
        public const uint GDI_COMMENT = 9;
        public const uint GDI_MARGIN_LD = 10;
        public const uint GDI_MARGIN_SFC = 11;
        public const uint GDI_DARK_LD = 12;
        public const uint GDI_DARK_SFC = 13;
        public const uint GDI_LIGHT_LD = 14;
        public const uint GDI_LIGHT_SFC = 15;
        public const uint GDI_LEFTRAIL = 16;
        public const uint GDI_CARET_LD = 17;
        public const uint GDI_CARET_SFC = 18;
        public const uint GDI_MODIFIED = 19;
        public const uint GDI_DELETED = 20;
        public const uint GDI_BACKCARET = 21;
        public const uint GDI_TRUE = 22;
        public const uint GDI_FALSE = 23;
        public const uint GDI_LIGHT_FBD = 24;
        public const uint GDI_MARGIN_ST = 25;
        public const uint GDI_BACK_ST = 26;
        public const uint GDI_BACK_IL = 27;
        public const uint GDI_TEXTKEYWORD = 28;
        public const uint GDI_TEXTCONSTANT = 29;
        public const uint GDI_TEXTDEFAULT = 30;
        public const uint GDI_TEXTSELECT = 31;
        public const uint GDI_TEXTSELECTBACK = 32;
        public const uint GDI_TOOLTIP = 33;
        public const uint GDI_STEP_SFC = 34;
        public const uint GDI_TRANS_SFC = 35;
        public const uint GDI_LOCK_SFC = 36;
        public const uint GDI_TOKEN_SFC = 37;
        public const uint GDI_TOOLBARBACK = 38;
        public const uint GDI_TOOLBARCHECK = 39;
        public const uint GDI_TOOLBARSELECTED = 40;
        public const uint GDI_TOOLBARLINE = 41;
        public const uint GDI_TOOLBARHOT = 42;
        public const uint GDI_SPLITTER = 43;
        public const uint GDI_STATUSBACK = 44;
        public const uint GDI_LB_ITEMBACKSELECT = 45;
        public const uint GDI_LB_ITEMTEXTSELECT = 46;
        public const uint GDI_LB_ITEMBACK = 47;
        public const uint GDI_LB_ITEMTEXT = 48;
        public const uint GDI_SECTIONUDFB = 49;
        public const uint GDI_FONTTEXT = 50;
        public const uint GDI_FONTGRAPH = 51;
        public const uint GDI_FONTLEVEL2 = 52;
        public const uint GDI_FONTTOOLBAR = 53;
        public const uint GDI_FONTSTATUS = 54;
        public const uint GDI_FONTWATCH = 55;
        public const uint GDI_FONTDICO = 56;
        public const uint GDI_FONTTREE = 57;
        public const uint GDI_FONTTITLE = 58;
        public const uint GDI_FONTLD = 59;
        public const uint GDI_FONTHEADERTREE = 60;
        public const uint GDI_IMAGEBMP = 70;
        public const uint GDI_IMAGEJPG = 71;
        public const uint GDI_IMAGEGIF = 72;
        public const uint GDI_EDIT_BACKIN = 80;
        public const uint GDI_EDIT_BACKOUT = 81;
        public const uint GDI_EDIT_TEXT = 82;
        public const uint GDI_LB_BACKIN = 83;
        public const uint GDI_LB_BACKOUT = 84;
        public const uint GDI_LB_TEXT = 85;
        public const uint GDI_TREE_PRGSTOPPED = 86;
        public const uint GDI_TREE_PRGPAUSED = 87;
        public const uint GDI_BOOKMARK = 100;
        public const uint GDI_BREAKPOINT = 101;
        public const uint GDI_CURRENTPOS = 102;
        public const uint GDI_DICOGRID = 103;
        public const uint GDI_TYPEERROR = 104;
        public const uint GDI_CONFIGNOTSUPPORTED = 105;
        public const uint GDI_BOOL = 106;
        public const uint GDI_SINT = 107;
        public const uint GDI_USINT = 108;
        public const uint GDI_INT = 109;
        public const uint GDI_UINT = 110;
        public const uint GDI_DINT = 111;
        public const uint GDI_UDINT = 112;
        public const uint GDI_LINT = 113;
        public const uint GDI_REAL = 114;
        public const uint GDI_LREAL = 115;
        public const uint GDI_TIME = 116;
        public const uint GDI_STRING = 117;
        public const uint GDI_ANY = 118;
        public const uint GDI_SPLITTERLIB = 119;
        public const uint GDI_SPLITTERLIBSEL = 120;
        public const uint GDI_SPLITTERSEL = 121;
        public const uint GDI_FBDINSTANCE = 122;
        public const uint GDI_FBDPAGEWIDTH = 123;
        public const uint GDI_FBDLINEPAGEWIDTH = 124;
        public const uint GDI_INVALIDE = 125;
        public const uint GDI_IO = 126;
        public const uint GDI_UNDEF = 127;
        public const uint GDI_WRAPTITLE = 128;
        public const uint GDI_WRAPTITLESEL = 129;
        public const uint GDI_SPLITTER2009 = 130;
        public const uint GDI_WRITEPROTECTED = 131;
        public const uint GDI_BACKSELECT_FFLD = 132;

        /// <summary>
        /// Each import names only the DLL file, so the normal Windows DLL search resolves it on
        /// first call. A missing file throws DllNotFoundException and a missing export throws
        /// EntryPointNotFoundException at that call, not when the class loads. Cdecl must match how
        /// the export was built, or the stack is left unbalanced after the call.
        /// </summary>
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetStyle(uint iStyle);
        /// <summary>
        /// Forwards the style value unchanged; no range check against the GDISTYLE constants
        /// happens here.
        /// </summary>
        public static void SetStyle(uint iStyle) {
            K5GDI_SetStyle(iStyle);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern int K5GDI_GetStyle();
        public static int GetStyle() {
            return K5GDI_GetStyle();
        }
        
        /// <summary>
        /// The bool return uses default marshaling and is read as a 4-byte Win32 BOOL, where any
        /// nonzero value counts as true.
        /// </summary>
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern bool K5GDI_ReloadGDI([MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        /// <summary>
        /// Calls the reload export, so the public name and the native entry point differ. The path
        /// is converted to a null-terminated ANSI string, so characters outside the current code
        /// page do not survive the conversion.
        /// </summary>
        public static bool LoadGDI(string szFile) {
            return K5GDI_ReloadGDI(szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern bool K5GDI_SaveGDI([MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        public static bool SaveGDI(string szFile) {
            return K5GDI_SaveGDI(szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern uint K5GDI_GetDefault(uint fnObject);
        /// <summary>
        /// GetDefaultColor and GetColor call separate exports for the same identifier and return
        /// the packed uint unchanged; pass that value to Colorref2Color to get a Color.
        /// </summary>
        public static uint GetDefaultColor(uint fnObject) {
            return K5GDI_GetDefault(fnObject);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern uint K5GDI_GetColor(uint fnObject);
        public static uint GetColor(uint fnObject) {
            return K5GDI_GetColor(fnObject);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetColor(uint fnObject, uint rgbValue, [MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        /// <summary>
        /// szFile is passed through as an ANSI string. Among the color setters, only SetBlockColor
        /// takes no file argument.
        /// </summary>
        public static void SetColor(uint fnObject, uint rgbValue, string szFile) {
            K5GDI_SetColor(fnObject, rgbValue, szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern bool K5GDI_IsColor(uint u32Object);
        public static bool IsColor(uint u32Object) {
            return K5GDI_IsColor(u32Object);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern uint K5GDI_GetBlockColor([MarshalAsAttribute(UnmanagedType.LPStr)] string szBlock);
        /// <summary>
        /// Blocks and types are looked up by name string rather than by numeric identifier, and the
        /// name goes across as ANSI.
        /// </summary>
        public static uint GetBlockColor(string szBlock) {
            return K5GDI_GetBlockColor(szBlock);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetBlockColor([MarshalAsAttribute(UnmanagedType.LPStr)] string szBlock, uint rgb);
        public static void SetBlockColor(string szBlock, uint rgb) {
            K5GDI_SetBlockColor(szBlock, rgb);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern uint K5GDI_GetTypeColor([MarshalAsAttribute(UnmanagedType.LPStr)] string szType);
        public static uint GetTypeColor(string szType) {
            return K5GDI_GetTypeColor(szType);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetTypeColor([MarshalAsAttribute(UnmanagedType.LPStr)] string szType, uint rgb, [MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        public static void SetTypeColor(string szType, uint rgb, string szFile) {
            K5GDI_SetTypeColor(szType, rgb, szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern System.IntPtr K5GDI_GetFontName(uint fnObject);
        /// <summary>
        /// The export returns a pointer to a native ANSI string. PtrToStringAnsi copies it, up to
        /// the terminating zero, into a new managed string and returns null for a zero pointer. The
        /// wrapper does not free the native buffer.
        /// </summary>
        public static string GetFontName(uint fnObject) {
            IntPtr ptr = K5GDI_GetFontName(fnObject);
            return Marshal.PtrToStringAnsi(ptr);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetFontName(uint fnObject, [MarshalAsAttribute(UnmanagedType.LPStr)] string szFontName, [MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        public static void SetFontName(uint fnObject, string szFontName, string szFile) {
            K5GDI_SetFontName(fnObject, szFontName, szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern int K5GDI_GetFontSize(uint fnObject);
        public static int GetFontSize(uint fnObject) {
            return K5GDI_GetFontSize(fnObject);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern int K5GDI_SetFontSize(uint fnObject, int fontSize, [MarshalAsAttribute(UnmanagedType.LPStr)] string szFile);
        /// <summary>
        /// Unlike the other setters, this one returns the export's int result unchanged; that value
        /// is not interpreted here.
        /// </summary>
        public static int SetFontSize(uint fnObject, int fontSize, string szFile) {
            return K5GDI_SetFontSize(fnObject, fontSize, szFile);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern void K5GDI_SetProductIcon(System.IntPtr hIcon);
        /// <summary>
        /// Icon handles are passed and returned as raw IntPtr values; nothing in this class takes
        /// ownership of them or releases them.
        /// </summary>
        public static void SetProductIcon(IntPtr hIcon) {
            K5GDI_SetProductIcon(hIcon);
        }
        
        [DllImport("K5GDI.dll", CallingConvention=CallingConvention.Cdecl)]
        private static extern System.IntPtr K5GDI_LoadProductIcon(int iVersion);
        public static IntPtr LoadProductIcon(int iVersion) {
            return K5GDI_LoadProductIcon(iVersion);
        }

        public static System.Drawing.Color Colorref2Color(uint colorref)
        {
            
            // Mask-and-shift unpacking: bits 0-7 go to blue_u32, bits 8-15 to green_u32 and bits
            // 16-23 to red_u32, while bits 24-31 are dropped.
            uint blue_u32 = colorref & 0x000000FF;
            uint green_u32 = (colorref & 0x0000FF00) >> 0x8;
            uint red_u32 = (colorref & 0x00FF0000) >> 0x10;

            // FromArgb takes red, green and blue in that order, so the low byte becomes the
            // Color's R and bits 16-23 become its B, with alpha set to 255. Example: 0x00336699
            // gives R=153, G=102, B=51.
            return System.Drawing.Color.FromArgb((int)(blue_u32), (int)(green_u32), (int)(red_u32));
        }

        public static UInt32 Color2Colorref(System.Drawing.Color color)
        {
            // Alpha is dropped. The byte components widen to uint, so each stays within 0-255.
            // Round trip: Color(153,102,51) packs to 0x336699, and Colorref2Color returns the same
            // R, G and B.
            return Color2Colorref(color.R, color.G, color.B);
        }

        public static UInt32 Color2Colorref(uint r, uint g, uint b)
        {
            // Packs red into bits 0-7, green into bits 8-15 and blue into bits 16-23: 153 +
            // 102*256 + 51*65536 = 3368601 = 0x336699. Inputs are not masked, so a value above 255
            // carries into the next component's bits.
            return r + (g << 8) + (b << 16);
        }
    }
}
