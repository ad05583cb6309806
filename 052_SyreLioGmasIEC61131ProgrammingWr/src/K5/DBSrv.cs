using System;
using System.Text;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5 {
  using System.Runtime.InteropServices;
  using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

  /// <summary>
  /// Static entry points into the project database server, K5DBSrv.dll, in the same form as MW
  /// for K5MW.dll: Cdecl, ANSI, one K5DBSrv_ export per call. hClient comes from Connect and
  /// hProject from OpenProject; both are 32-bit handles, and 0 means none. Calls that report a
  /// result return 0 on success and an error code otherwise (DBError.TranslateError words it);
  /// calls that create or find an object return its handle, 0 when there is none.
  /// </summary>
  public class DBSrv {
    const string Dll = "K5DBSrv.dll";

    /// <summary>
    /// Options of the variable selection dialog opened by SelectVar: the parent window, where it
    /// opens (screen coordinates), the group to select in and the type to propose. dwOptions is a
    /// set of dialog flags the callers pass as numbers (75, 203, 617).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct str_K5DBvsel {
      public IntPtr hwndParent;
      public Types.POINT ptPos;
      public uint hParentGroup;
      public uint hPrefType;
      public uint dwOptions;
    }

    /// <summary>
    /// Text results come back as pointers into the server's memory. The public wrappers in the
    /// "Text results" region copy them at once; calls that return IntPtr leave the copy to the
    /// caller (Marshal.PtrToStringAnsi), and a zero pointer then means no object.
    /// </summary>
    [DllImport(Dll, EntryPoint = "K5DBSrv_Connect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint Connect(IntPtr hwndCallback, uint msgCallback, uint dwFlags, uint dwData, string szClientName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_Disconnect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void Disconnect(uint hClient);
    [DllImport(Dll, EntryPoint = "K5DBSrv_OpenProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint OpenProject(uint hClient, string szProjectPath);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CloseProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CloseProject(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CopyProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CopyProject(uint hClient, uint hProject, string szDestinationFolder);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetKindOfObject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetKindOfObject(uint dwID);
    [DllImport(Dll, EntryPoint = "K5DBSrv_IsObjectLocked", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IsObjectLocked(uint dwID);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CheckSymbol", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CheckSymbol(string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DispatchEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint DispatchEvent(uint hClient, uint hProject, uint dwEvent, uint dwArg);
    [DllImport(Dll, EntryPoint = "K5DBSrv_EnableEvents", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint EnableEvents(uint hClient, uint hProject, uint dwEnable);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProjectPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProjectPath(uint hClient, uint hProject, StringBuilder szPath);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SaveProject", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SaveProject(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProjectDateStamp", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProjectDateStamp(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetProjectModified", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetProjectModified(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbProgram(uint hClient, uint hProject, uint dwSection);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetPrograms", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetPrograms(uint hClient, uint hProject, uint dwSection, uint[] arrPrograms);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProgramDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetProgramDesc(uint hClient, uint hProject, uint hProgram, ref uint pdwLanguage, ref uint pdwSection, ref uint phParent);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProgramPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProgramPath(uint hClient, uint hProject, uint hProgram, StringBuilder szPath);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbChildren", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbChildren(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetChildren", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetChildren(uint hClient, uint hProject, uint hProgram, uint[] arrPrograms);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindProgram(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CanCreateProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CanCreateProgram(uint hClient, uint hProject, uint dwLanguage, uint dwSection, uint hParent, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CreateProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CreateProgram(uint hClient, uint hProject, uint dwLanguage, uint dwSection, uint hParent, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CopyProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CopyProgram(uint hClient, uint hProject, uint hProgram, uint dwSection, uint hParent, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RenameProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RenameProgram(uint hClient, uint hProject, uint hProgram, string szNewName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_MoveProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint MoveProgram(uint hClient, uint hProject, uint hProgram, uint dwMove, uint hParent);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DeleteProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint DeleteProgram(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LockProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LockProgram(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_UnlockProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint UnlockProgram(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SaveProgramChanges", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SaveProgramChanges(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RegisterProgramChanges", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RegisterProgramChanges(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProgramSchedule", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProgramSchedule(uint hClient, uint hProject, uint hProgram, ref uint pdwPeriod, ref uint pdwOffset);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetProgramSchedule", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetProgramSchedule(uint hClient, uint hProject, uint hProgram, uint dwPeriod, uint dwOffset);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProgramOnCallFlag", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProgramOnCallFlag(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetProgramOnCallFlag", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetProgramOnCallFlag(uint hClient, uint hProject, uint hProgram, uint dwOnCall);
    [DllImport(Dll, EntryPoint = "K5DBSrv_ExportProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint ExportProgram(uint hClient, uint hProject, uint hProgram, string szExportFileName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_ImportProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint ImportProgram(uint hClient, uint hProject, string szImportFileName, string szWishedName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetImportProgramName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetImportProgramName(uint hClient, string szImportFileName, StringBuilder szNameBuffer, uint dwBufSize);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetImportProgramInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetImportProgramInfo(uint hClient, string szImportFileName, ref uint pdwNbIn, ref uint pdwNbOut, ref uint pbIsUDFB);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbType(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetTypes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetTypes(uint hClient, uint hProject, uint[] arrTypes);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetTypeDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetTypeDesc(uint hClient, uint hProject, uint hType, ref uint pdwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetTypeUDFB", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetTypeUDFB(uint hClient, uint hProject, uint hType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetUDFBNbIO", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetUDFBNbIO(uint hClient, uint hProject, uint hType, ref uint pdwNbIn, ref uint pdwNbOut);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbTypeParam", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbTypeParam(uint hClient, uint hProject, uint hType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetTypeParams", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetTypeParams(uint hClient, uint hProject, uint hType, uint[] arrVars);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindType(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RenameType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RenameType(uint hClient, uint hProject, uint hType, string szNewName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DeleteType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint DeleteType(uint hClient, uint hProject, uint hType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CreateEnumType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CreateEnumType(uint hClient, uint hProject, string szName, string szValues);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetEnumTypeValues", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetEnumTypeValues(uint hClient, uint hProject, uint hType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetEnumTypeValues", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetEnumTypeValues(uint hClient, uint hProject, uint hType, string szValues);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CreateBitFieldType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CreateBitFieldType(uint hClient, uint hProject, uint hBaseType, string szName, string szBits);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetBitFieldType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetBitFieldType(uint hClient, uint hProject, uint hType, ref uint phBaseType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetBitFieldType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetBitFieldType(uint hClient, uint hProject, uint hType, uint hBaseType, string szBits);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbGroup(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetGroups", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetGroups(uint hClient, uint hProject, uint[] arrGroups);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetSortedGroups", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetSortedGroups(uint hClient, uint hProject, uint[] arrGroups, uint dwSortMethod);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetGroupDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetGroupDesc(uint hClient, uint hProject, uint hGroup, ref uint pdwStyle, ref uint phIOType, ref uint pdwSlot, ref uint pdwSubSlot, ref uint pdwNbVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindGroup(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LockGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LockGroup(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LockGroupEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LockGroupEx(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_UnlockGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint UnlockGroup(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_UnlockGroupEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint UnlockGroupEx(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbVar(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVars", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetVars(uint hClient, uint hProject, uint hGroup, uint[] arrVars);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetSortedVars", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetSortedVars(uint hClient, uint hProject, uint hGroup, uint dwSortMethod, uint[] arrVars);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetVarDesc(uint hClient, uint hProject, uint hGroup, uint hVar, ref uint phType, ref uint pdwDim, ref uint pdwStringLength, ref uint pdwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetVarGroup(uint hClient, uint hProject, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindVarInGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindVarInGroup(uint hClient, uint hProject, uint hGroup, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CreateVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CreateVar(uint hClient, uint hProject, uint hGroup, uint dwPosition, uint hType, uint dwDim, uint dwStringLength, uint dwFlags, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DeleteVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint DeleteVar(uint hClient, uint hProject, uint hGroup, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RenameVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RenameVar(uint hClient, uint hProject, uint hGroup, uint hVar, string szNewName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CanRenameVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CanRenameVar(uint hClient, uint hProject, uint hGroup, uint hVar, string szNewName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetVarDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetVarDesc(uint hClient, uint hProject, uint hGroup, uint hVar, uint hType, uint dwDim, uint dwStringLength, uint dwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CanSetVarDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CanSetVarDesc(uint hClient, uint hProject, uint hGroup, uint hVar, uint hType, uint dwDim, uint dwStringLength, uint dwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetVarInitValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetVarInitValue(uint hClient, uint hProject, uint hGroup, uint hVar, string szValue);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CheckVarInitValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CheckVarInitValue(uint hClient, uint hProject, uint hGroup, uint hVar, string szValue);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LockVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LockVar(uint hClient, uint hProject, uint hGroup, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_UnlockVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint UnlockVar(uint hClient, uint hProject, uint hGroup, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindVar(uint hClient, uint hProject, string szSymbol, uint hStartPos, uint hLocalGroup, uint dwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindProgramVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindProgramVar(uint hClient, uint hProject, uint hProgram, string szName, ref uint phGroup, ref uint pbLocal);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarDimensions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetVarDimensions(uint hClient, uint hProject, uint hGroup, uint hVar, uint dwBufSize, uint[] arrDims);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetVarDimensions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetVarDimensions(uint hClient, uint hProject, uint hGroup, uint hVar, uint dwBufSize, uint[] arrDims);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SelectVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SelectVar(uint hClient, uint hProject, string szText, ref str_K5DBvsel pSelect, ref uint phVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetSerBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetSerBuffer(uint hClient);
    [DllImport(Dll, EntryPoint = "K5DBSrv_ReleaseSerBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void ReleaseSerBuffer(uint hClient);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetSerBuffer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetSerBuffer(uint hClient, string szSerial);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SerializeVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SerializeVar(uint hClient, uint hProject, uint hGroup, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_PasteSerializedVar", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint PasteSerializedVar(uint hClient, uint hProject, uint hGroup, uint dwPosition);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SerUserGroups", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SerUserGroups(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbProp", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbProp(uint hClient, uint hProject, uint hObject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProps", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetProps(uint hClient, uint hProject, uint hObject, uint[] arrProps);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetProperty", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetProperty(uint hClient, uint hProject, uint hObject, uint hProp, string szValue);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RemoveProperties", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RemoveProperties(uint hClient, uint hProject, uint hObject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetCommentLength", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetCommentLength(uint hClient, uint hProject, uint hObject, uint dwCommType);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetComment", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetComment(uint hClient, uint hProject, uint hObject, uint dwCommType, StringBuilder szBuffer, uint dwBufSize);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetComment", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SetComment(uint hClient, uint hProject, uint hObject, uint dwCommType, string szValue);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetGlobalFilePath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetGlobalFilePath(uint hClient, uint hProject, string szSuffix, StringBuilder szPath);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetEqvPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetEqvPath(uint hClient, uint hProject, uint dwKind, uint hProgram, StringBuilder szPath);
    [DllImport(Dll, EntryPoint = "K5DBSrv_PutHotSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint PutHotSettings(uint hClient, uint hProject, uint bEnabled, uint dwStamp, string szSettings);
    [DllImport(Dll, EntryPoint = "K5DBSrv_IsHotEnabled", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint IsHotEnabled(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SetHotSizing", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetHotSizing(uint hClient, uint hProject, string szSettings);
    [DllImport(Dll, EntryPoint = "K5DBSrv_EnableHot", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void EnableHot(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DisableHot", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void DisableHot(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CleanHotTracks", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CleanHotTracks(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetExpSubItems", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetExpSubItems(uint hClient, uint hProject, uint hParentProgram, string szText, ref uint pdwMinIndex, ref uint pdwMaxIndex, ref uint phVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetNbFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetNbFile(uint hClient, uint hProject, string szExt);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetFiles", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint GetFiles(uint hClient, uint hProject, string szExt, uint[] arrFiles);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetFileDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetFileDesc(uint hClient, uint hProject, uint hFile);
    [DllImport(Dll, EntryPoint = "K5DBSrv_FindFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint FindFile(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CanCreateFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CanCreateFile(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CreateFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CreateFile(uint hClient, uint hProject, string szName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_RenameFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint RenameFile(uint hClient, uint hProject, uint hFile, string szNewName);
    [DllImport(Dll, EntryPoint = "K5DBSrv_DeleteFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint DeleteFile(uint hClient, uint hProject, uint hFile);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LockFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LockFile(uint hClient, uint hProject, uint hFile);
    [DllImport(Dll, EntryPoint = "K5DBSrv_UnlockFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint UnlockFile(uint hClient, uint hProject, uint hFile);
    [DllImport(Dll, EntryPoint = "K5DBSrv_SaveFileChanges", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SaveFileChanges(uint hClient, uint hProject, uint hFile);
    [DllImport(Dll, EntryPoint = "K5DBSrv_LookForNewFiles", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint LookForNewFiles(uint hClient, uint hProject);
    [DllImport(Dll, EntryPoint = "K5DBSrv_CopyFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint CopyFile(uint hClient, uint hProject, uint hFile, string szDstName);

    #region Text results
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetClientName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetClientName(uint hClient);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetGhostName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetGhostName(uint dwID);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetMessage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetMessage(uint dwRC);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetEventDesc", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetEventDesc(uint dwEvent, ref uint pdwFlags);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProperty", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetProperty(uint hClient, uint hProject, uint hObject, uint hProp);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetProgramOwner", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetProgramOwner(uint hClient, uint hProject, uint hProgram);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetGroupOwner", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetGroupOwner(uint hClient, uint hProject, uint hGroup);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarOwner", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetVarOwner(uint hClient, uint hProject, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarPrevName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetVarPrevName(uint hClient, uint hProject, uint hVar);
    [DllImport(Dll, EntryPoint = "K5DBSrv_GetVarInitValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr _GetVarInitValue(uint hClient, uint hProject, uint hGroup, uint hVar, ref uint pdwValid);
    public static string GetClientName(uint hClient) {
      return Marshal.PtrToStringAnsi(_GetClientName(hClient));
    }
    public static string GetGhostName(uint dwID) {
      return Marshal.PtrToStringAnsi(_GetGhostName(dwID));
    }
    public static string GetMessage(uint dwRC) {
      return Marshal.PtrToStringAnsi(_GetMessage(dwRC));
    }
    public static string GetEventDesc(uint dwEvent, ref uint pdwFlags) {
      return Marshal.PtrToStringAnsi(_GetEventDesc(dwEvent, ref pdwFlags));
    }
    public static string GetProperty(uint hClient, uint hProject, uint hObject, uint hProp) {
      return Marshal.PtrToStringAnsi(_GetProperty(hClient, hProject, hObject, hProp));
    }
    public static string GetProgramOwner(uint hClient, uint hProject, uint hProgram) {
      return Marshal.PtrToStringAnsi(_GetProgramOwner(hClient, hProject, hProgram));
    }
    public static string GetGroupOwner(uint hClient, uint hProject, uint hGroup) {
      return Marshal.PtrToStringAnsi(_GetGroupOwner(hClient, hProject, hGroup));
    }
    public static string GetVarOwner(uint hClient, uint hProject, uint hVar) {
      return Marshal.PtrToStringAnsi(_GetVarOwner(hClient, hProject, hVar));
    }
    public static string GetVarPrevName(uint hClient, uint hProject, uint hVar) {
      return Marshal.PtrToStringAnsi(_GetVarPrevName(hClient, hProject, hVar));
    }
    public static string GetVarInitValue(uint hClient, uint hProject, uint hGroup, uint hVar, ref uint pdwValid) {
      return Marshal.PtrToStringAnsi(_GetVarInitValue(hClient, hProject, hGroup, hVar, ref pdwValid));
    }
    #endregion
  }
}
