using System;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5 {
  using System.Runtime.InteropServices;

  /// <summary>
  /// Static entry points into the registry of installed libraries, K5DBReg.dll: function blocks
  /// with their pins, I/O boards, profiles and types, in the same form as MW for K5MW.dll (Cdecl,
  /// ANSI, one K5DBReg_ export per call). Lists are read as a count, then an array of that size
  /// the library fills; IntPtr results point to text the registry owns (copy them with
  /// Marshal.PtrToStringAnsi, zero means none).
  /// </summary>
  public class DBReg {
    const string Dll = "K5DBReg.dll";

    /// <summary>
    /// Comment kinds: COMMENT_NORMAL is the long description, COMMENT_MODIF the short one. The
    /// FB description is read with type 1 and object 1 (FBItem, FBUtil).
    /// </summary>
    public enum COMMENT_TYPE : uint {
      COMMENT_MODIF = 0,
      COMMENT_NORMAL = 1
    }

    /// <summary>
    /// The kind of object a comment is attached to, named by the object's name.
    /// </summary>
    public enum COMMENT_OBJECT_TYPE : uint {
      C_FB = 1,
      C_IO = 2,
      C_PROFILE = 3,
      C_TYPE = 4
    }

    /// <summary>
    /// Constraints a block declares: its version and its two group numbers. Any other value, such
    /// as uint.MaxValue, asks for the block's class (0 for a block made in the project).
    /// </summary>
    public enum CONSTRAINT_TYPE : uint {
      C_VERS_CONST = 0,
      C_GROUP_1_CONST = 1,
      C_GROUP_2_CONST = 2
    }

    public enum IO_PROPERTIES : uint {
      SYMBOL_PROPERTIES = 0
    }

    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbBlock", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbBlock(uint dwMask);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlocks", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetBlocks(uint dwMask, uint[] arrBlocks);
    [DllImport(Dll, EntryPoint = "K5DBReg_FindBlock", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindBlock(string szName);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockDesc(uint hBlock, ref uint pdwKind, ref uint pdwLibNo, ref uint pdwNbIn, ref uint pdwNbOut);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockLibName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockLibName(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockInput", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockInput(uint hBlock, uint dwIndex, ref uint pdwType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockOutput", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockOutput(uint hBlock, uint dwIndex, ref uint pdwType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockPinTypeName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockPinTypeName(uint dwType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockInputPinTypeName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockInputPinTypeName(uint hBlock, uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockOutputPinTypeName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockOutputPinTypeName(uint hBlock, uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockInputPinValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockInputPinValue(uint hBlock, uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_IsBlockInputRef", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsBlockInputRef(uint hBlock, uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_IsBlockInputArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsBlockInputArray(uint hBlock, uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_BlockNeedEN", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint BlockNeedEN(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_BlockNeedENO", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint BlockNeedENO(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_BlockCanBeExtended", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool BlockCanBeExtended(string szName);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockProperties", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockProperties(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetBlockPropSyntax", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBlockPropSyntax(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetFBIcon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetFBIcon(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetFBConstraint", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetFBConstraint(uint hBlock, uint dwConstraint);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetFBAnyTypes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetFBAnyTypes(uint hBlock);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetLibFolderPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetLibFolderPath(StringBuilder szPath);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbIOLib", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbIOLib();
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOLibName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIOLibName(uint dwIndex);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbIO", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbIO(string szLib);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOs", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetIOs(string szLib, uint[] arrIOs);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIODesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIODesc(uint hIO, out uint pdwNbGroup);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOGroupDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIOGroupDesc(uint hIO, uint dwGroup, out IntPtr pszType, out IntPtr pszPrefix);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOGroupNbChannel", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetIOGroupNbChannel(uint hIO, uint dwGroup, out uint pdwMin, out uint pdwMax);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOChannelName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIOChannelName(uint hIO, uint dwGroup, uint dwChannel);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIOProperty", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIOProperty(uint hIO, uint dwGroup, uint dwProperty);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbProfile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbProfile(string szLib);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetProfiles", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProfiles(string szLib, uint[] arrProfiles);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetProfileName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetProfileName(uint hProfile);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetProfileText", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetProfileText(uint hProfile);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetProfileLibName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetProfileLibName(uint hProfile);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbType(string szLib);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetTypes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetTypes(string szLib, uint[] arrTypes);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetTypeName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetTypeName(uint hType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetTypeText", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetTypeText(uint hType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetTypeLibName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetTypeLibName(uint hType);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbIOD", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbIOD();
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIODs", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetIODs(uint[] arrIODs);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIODPrefix", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIODPrefix(uint hIOD);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIODTitle", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIODTitle(uint hIOD);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetIODPathname", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetIODPathname(uint hIOD);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetNbProfileASi", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbProfileASi();
    [DllImport(Dll, EntryPoint = "K5DBReg_GetProfilesASi", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProfilesASi(uint[] arrProfiles);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetDescASi", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetDescASi(uint hProfile, out uint pdwProfile);
    [DllImport(Dll, EntryPoint = "K5DBReg_ProfileAsiToStr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint ProfileAsiToStr(uint hProfile, StringBuilder szBuffer);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetCommentLength", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetCommentLength(uint dwCommType, uint dwObjectType, string szObjectName);
    [DllImport(Dll, EntryPoint = "K5DBReg_GetComment", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetComment(uint dwCommType, uint dwObjectType, string szObjectName, StringBuilder szBuffer, uint dwBufSize);
  }
}
