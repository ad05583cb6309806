/*
 * Gives managed code access to the native K5MW.dll library: one static-only class pairs a table of
 * numeric codes and angle-bracketed name strings with P/Invoke declarations for the library's
 * exports. Every import uses the cdecl convention and ANSI string conversion. Most calls carry
 * UInt32 handles for a client and a project, and some carry loop IDs in place of symbol names.
 * Exports that return a C string are declared private with an IntPtr result and reached through
 * public wrappers at the end, each of which copies the native text into a managed string. The
 * class keeps no state of its own, so any order the calls need is whatever the native library
 * requires.
 */
using System;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5 {
  using System.Runtime.InteropServices;

  /// <summary>
  /// Holds only constants and static members, so an instance would carry nothing; callers write
  /// MW.Connect(...), MW.K5MW_OK and so on. The DLL is located and loaded on the first call into
  /// any import, so a missing K5MW.dll surfaces as DllNotFoundException at that call, and a missing
  /// export as EntryPointNotFoundException, not at startup.
  /// </summary>
  public class MW {
    /// <summary>
    /// Codes from K5MW_OK to K5MWPSW_NEW form one unbroken run from 0 to 97 under mixed prefixes,
    /// so every value in that range is taken. Although declared Int32, they can be passed straight
    /// to UInt32 parameters such as GetMessage(dwRC), because C# converts a non-negative int
    /// constant to uint implicitly. For the same reason, comparing a UInt32 result against one
    /// needs no cast.
    /// </summary>
    public const Int32 K5MW_OK = 0;
    public const Int32 K5MWERR_INTERNAL = 1;
    public const Int32 K5MWERR_UNKNOWNCLIENT = 2;
    public const Int32 K5MWERR_UNKNOWNPROJECT = 3;
    public const Int32 K5MWERR_UNKNOWNSYMBOL = 4;
    public const Int32 K5MWERR_LOOPIDUSED = 5;
    public const Int32 K5MWERR_UNKNOWNLOOP = 6;
    public const Int32 K5MWERR_NOCOMMOK = 7;
    public const Int32 K5MWSTAT_CNXOK = 8;
    public const Int32 K5MWSTAT_CNXINVALID = 9;
    public const Int32 K5MWSTAT_CNXLOGON = 10;
    public const Int32 K5MWSTAT_CNXLOGOFF = 11;
    public const Int32 K5MWSTAT_CNXNOAPP = 12;
    public const Int32 K5MWSTAT_CNXOTHERAPP = 13;
    public const Int32 K5MWSTAT_CNXCOMMERROR = 14;
    public const Int32 K5MWSTAT_APPRUN = 15;
    public const Int32 K5MWSTAT_APPSTOP = 16;
    public const Int32 K5MWSTAT_APPSFCBREAK = 17;
    public const Int32 K5MWSTAT_APPERROR = 18;
    public const Int32 K5MWSTAT_APPINVALID = 19;
    public const Int32 K5MWPRGSTAT_INACTIVE = 20;
    public const Int32 K5MWPRGSTAT_ACTIVE = 21;
    public const Int32 K5MWPRGSTAT_FROZEN = 22;
    public const Int32 M5MWBUT_FORCE = 23;
    public const Int32 M5MWBUT_TRUE = 24;
    public const Int32 M5MWBUT_FALSE = 25;
    public const Int32 M5MWBUT_LOCK = 26;
    public const Int32 M5MWBUT_UNLOCK = 27;
    public const Int32 M5MWBUT_STARTTIMER = 28;
    public const Int32 M5MWBUT_STOPTIMER = 29;
    public const Int32 M5MWBUT_BREAKSTEP = 30;
    public const Int32 M5MWBUT_REMBREAKSTEP = 31;
    public const Int32 M5MWBUT_FORCETRANS = 32;
    public const Int32 M5MWBUT_BREAKTRANS = 33;
    public const Int32 M5MWBUT_REMBREAKTRANS = 34;
    public const Int32 M5MWBUT_STARTPROG = 35;
    public const Int32 M5MWBUT_STOPPROG = 36;
    public const Int32 M5MWBUT_SUSPENDPROG = 37;
    public const Int32 M5MWBUT_RESTARTPROG = 38;
    /// <summary>
    /// The numbering resumes at 39 after the M5MWBUT_ entries, so the prefixes do not occupy
    /// separate numeric ranges; look a value up by name rather than assuming a range per prefix.
    /// </summary>
    public const Int32 K5MWERR_BADDINTVALUE = 39;
    public const Int32 K5MWERR_BADREALVALUE = 40;
    public const Int32 K5MWERR_BADTIMEVALUE = 41;
    public const Int32 K5MWERR_BADSTRINGVALUE = 42;
    public const Int32 K5MWSTAT_MISSRSC = 43;
    public const Int32 K5MWPSW_PASSWORD = 44;
    public const Int32 K5MWPSW_REMEMBER = 45;
    public const Int32 K5MWPSW_OK = 46;
    public const Int32 K5MWPSW_CANCEL = 47;
    public const Int32 K5MWUP_CANTSTORE = 48;
    public const Int32 K5MWUP_CAPTION = 49;
    public const Int32 K5MWUP_NOCNX = 50;
    public const Int32 K5MWUP_CANTUPLOAD = 51;
    public const Int32 K5MWUP_PROGRESS = 52;
    public const Int32 K5MWUP_ERRORS = 53;
    public const Int32 K5MWUP_CANCEL = 54;
    public const Int32 K5MWUP_CLOSE = 55;
    public const Int32 K5MWUP_COMPLETE = 56;
    public const Int32 K5MWSTAT_APP = 57;
    public const Int32 K5MWSTAT_BADVERS = 58;
    public const Int32 K5MWSTAT_APPSTEPPING = 59;
    public const Int32 K5MWERR_FTBUSY = 60;
    public const Int32 K5MWERR_FTOPENREADLOCAL = 61;
    public const Int32 K5MWERR_FTRETCODE = 62;
    public const Int32 K5MWERR_FTFRAME = 63;
    public const Int32 K5MWERR_FTOPENWRITELOCAL = 64;
    public const Int32 K5MWERR_FTWRITELOCAL = 65;
    public const Int32 K5MWERR_FTCRC = 66;
    public const Int32 K5MWERR_FTCONNECTION = 67;
    public const Int32 K5MWERR_FTREGISTERCLASS = 68;
    public const Int32 K5MWERR_FTCREATECALLBACK = 69;
    public const Int32 K5MWERR_FTMWCONNECT = 70;
    public const Int32 K5MWERR_FTMWOPEN = 71;
    public const Int32 K5MWERR_FTMWOBJ = 72;
    public const Int32 K5MWERR_FTTIMEOUT = 73;
    public const Int32 K5MWERR_FTT5_UNKNOWN = 74;
    public const Int32 K5MWERR_FTT5_OPENWRITE = 75;
    public const Int32 K5MWERR_FTT5_WRITE = 76;
    public const Int32 K5MWERR_FTT5_CLOSE = 77;
    public const Int32 K5MWERR_FTT5_OPENREAD = 78;
    public const Int32 K5MWERR_FTT5_READ = 79;
    public const Int32 K5MWERR_FTT5_DELETE = 80;
    public const Int32 K5MWERR_FTT5_OPENDIR = 81;
    public const Int32 K5MWERR_FTT5_CLOSEDIR = 82;
    public const Int32 K5MWERR_FTT5_GETDIR = 83;
    public const Int32 K5MWERR_FTABORT = 84;
    public const Int32 K5MWFT_LOAD = 85;
    public const Int32 K5MWFT_FROM = 86;
    public const Int32 K5MWFT_TO = 87;
    public const Int32 K5MWERR_BADSYNTAX = 88;
    public const Int32 K5MWERR_BUSY = 89;
    public const Int32 K5MWERR_BKPROMPT = 90;
    public const Int32 K5MWERR_BKERROR = 91;
    public const Int32 K5MWERR_LKPROMPT = 92;
    public const Int32 K5MWERR_LKERROR = 93;
    public const Int32 K5MWDLG_LISTLOCK = 94;
    public const Int32 K5MWDLG_UNLOCKALL = 95;
    public const Int32 K5MWPSW_OLD = 96;
    public const Int32 K5MWPSW_NEW = 97;
    /// <summary>
    /// Event codes restart at 1, so K5MWEV_CHANGE shares the value 1 with K5MWERR_INTERNAL and
    /// K5MWOBJ_CLIENT. A bare 2 could equally be K5MWERR_UNKNOWNCLIENT, K5MWEV_STATUS or
    /// K5MWOBJ_PROJECT, and can only be read once it is known which set produced it.
    /// </summary>
    public const Int32 K5MWEV_CHANGE = 1;
    public const Int32 K5MWEV_STATUS = 2;
    public const Int32 K5MWEV_TIMING = 3;
    public const Int32 K5MWEV_PROGRESS = 4;
    public const Int32 K5MWEV_OBJREAD = 5;
    public const Int32 K5MWEV_POLL = 6;
    public const Int32 K5MWEV_UPLOAD = 7;
    public const Int32 K5MWEV_EASTATUS = 8;
    public const Int32 K5MWEV_EASUBSCRIBEFAIL = 9;
    public const Int32 K5MWEV_EAEVENT = 10;
    public const Int32 K5MWEV_EASYSEVENT = 11;
    public const Int32 K5MWEV_LOADCOMPLETE = 12;
    public const Int32 K5MWEV_CHANGEOK = 13;
    /// <summary>
    /// The brackets set these names apart from IEC 61131-3 identifiers, which consist only of
    /// letters, digits and underscores. A String argument holding one of them goes through the same
    /// ANSI conversion as any other.
    /// </summary>
    public const String K5MW_LOCALAPPNAME = "<LocalAppName>";
    public const String K5MW_LOCALAPPVERS = "<LocalAppVers>";
    public const String K5MW_LOCALAPPCODECRC = "<LocalAppCodeCrc>";
    public const String K5MW_LOCALAPPDATACRC = "<LocalAppDataCrc>";
    public const String K5MW_LOCALAPPTIMESTAMP = "<LocalAppTimeStamp>";
    public const String K5MW_TARGETAPPNAME = "<TargetAppName>";
    public const String K5MW_TARGETAPPVERS = "<TargetAppVers>";
    public const String K5MW_TARGETAPPCODECRC = "<TargetAppCodeCrc>";
    public const String K5MW_TARGETAPPDATACRC = "<TargetAppDataCrc>";
    public const String K5MW_TARGETAPPTIMESTAMP = "<TargetAppTimeStamp>";
    public const String K5MW_TARGETCODESUFFIX = "<TargetCodeSuffix>";
    public const String K5MW_CNXSTATUS = "<CnxStatus>";
    public const String K5MW_APPSTATUS = "<AppStatus>";
    public const String K5MW_MAINSTATUS = "<MainStatus>";
    public const String K5MW_APPFLAGS = "<AppFlags>";
    public const String K5MW_CYCLECURRENT = "<CycleCurrent>";
    public const String K5MW_CYCLEALLOWED = "<CycleAllowed>";
    public const String K5MW_CYCLEMAXIMUM = "<CycleMaximum>";
    public const String K5MW_CYCLEOVERFLOW = "<CycleOverflow>";
    public const String K5MW_STEPPINGPOSITION = "<SteppingPosition>";
    public const String K5MW_SYSFLAGSEX = "<SysFlagsEx>";
    public const String K5MW_SYSCAPS1 = "<SysCaps1>";
    public const String K5MW_SYSCAPS2 = "<SysCaps2>";
    /// <summary>
    /// From here the bracketed text is upper case with a SYS prefix, and the constant name does not
    /// always match its text: K5MW_LOCKLST holds "&lt;SYSLOCKLST&gt;" and K5MW_HEAPF holds
    /// "&lt;SYSHEAPFREE&gt;". Search by constant name when tracing uses, and by the literal when
    /// matching text.
    /// </summary>
    public const String K5MW_SYSVERS = "<SYSVERS>";
    public const String K5MW_SYSFB = "<SYSFB>";
    public const String K5MW_SYSFBNX = "<SYSFBNX>";
    public const String K5MW_SYSNAME = "<SYSNAME>";
    public const String K5MW_SYSAUTHOR = "<SYSAUTHOR>";
    public const String K5MW_SYSOXC = "<SYSOXC>";
    public const String K5MW_LOCKLST = "<SYSLOCKLST>";
    public const String K5MW_DBSIZE = "<SYSDBSIZE>";
    public const String K5MW_HEAPF = "<SYSHEAPFREE>";
    public const String K5MW_ELAPSEDS = "<SYSELAPSEDS>";
    public const String K5MW_ELAPSEDMS = "<SYSELAPSEDMS>";
    /// <summary>
    /// Object-kind values numbered from 1, overlapping numerically with the event codes and the low
    /// status codes. A UInt32 result such as GetKindOfObject's compares with them directly, without
    /// a cast.
    /// </summary>
    public const Int32 K5MWOBJ_CLIENT = 1;
    public const Int32 K5MWOBJ_PROJECT = 2;
    public const Int32 K5MWOBJ_UPLOAD = 3;
    /// <summary>
    /// Two distinct single-bit values, so they combine with bitwise OR without clashing:
    /// K5MW_POLLEVENTS | K5MW_QUIETMODE is 0x00001001, and (flags &amp; K5MW_QUIETMODE) != 0 tests
    /// one bit regardless of the other. Both are already UInt32, so they fit any UInt32 flags
    /// parameter without a cast.
    /// </summary>
    public const UInt32 K5MW_POLLEVENTS = 0x00000001;
    public const UInt32 K5MW_QUIETMODE = 0x00001000;
    /// <summary>
    /// Typed UInt16, unlike the Int32 constants around it; it widens implicitly to int, so it works
    /// directly as an array length or a StringBuilder capacity.
    /// </summary>
    public const UInt16 K5NETMAX_VALUEBUFF = 257;
    public const Int32 K5MWMAX_INDEXSTR = 20;
    /// <summary>
    /// K5NETBKP_VIEW (3) contains the bit of K5NETBKP_SIMPLE (1), so a mask test (x &amp;
    /// K5NETBKP_SIMPLE) != 0 is true for both; compare with == to tell them apart. K5NETBKP_DELETED
    /// is 0, so no mask test can detect it.
    /// </summary>
    public const UInt32 K5NETBKP_DELETED = 0;
    public const UInt32 K5NETBKP_SIMPLE = 1;
    public const UInt32 K5NETBKP_VIEW = 3;

    #region Extern functions
    /// <summary>
    /// All imports below follow one pattern. EntryPoint names the exported symbol, so the C# name
    /// can differ (GetKindOfObject binds to K5MW_GetKindOfObject). Cdecl makes the caller pop the
    /// arguments. CharSet.Ansi converts each String to a zero-terminated string in the system ANSI
    /// code page, where characters outside that code page may be replaced.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetKindOfObject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 GetKindOfObject(UInt32 dwID);
    /// <summary>
    /// Declared private with an IntPtr result, as are ten other imports; GetStringValue also
    /// returns IntPtr but is public. Declaring the return as String would make the marshaller free
    /// the pointer with CoTaskMemFree after copying it. Returning IntPtr leaves the memory with the
    /// DLL, and the public GetMessage below makes the copy.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetMessage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetMessage(UInt32 dwRC);
    /// <summary>
    /// Each String argument is copied into a temporary ANSI buffer that exists only for the
    /// duration of the call; szClient therefore carries text in only.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Connect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Connect(IntPtr hWnd, UInt32 uMsg, UInt32 flags, UInt32 data, String szClient);
    /// <summary>
    /// The IntPtr handles are passed as bare pointer-sized values. The marshaller does not keep the
    /// owning controls alive, so those controls have to outlive any use the library makes of the
    /// handles after this call returns.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SubscribeToLog", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 SubscribeToLog(UInt32 hClient, IntPtr hwndLogListbox, IntPtr hwndTraceListbox);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SetCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 SetCallback(UInt32 hClient, IntPtr hwndCallback, UInt32 msgCallback);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Disconnect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void Disconnect(UInt32 hClient);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetClientName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetClientName(UInt32 hClient);
    /// <summary>
    /// The Boolean result is marshalled by default as a 4-byte Win32 BOOL, where any non-zero value
    /// reads as true. szDriver and szSettings are StringBuilders, which marshal in and out: their
    /// current text goes in, and the library writes into a buffer sized by their Capacity. Set
    /// Capacity large enough before the call.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_EditSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean EditSettings(IntPtr hWnd, String szProjectPath, StringBuilder szDriver, StringBuilder szSettings);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_FindProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 FindProject(String szProjectPath);
    /// <summary>
    /// Takes dwPassword first, ahead of hClient; after it come the same parameters, in the same
    /// order, as OpenProject.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_OpenProjectPass", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 OpenProjectPass(UInt32 dwPassword, UInt32 hClient, String szProjectPath, String szCommDriver, String szCommSetup, UInt32 dwTargetID, UInt32 dwProtocol);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_OpenProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 OpenProject(UInt32 hClient, String szProject, String szDriver, String szSetup, UInt32 id, UInt32 protocol);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_CloseProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CloseProject(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_IsCommOK", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 IsCommOK(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_IsSimulMode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 IsSimulMode(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_AcceptAppCtl", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 AcceptAppCtl(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Log", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Log(UInt32 hClient, UInt32 hProject, String szLog);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_HasBreakpoints", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 HasBreakpoints(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SetHexMode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetHexMode(UInt32 hClient, UInt32 hProject, UInt32 dwHexMode);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetHexMode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 GetHexMode(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Prompt", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _Prompt(UInt32 hClient, UInt32 hProject, String szCommand, String szParent);
    /// <summary>
    /// bEnable is marshalled as a 4-byte BOOL, with true becoming 1 and false 0.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_EnableBkCheck", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void EnableBkCheck(UInt32 hClient, UInt32 hProject, Boolean bEnable);
    /// <summary>
    /// Both ref arguments are passed as pointers to 4-byte values that the native code may write.
    /// C# requires them to be assigned before the call, and the public GetStatus below passes the
    /// caller's variables straight through.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetStatus(UInt32 hClient, UInt32 hProject, ref UInt32 pdwCnxStatus, ref UInt32 pdwAppStatus);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Execute", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Execute(UInt32 hClient, UInt32 hProject, String sCommand);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_CanForce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 CanForce(UInt32 hClient, UInt32 hProject, string szSymbol, string szValue);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Control", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Control(UInt32 hClient, UInt32 hProject, IntPtr hwndParent, UInt32 x, UInt32 y, String szSymbol, String szParentSymbol, UInt32 dwFlags);
    /// <summary>
    /// szValue is an in/out buffer: its text goes in, and whatever the library writes within
    /// Capacity comes back, so give it room beyond its current length.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_EditValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 EditValue(UInt32 hClient, UInt32 hProject, IntPtr hwndParent, UInt32 x, UInt32 y, String szSymbol, String szParentSymbol, StringBuilder szValue, UInt32 dwFlags);
    /// <summary>
    /// Subscribe takes a loop number from the caller alongside the symbol and parent names.
    /// Unsubscribe takes only the loop number, and the GetID* reads below take an hLoop or hLoopID
    /// in place of names.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Subscribe", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Subscribe(UInt32 hClient, UInt32 hProject, UInt32 loop, String syb, String parent);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_Unsubscribe", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 Unsubscribe(UInt32 hClient, UInt32 hProject, UInt32 loop);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_IsSymbolHexOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean IsSymbolHexOn(UInt32 hClient, UInt32 hProject, String szSymbol, String szParentSymbol);
    /// <summary>
    /// Unlike the string-returning imports above, this one is public and returns the raw IntPtr
    /// with no wrapper, so callers convert it themselves, for example with Marshal.PtrToStringAnsi.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetStringValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetStringValue(UInt32 hClient, UInt32 hProject, String syb, String parent);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetDumpValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetDumpValue(UInt32 hClient, UInt32 hProject, String szSymbol, String szParentSymbol);
    /// <summary>
    /// arrValue is a blittable Byte[], passed as a pointer to its pinned first element with no
    /// length, so native writes show up in the array but the library is never told its size; the
    /// caller has to size it for whatever the call writes. bValid and bLocked come back through the
    /// ref arguments, separate from the UInt32 result.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetBinValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 GetBinValue(UInt32 hClient, UInt32 hProject, String syb, String parent, Byte[] arrValue, ref UInt32 bValid, ref UInt32 bLocked);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetIDStringValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetIDStringValue(UInt32 hClient, UInt32 hProject, UInt32 hLoop);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetIDBinValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 GetIDBinValue(UInt32 hClient, UInt32 hProject, UInt32 hLoopID, Byte[] arrValue, ref UInt32 bValid, ref UInt32 bLocked);
    /// <summary>
    /// The Int32 result has no spare value to signal trouble, since 0 or -1 are ordinary values;
    /// the state of the read comes back only through bValid and bLocked.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetLongValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 GetLongValue(UInt32 hClient, UInt32 hProject, String szSymbol, String szParentSymbol, ref UInt32 bValid, ref UInt32 bLocked);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetIDLongValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 GetIDLongValue(UInt32 hClient, UInt32 hProject, UInt32 hLoopID, ref UInt32 bValid, ref UInt32 bLocked);
    /// <summary>
    /// Same shape as GetLongValue, with a Double result and the same two ref flags;
    /// GetIDDoubleValue below is its loop-ID form.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetDoubleValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Double GetDoubleValue(UInt32 hClient, UInt32 hProject, String szSymbol, String szParentSymbol, ref UInt32 bValid, ref UInt32 bLocked);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetIDDoubleValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Double GetIDDoubleValue(UInt32 hClient, UInt32 hProject, UInt32 hLoopID, ref UInt32 bValid, ref UInt32 bLocked);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetIDBoolAlias", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetIDBoolAlias(UInt32 hClient, UInt32 hProject, UInt32 hLoopID, UInt32 dwValue);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_FindSymbolByName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 FindSymbolByName(UInt32 hClient, UInt32 hProject, String szSymbol);
    /// <summary>
    /// szBuffer receives the formatted text in place, limited by its Capacity, while the UInt32
    /// result comes back separately.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_FormatSymbolIndex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 FormatSymbolIndex(UInt32 hClient, UInt32 hProject, String szSymbol, UInt32 dwRawIndex, StringBuilder szBuffer);
    /// <summary>
    /// UPDialog1 and CheckDialogBox bind to exports with a K5MWUP_ prefix, unlike the K5MW_ prefix
    /// used elsewhere. No C# name here carries a prefix, so match imports to the DLL's exports by
    /// EntryPoint.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MWUP_Dialog1", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 UPDialog1(IntPtr hwndParent, String szDstFile, String szDriver, String szConf);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_IsDebugInfoAvailable", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 IsDebugInfoAvailable(UInt32 hClient, UInt32 hProject);
    /// <summary>
    /// This and SubscribeToBreakpoints take only a first loop ID. The call-stack reads below take
    /// the same hFirstLoopID plus a count, dwNbLoop.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SubscribeToCallStack", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 SubscribeToCallStack(UInt32 hClient, UInt32 hProject, UInt32 hFirstLoopID);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SubscribeToBreakpoints", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 SubscribeToBreakpoints(UInt32 hClient, UInt32 hProject, UInt32 hFirstLoopID);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetCallStackString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetCallStackString(UInt32 hClient, UInt32 hProject, UInt32 hFirstLoopID, UInt32 dwNbLoop);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetCallStackLB", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 GetCallStackLB(UInt32 hClient, UInt32 hProject, UInt32 hFirstLoopID, IntPtr hwndListBox, UInt32 dwNbLoop);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetSteppingLocation", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetSteppingLocation(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetSteppedProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetSteppedProgram(UInt32 hClient, UInt32 hProject);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_GetSteppedInstance", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetSteppedInstance(UInt32 hClient, UInt32 hProject);
    /// <summary>
    /// pdwX and pdwYorLine are ref, so the caller's values go in and the library may overwrite
    /// them; keep copies if the original values are needed after the call.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_SetBreakpoint", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 SetBreakpoint(UInt32 hClient, UInt32 hProject, UInt32 dwStyle, String szProgram, String szSfcLocation, String szSfcActionBlock, ref UInt32 pdwX, ref UInt32 pdwYorLine);
    /// <summary>
    /// bStrict is marshalled as a 4-byte BOOL, and the result reads as true for any non-zero
    /// return. pdwX and pdwYorLine are in/out, as in SetBreakpoint.
    /// </summary>
    [DllImport("K5MW.dll", EntryPoint = "K5MW_CheckBreakpoint", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean CheckBreakpoint(UInt32 hClient, UInt32 hProject, Boolean bStrict, String szProgram, String szSfcLocation, String szSfcActionBlock, ref UInt32 pdwX, ref UInt32 pdwYorLine);
    [DllImport("K5MW.dll", EntryPoint = "K5MWUP_CheckDialogBox", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CheckDialogBox(IntPtr hwndParent, String szDriver, String szConf);
    [DllImport("K5MW.dll", EntryPoint = "K5MW_FTDialog1", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 FTDialog1(IntPtr hwndParent, UInt32 dwSend, String szLocal, String szRemote, String szTitle, String szSettings, String szProject, String szDriver);
    #endregion

    /// <summary>
    /// Marshal.PtrToStringAnsi copies the native characters up to the terminating zero into a new
    /// managed string, and returns null when the pointer is IntPtr.Zero, so callers should allow
    /// for a null result. The native pointer is never freed here.
    /// </summary>
    public static string GetMessage(UInt32 dwRC) {
      IntPtr ptr = _GetMessage(dwRC);
      return Marshal.PtrToStringAnsi(ptr);
    }

    /// <summary>
    /// Same copy pattern for the name tied to a client handle; the result is a snapshot, unaffected
    /// by later changes to the native text.
    /// </summary>
    public static string GetClientName(UInt32 hClient) {
      IntPtr ptr = _GetClientName(hClient);
      return Marshal.PtrToStringAnsi(ptr);
    }

    /// <summary>
    /// szCommand and szParent go in as ANSI strings, and the reply comes back as a copied string,
    /// or null if the library returns a null pointer.
    /// </summary>
    public static string Prompt(UInt32 hClient, UInt32 hProject, String szCommand, String szParent) {
      IntPtr ptr = _Prompt(hClient, hProject, szCommand, szParent);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Yields text and two numbers at once: the string copied from the native pointer, plus
    /// pdwCnxStatus and pdwAppStatus written through the ref arguments. Those variables hold
    /// whatever the library wrote even when the returned string is null.
    /// </summary>
    public static string GetStatus(UInt32 hClient, UInt32 hProject, ref UInt32 pdwCnxStatus, ref UInt32 pdwAppStatus) {
      IntPtr ptr = _GetStatus(hClient, hProject, ref pdwCnxStatus, ref pdwAppStatus);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Copies the text returned for the symbol named by szSymbol and szParentSymbol, whereas
    /// GetStringValue hands back the raw pointer.
    /// </summary>
    public static string GetDumpValue(UInt32 hClient, UInt32 hProject, String szSymbol, String szParentSymbol) {
      IntPtr ptr = _GetDumpValue(hClient, hProject, szSymbol, szParentSymbol);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Loop-ID counterpart of the name-based string reads: the symbol is identified by hLoop rather
    /// than by names.
    /// </summary>
    public static string GetIDStringValue(UInt32 hClient, UInt32 hProject, UInt32 hLoop) {
      IntPtr ptr = _GetIDStringValue(hClient, hProject, hLoop);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// dwValue goes in as a plain UInt32, and the text the library returns for it is copied out; a
    /// null pointer becomes a null string.
    /// </summary>
    public static string GetIDBoolAlias(UInt32 hClient, UInt32 hProject, UInt32 hLoopID, UInt32 dwValue) {
      IntPtr ptr = _GetIDBoolAlias(hClient, hProject, hLoopID, dwValue);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Returns the call stack for the hFirstLoopID and dwNbLoop pair as one copied string, where
    /// GetCallStackLB takes a listbox handle instead.
    /// </summary>
    public static string GetCallStackString(UInt32 hClient, UInt32 hProject, UInt32 hFirstLoopID, UInt32 dwNbLoop) {
      IntPtr ptr = _GetCallStackString(hClient, hProject, hFirstLoopID, dwNbLoop);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// The three stepping reads share one shape: two handles in, one copied string out, and null
    /// when the library returns no pointer.
    /// </summary>
    public static string GetSteppingLocation(UInt32 hClient, UInt32 hProject) {
      IntPtr ptr = _GetSteppingLocation(hClient, hProject);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Same shape as GetSteppingLocation, reading a different export.
    /// </summary>
    public static string GetSteppedProgram(UInt32 hClient, UInt32 hProject) {
      IntPtr ptr = _GetSteppedProgram(hClient, hProject);
      return Marshal.PtrToStringAnsi(ptr);
    }
    /// <summary>
    /// Last of the three stepping reads, following the same copy pattern.
    /// </summary>
    public static string GetSteppedInstance(UInt32 hClient, UInt32 hProject) {
      IntPtr ptr = _GetSteppedInstance(hClient, hProject);
      return Marshal.PtrToStringAnsi(ptr);
    }
  };
}
