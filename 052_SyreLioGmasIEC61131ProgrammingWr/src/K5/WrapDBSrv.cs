/*
 * Wraps a native project-database service so that managed code can open one project and work on
 * its programs, data types, variable groups, variables, properties, comments, files and
 * hot-compiler settings. One instance holds a client handle and a project handle. Open or
 * OpenQuiet sets them and Close clears them, and every other instance call passes both handles to
 * the matching DBSrv function. List methods ask for a count, fill a handle array of that size,
 * then turn each handle into a small descriptor object. Methods that return text from a per-client
 * buffer read it and then release the buffer.
 */
using System;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;


namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
	public class WrapDBSrv
	{
		/// <summary>
		/// Client handle from DBSrv.Connect; zero means no connection, and Close resets it to zero.
		/// </summary>
		uint		_m_hClient ;
		/// <summary>
		/// Project handle from DBSrv.OpenProject; zero means no open project, and IsReady and the
		/// list methods test this field alone.
		/// </summary>
		uint		_m_hProject ;
		

		#region Connections
		/// <summary>
		/// Connects, then opens the project, and returns IsReady. If the connection succeeds but
		/// the project fails to open, the client is disconnected again. A failed Open therefore
		/// leaves both handles at zero rather than a connection with no project.
		/// </summary>
		public bool Open (IntPtr hwndCallback, uint msgCallback, string sProjectPath, string szClientName, uint dwFlags)
		{
			// Releases any project and connection this instance already holds, so calling Open
			// again does not leave the previous handles open.
			Close() ;
			// The fourth argument is always passed as 0 here.
			_m_hClient = DBSrv.Connect(hwndCallback, msgCallback, dwFlags, 0, szClientName) ;
			if (_m_hClient != 0)
			{
				_m_hProject = DBSrv.OpenProject(_m_hClient, sProjectPath) ;
				if (_m_hProject == 0)
				{
					DBSrv.Disconnect(_m_hClient) ;
					_m_hClient = 0 ;
				}
			}
			return IsReady() ;
		}

		// Open quietly 		
		public bool OpenQuiet(string sProjectPath)
		{
			// A zero window handle and a zero callback message; with the empty client name and
			// zero flags, Open is asked for no window-message callback.
			IntPtr hCallback = new IntPtr(0) ;
			return Open(hCallback, 0, sProjectPath, "", 0) ;
		}

		/// <summary>
		/// Closes the project before disconnecting, because CloseProject still needs the client
		/// handle. Each handle is zeroed after its release, so a second Close does nothing.
		/// </summary>
		public void Close ()
		{
			if (_m_hProject != 0) 
			{
				DBSrv.CloseProject(_m_hClient, _m_hProject) ;
				_m_hProject = 0 ;
			}
			if (_m_hClient != 0)
			{
				DBSrv.Disconnect(_m_hClient) ;
				_m_hClient = 0 ;
			}
		}

		public uint GetProjectHandle ()
		{
			return _m_hProject ;
		}

		public uint GetClientHandle ()
		{
			return _m_hClient ;
		}

		/// <summary>
		/// Only the project handle is tested. Open never leaves a client without a project, so a
		/// nonzero project handle implies a live connection.
		/// </summary>
		public bool IsReady()
		{
			return (_m_hProject != 0) ;
		}

		public string GetClientName()
		{
			return DBSrv.GetClientName(_m_hClient) ;
		}

		/// <summary>
		/// Presence test: the project counts as a library when its LIBRARY property exists at all
		/// (a non-null string), whatever its value. The project handle is passed as the object
		/// whose property is read.
		/// </summary>
		public bool IsLibrary()
		{
			if ( _m_hProject == 0 )
				return false ;
			string p = DBSrv.GetProperty(_m_hClient, _m_hProject, _m_hProject, (uint)K5Constants.ProjectProperties.LIBRARY) ;
			return (p != null) ;
		}

		/// <summary>
		/// Same presence test as IsLibrary, applied to property id 12.
		/// </summary>
		public bool IsPaScript()
		{
			if ( _m_hProject == 0 )
				return false ;
			string p = DBSrv.GetProperty(_m_hClient, _m_hProject, _m_hProject, 12) ;
			return (p != null) ;
		}

		#endregion

		#region DBSrv Helpers
		/// <summary>
		/// The helpers in this region are static and take no handles. They forward object ids,
		/// symbol names or return codes straight to DBSrv.
		/// </summary>
		public static uint GetKindOfObject (uint dwID)
		{
			return DBSrv.GetKindOfObject(dwID) ;
		}

		public static bool IsObjectLocked (uint dwID)
		{
			// A nonzero native result is reported as locked.
			return ( DBSrv.IsObjectLocked(dwID) != 0 ) ;
		}

		public static uint CheckSymbol (string szName)
		{
			return DBSrv.CheckSymbol(szName) ;
		}

		public static string GetGhostName (uint dwID)
		{
			return DBSrv.GetGhostName(dwID) ;
		}

		public static string GetMessage (uint dwRC)
		{
			return DBSrv.GetMessage(dwRC) ;
		}

		/// <summary>
		/// pdwFlags is passed by reference, so the native call can write flags back to the caller's
		/// variable.
		/// </summary>
		public static string GetEventDesc (uint dwEvent, ref uint pdwFlags)
		{
			return DBSrv.GetEventDesc(dwEvent, ref pdwFlags) ;
		}

		#endregion

		#region Global operations

		/// <summary>
		/// These project-wide calls pass whatever handles are currently held, zero included after
		/// Close; there is no local IsReady guard. A native return code of 0 is read as success.
		/// </summary>
		public bool DispatchEvent (uint dwEvent, uint dwArg)
		{
			uint rc = DBSrv.DispatchEvent(_m_hClient, _m_hProject, dwEvent, dwArg) ;
			return (rc == 0) ;
		}

		public uint EnableEvents (uint dwEnable)
		{
			return DBSrv.EnableEvents(_m_hClient, _m_hProject, dwEnable) ;
		}

		public string GetProjectPath ()
		{
			// Fixed 256-character buffer. The native call writes the path into it, and the result
			// is whatever text the buffer then holds.
			StringBuilder szPath = new StringBuilder(256) ;
			DBSrv.GetProjectPath(_m_hClient, _m_hProject, szPath) ;
			return szPath.ToString() ;
		}

		public bool SaveProject ()
		{
			uint rc = DBSrv.SaveProject(_m_hClient, _m_hProject) ;
			return (rc == 0) ;
		}

		public uint GetProjectDateStamp ()
		{
			return DBSrv.GetProjectDateStamp(_m_hClient, _m_hProject) ;
		}

		public bool SetProjectModified ()
		{
			uint rc = DBSrv.SetProjectModified(_m_hClient, _m_hProject);
			return (rc == 0) ;
		}

		#endregion

		#region Programs operations
		/// <summary>
		/// Descriptor filled by GetProgramDesc. m_u32ID holds the program handle; language, section
		/// and parent start at the defaults shown and are overwritten through ref arguments.
		/// </summary>
		public class DBProgram
		{
			public uint m_u32ID = 0 ;
			public uint m_hParent = 0 ;
			public string m_sName = "" ;
			public uint m_dwLanguage = 31 ;
			public uint m_dwSection = 0xFF ; // unspecified
			public string m_sPath = "";
		}

		/// <param name="dwSection">ELM_IECProgramType</param>
		public int GetPrograms(uint dwSection, ArrayList lstPrg)
		{
			lstPrg.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbProgram(_m_hClient, _m_hProject, dwSection) ;
			if ( dwCount == 0 )
				return 0 ;
			// The array is sized from GetNbProgram, so GetPrograms has a slot for every handle it
			// reports.
			uint [] arrPrgs = new uint[dwCount] ;
			DBSrv.GetPrograms(_m_hClient, _m_hProject, dwSection, arrPrgs) ;
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBProgram p = new DBProgram() ;
				// The object is added before it is filled. Because DBProgram is a class, and
				// GetProgramDesc writes into the same instance without replacing it, the entry in
				// the list shows the filled values.
				lstPrg.Add(p) ;
				GetProgramDesc(arrPrgs[i], ref p) ;
			}
			return lstPrg.Count ;
		}

		/// <summary>
		/// Asks DBSrv for the name, language, section and parent, then the path. The ANSI name
		/// pointer is copied into a managed string. The result is true when that name is not null,
		/// which happens when the native side returns a null pointer.
		/// </summary>
		public bool GetProgramDesc(uint hProgram, ref DBProgram prog)
		{
			prog.m_u32ID = hProgram ;
			IntPtr pName = DBSrv.GetProgramDesc(_m_hClient, _m_hProject, hProgram, ref prog.m_dwLanguage, ref prog.m_dwSection, ref prog.m_hParent) ;
			prog.m_sName = Marshal.PtrToStringAnsi(pName) ;
			// A path is read into a fixed 256-character buffer, as in GetProjectPath.
			StringBuilder sbPath = new StringBuilder(256) ;
			DBSrv.GetProgramPath(_m_hClient, _m_hProject, hProgram, sbPath) ;
			prog.m_sPath = sbPath.ToString();
			return ( prog.m_sName != null ) ;
		}

		/// <summary>
		/// Same count, fill and describe steps as GetPrograms, but it lists the children of hProg
		/// instead of the programs in a section.
		/// </summary>
		public int GetChildren(uint hProg, ArrayList lstPrg)
		{
			lstPrg.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbChildren(_m_hClient, _m_hProject, hProg) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrPrgs = new uint[dwCount] ;
			DBSrv.GetChildren(_m_hClient, _m_hProject, hProg, arrPrgs) ;

			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBProgram p = new DBProgram() ;
				lstPrg.Add(p) ;
				GetProgramDesc(arrPrgs[i], ref p)  ;
			}
			return lstPrg.Count ;
		}
	
		public uint FindProgram (string szProgName)
		{
			return DBSrv.FindProgram(_m_hClient, _m_hProject, szProgName) ;
		}

		/// <summary>
		/// A native result of 0 means creation is allowed; any other value is treated as refusal.
		/// </summary>
		public bool CanCreateProgram(uint dwLanguage, uint dwSection, uint hParent, string szProgName)
		{
			uint dw = DBSrv.CanCreateProgram(_m_hClient, _m_hProject, dwLanguage, dwSection, hParent, szProgName) ;
			return (dw == 0) ;
		}
		/// <param name="dwLanguage">ELM_IECProgramLanguage</param>
		/// <param name="dwSection">ELM_IECProgramType</param>
		public uint CreateProgram (uint dwLanguage, uint dwSection, uint hParent, string szProgName)
		{
			return DBSrv.CreateProgram(_m_hClient, _m_hProject, dwLanguage, dwSection, hParent, szProgName) ;
		}

		/// <param name="dwSection">section (ELM_IECProgramType)</param>
		public uint CopyProgram (uint hProgram, uint dwSection, uint hParent, string szProgName)
		{
			return DBSrv.CopyProgram(_m_hClient, _m_hProject, hProgram, dwSection, hParent, szProgName) ;
		}

		/// <summary>
		/// Rename, move, delete, lock, save and unlock each map a native return code of 0 to true.
		/// </summary>
		public bool RenameProgram (uint hProgram, string szNewName)
		{
			return ( DBSrv.RenameProgram(_m_hClient, _m_hProject, hProgram, szNewName) == 0 ) ;
		}

		public bool MoveProgram (uint hProgram, uint dwMove, uint hParent)
		{
			return ( DBSrv.MoveProgram(_m_hClient, _m_hProject, hProgram, dwMove, hParent) == 0 ) ;
		}

		public bool DeleteProgram (uint hProgram)
		{
			return ( DBSrv.DeleteProgram(_m_hClient, _m_hProject, hProgram) == 0 ) ;
		}

		public bool LockProgram (uint hProgram)
		{
			return ( DBSrv.LockProgram(_m_hClient, _m_hProject, hProgram) == 0 ) ;
		}

		public bool SaveProgramChanges (uint hProgram)
		{
			return ( DBSrv.SaveProgramChanges(_m_hClient, _m_hProject, hProgram) == 0 ) ;
		}
		public bool UnlockProgram (uint hProgram)
		{
			return ( DBSrv.UnlockProgram(_m_hClient, _m_hProject, hProgram) == 0 ) ;
		}
		
		public string GetProgramOwner (uint hProgram)
		{
			return DBSrv.GetProgramOwner(_m_hClient, _m_hProject, hProgram) ;
		}
		public bool GetProgramSchedule (uint hProgram, ref uint pdwPeriod, ref uint pdwOffset)
		{
			uint rc = DBSrv.GetProgramSchedule(_m_hClient, _m_hProject, hProgram, ref pdwPeriod, ref pdwOffset)  ;
			return (rc == 0) ;
		}
		public bool SetProgramSchedule (uint hProgram, uint dwPeriod, uint dwOffset)
		{
			uint rc = DBSrv.SetProgramSchedule(_m_hClient, _m_hProject, hProgram, dwPeriod, dwOffset) ;
			return (rc == 0) ;
		}
		/// <summary>
		/// Unlike most calls here, this one reads the native result as a flag: any nonzero value
		/// means true.
		/// </summary>
		public bool GetProgramOnCallFlag (uint hProgram)
		{
			uint rc = DBSrv.GetProgramOnCallFlag(_m_hClient, _m_hProject, hProgram) ;
			return (rc != 0) ;
		}
		public bool SetProgramOnCallFlag (uint hProgram, uint dwOnCall)
		{
			uint rc = DBSrv.SetProgramOnCallFlag(_m_hClient, _m_hProject, hProgram, dwOnCall) ;
			return (rc == 0) ;
		}

		public bool ExportProgram (uint hProgram, string szExportFileName)
		{
			uint rc = DBSrv.ExportProgram(_m_hClient, _m_hProject, hProgram, szExportFileName) ;
			return (rc == 0) ;
		}
		public bool ImportProgram (string szImportFileName, string szWishedName)
		{
			uint rc = DBSrv.ImportProgram(_m_hClient, _m_hProject, szImportFileName, szWishedName) ;
			return (rc == 0) ;
		}
		/// <summary>
		/// Uses only the client handle and not the project handle. The caller provides the buffer
		/// and gives its size in dwBufSize.
		/// </summary>
		public bool GetImportProgramName (string szImportFileName, StringBuilder szNameBuffer, uint dwBufSize)
		{
			uint rc = DBSrv.GetImportProgramName(_m_hClient, szImportFileName, szNameBuffer, dwBufSize) ;
			return (rc == 0) ;
		}
		#endregion

		#region Types operations
		/// <summary>
		/// Descriptor filled by GetTypeDesc. m_lstParam gets one DBVar per type parameter; m_nbIn
		/// and m_nbOut come from GetUDFBNbIO.
		/// </summary>
		public class DBType
		{
			public uint m_u32ID = 0 ;
			public string m_sName = "";
			public uint m_dwFlags = 0 ;
			public uint m_hUDFB = 0 ;
			public uint m_nbIn = 0 ;
			public uint m_nbOut = 0 ;
			public ArrayList m_lstParam = new ArrayList() ;
		}

		/// <summary>
		/// Clears lstType and builds one DBType per project type, in the same count, fill and
		/// describe pattern as GetPrograms.
		/// </summary>
		public int GetTypes(ArrayList lstType)
		{
			lstType.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbType(_m_hClient, _m_hProject) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrTypes = new uint[dwCount] ;
			DBSrv.GetTypes(_m_hClient, _m_hProject, arrTypes) ;
			
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBType type = new DBType() ;
				lstType.Add(type) ;
				GetTypeDesc(arrTypes[i], ref type)  ;
			}
			return lstType.Count ;
		}

		/// <summary>
		/// Fills the flags and name, the UDFB handle, the input and output counts, and then one
		/// DBVar per parameter through GetVarDesc. Parameters are appended to whatever m_lstParam
		/// already holds, which is empty on a new DBType. Success depends only on the name being
		/// non-null.
		/// </summary>
		public bool GetTypeDesc(uint hType, ref DBType type)
		{
			type.m_u32ID = hType ;
			IntPtr pName = DBSrv.GetTypeDesc(_m_hClient, _m_hProject, hType, ref type.m_dwFlags) ;
			type.m_sName = Marshal.PtrToStringAnsi(pName) ;
			type.m_hUDFB = DBSrv.GetTypeUDFB(_m_hClient, _m_hProject, hType) ;
			DBSrv.GetUDFBNbIO(_m_hClient, _m_hProject, hType, ref type.m_nbIn, ref type.m_nbOut) ;
			uint dwCount = DBSrv.GetNbTypeParam(_m_hClient, _m_hProject, hType) ;
			if ( dwCount != 0 )
			{
				uint [] arrVars = new uint[dwCount] ;
				DBSrv.GetTypeParams(_m_hClient, _m_hProject, hType, arrVars) ;
				for ( uint i = 0 ; i < dwCount ; ++i )
				{
					DBVar v = new DBVar() ;
					type.m_lstParam.Add(v) ;
					GetVarDesc(arrVars[i], ref v)  ;
				}
			}
			return ( type.m_sName != null ) ;
		}
	
		public uint FindType (string szType)
		{
			return DBSrv.FindType(_m_hClient, _m_hProject, szType) ;
		}

		public bool RenameType (uint hType, string szNewName)
		{
			return (DBSrv.RenameType(_m_hClient, _m_hProject, hType, szNewName) == 0) ;
		}
		public bool DeleteType (uint hType)
		{
			return (DBSrv.DeleteType(_m_hClient, _m_hProject, hType) == 0) ;
		}

		#region Enum types
		public uint CreateEnumType (string szName, string szValues)
		{
			return DBSrv.CreateEnumType(_m_hClient, _m_hProject, szName, szValues);
		}

		/// <summary>
		/// The native result is an ANSI string pointer, copied into a managed string; a null
		/// pointer gives null.
		/// </summary>
		public string GetEnumTypeValues (uint hType)
		{
			IntPtr pValue = DBSrv.GetEnumTypeValues(_m_hClient, _m_hProject, hType);
			return Marshal.PtrToStringAnsi(pValue) ;
		}

		public bool SetEnumTypeValues (uint hType, string szValues)
		{
			uint rc = DBSrv.SetEnumTypeValues(_m_hClient, _m_hProject, hType, szValues) ;
			return (rc == 0) ;
		}

		#endregion
		#region Bit field types
		public uint CreateBitFieldType (uint hBaseType, string szName, string szBits)
		{
			return DBSrv.CreateBitFieldType(_m_hClient, _m_hProject, hBaseType, szName, szBits) ;
		}
		
		/// <summary>
		/// Returns the bit definitions as text and writes the base type handle to phBaseType.
		/// </summary>
		public string GetBitFieldType (uint hType, ref uint phBaseType)
		{
			IntPtr pValue = DBSrv.GetBitFieldType(_m_hClient, _m_hProject, hType, ref phBaseType) ;
			return Marshal.PtrToStringAnsi(pValue) ;
		}

		public bool SetBitFieldType (uint hType, uint hBaseType, string szBits)
		{
			uint rc = DBSrv.SetBitFieldType(_m_hClient, _m_hProject, hType, hBaseType, szBits) ;
			return (rc == 0) ;		
		}
	

		#endregion
		#endregion

		#region Groups operations
		/// <summary>
		/// Descriptor filled by GetGroupDesc. Style, IO type, slot, sub-slot and variable count all
		/// come from a single native call.
		/// </summary>
		public class DBGroup
		{
			public uint m_u32ID = 0 ;
			public string m_sName = "";
			public uint m_dwGroupStyle = 0 ;
			public uint m_hIOType = 0 ;
			public uint m_dwSlot = 0 ;
			public uint m_dwSubSlot = 0 ;
			public uint m_nbVar = 0 ;
		}

		/// <summary>
		/// Lists groups in the order given by dwSortMethod (default 0). It clears the list first
		/// and returns 0 when no project is open or there are no groups.
		/// </summary>
		public int GetGroups(ArrayList lstGroup, uint dwSortMethod = 0)
		{
			lstGroup.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbGroup(_m_hClient, _m_hProject) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrGroups = new uint[dwCount] ;
			DBSrv.GetSortedGroups(_m_hClient, _m_hProject, arrGroups, dwSortMethod) ;
			
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBGroup group = new DBGroup() ;
				lstGroup.Add(group) ;
				GetGroupDesc(arrGroups[i], ref group) ;
			}
			return lstGroup.Count ;
		}

		public bool GetGroupDesc(uint hGroup, ref DBGroup group)
		{
			group.m_u32ID = hGroup ;
			IntPtr pName = DBSrv.GetGroupDesc(_m_hClient, _m_hProject, hGroup, ref group.m_dwGroupStyle, ref group.m_hIOType, 
				ref group.m_dwSlot, ref group.m_dwSubSlot, ref group.m_nbVar) ;
			group.m_sName = Marshal.PtrToStringAnsi(pName) ;
			return ( group.m_sName != null ) ;
		}

		public uint FindGroup (string szGroup)
		{
			return DBSrv.FindGroup(_m_hClient, _m_hProject, szGroup) ;
		}

		/// <summary>
		/// Picks one of four native calls: lock or unlock, each either for the group alone or in
		/// the Ex form when bWithVar is set. Each maps a return code of 0 to true.
		/// </summary>
		public bool LockGroup (uint hGroup, bool bLock, bool bWithVar = false)
		{
			bool rc;
			if (bLock)
			{
				if (bWithVar)
					rc = (DBSrv.LockGroupEx(_m_hClient, _m_hProject, hGroup) == 0) ;
				else
					rc = (DBSrv.LockGroup(_m_hClient, _m_hProject, hGroup) == 0) ;
			}
			else //unlock
			{
				if (bWithVar)
					rc = (DBSrv.UnlockGroupEx(_m_hClient, _m_hProject, hGroup) == 0) ;
				else
					rc = (DBSrv.UnlockGroup(_m_hClient, _m_hProject, hGroup) == 0) ;
			}
			return rc ;
		}

		public string GetGroupOwner (uint hGroup)
		{
			return DBSrv.GetGroupOwner(_m_hClient, _m_hProject, hGroup) ;
		}
		#endregion

		#region Variables operations
		/// <summary>
		/// Descriptor filled by GetVarDesc. m_sInitValue is filled separately through
		/// GetVarInitValue.
		/// </summary>
		public class DBVar
		{
			public uint m_u32ID = 0 ;
			public string m_sName = "";
			public uint m_hType = 0 ;
			public uint m_dwDim = 0 ;
			public uint m_dwStringLength = 0 ;
			public uint m_dwFlags = 0 ;
			public string m_sInitValue = "";
		}
		/// <param name="dwSortMethod">ELM_ExpSortMethod</param>
		public int GetVars(uint hGroup, ArrayList lstVar, uint dwSortMethod = 1)
		{
			lstVar.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbVar(_m_hClient, _m_hProject, hGroup) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrVars = new uint[dwCount] ;
			uint dwFirst = DBSrv.GetSortedVars(_m_hClient, _m_hProject, hGroup, dwSortMethod, arrVars) ;
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBVar v = new DBVar() ;
				lstVar.Add(v) ;
				GetVarDesc(arrVars[i], ref v) ;
			}
			return lstVar.Count ;
		}

		/// <summary>
		/// Looks up the variable's group first, because both the native description call and the
		/// initial-value call need the group handle along with the variable handle.
		/// </summary>
		public bool GetVarDesc(uint hVar, ref DBVar var)
		{
			var.m_u32ID = hVar ;
			uint hGroup = GetVarGroup(hVar) ;
			IntPtr pName = DBSrv.GetVarDesc(_m_hClient, _m_hProject, hGroup, hVar, ref var.m_hType, ref var.m_dwDim, 
				ref var.m_dwStringLength, ref var.m_dwFlags) ;
			var.m_sName = Marshal.PtrToStringAnsi(pName) ;
			// Receives the validity value from GetVarInitValue. The value is not kept, so
			// m_sInitValue is stored whatever validity is reported.
			uint dwTmp = 0 ;
			var.m_sInitValue = GetVarInitValue(hGroup, hVar, ref dwTmp ) ;
			return ( var.m_sName != null ) ;
		}

		public uint GetVarGroup (uint hVar)
		{
			return DBSrv.GetVarGroup(_m_hClient, _m_hProject, hVar) ;
		}

		public uint FindVarInGroup (uint hGroup, string szVarName)
		{
			return DBSrv.FindVarInGroup(_m_hClient, _m_hProject, hGroup, szVarName) ;
		}

		public uint CreateVar (uint hGroup, uint hType, uint dwDim, uint dwStringLength, uint dwFlags, string szVarName)
		{
			// UInt32.MaxValue is always passed as the fourth native argument. Callers cannot
			// choose it.
			return DBSrv.CreateVar(_m_hClient, _m_hProject, hGroup, UInt32.MaxValue, hType, dwDim, dwStringLength, dwFlags, szVarName) ;
		}

		public bool DeleteVar (uint hGroup, uint hVar)
		{
			return (DBSrv.DeleteVar(_m_hClient, _m_hProject, hGroup, hVar) == 0) ;
		}

		public bool RenameVar (uint hGroup, uint hVar, string szNewName)
		{
			return (DBSrv.RenameVar(_m_hClient, _m_hProject, hGroup, hVar, szNewName) == 0) ;
		}

		public bool CanRenameVar (uint hGroup, uint hVar, string szNewName)
		{
			return (DBSrv.CanRenameVar(_m_hClient, _m_hProject, hGroup, hVar, szNewName) == 0) ;
		}

		public string GetVarPrevName (uint hVar)
		{
			return DBSrv.GetVarPrevName(_m_hClient, _m_hProject, hVar) ;
		}

		public bool SetVarDesc (uint hGroup, uint hVar, uint hType, uint dwDim, uint dwStringLength,
			uint dwFlags)
		{
			return (DBSrv.SetVarDesc(_m_hClient, _m_hProject, hGroup, hVar, hType, dwDim,
				dwStringLength, dwFlags) == 0) ;
		}

		public bool CanSetVarDesc (uint hGroup, uint hVar, uint hType, uint dwDim, uint dwStringLength,
			uint dwFlags)
		{
			return (DBSrv.CanSetVarDesc(_m_hClient, _m_hProject, hGroup, hVar, hType, dwDim,
				dwStringLength, dwFlags) == 0) ;
		}

		public bool SetVarInitValue (uint hGroup, uint hVar, string szValue)
		{
			return (DBSrv.SetVarInitValue(_m_hClient, _m_hProject, hGroup, hVar, szValue) == 0) ;		
		}

		public bool CheckVarInitValue (uint hGroup, uint hVar, string szValue)
		{
			return (DBSrv.CheckVarInitValue(_m_hClient, _m_hProject, hGroup, hVar, szValue) == 0) ;				
		}

		public string GetVarInitValue (uint hGroup, uint hVar, ref uint pdwValid)
		{
			return DBSrv.GetVarInitValue(_m_hClient, _m_hProject, hGroup, hVar, ref pdwValid);
		}

		/// <summary>
		/// bLock selects LockVar or UnlockVar; both map a return code of 0 to true.
		/// </summary>
		public bool LockVar (uint hGroup, uint hVar, bool bLock)
		{
			if ( ! bLock )
				return (DBSrv.UnlockVar(_m_hClient, _m_hProject, hGroup, hVar) == 0) ;
			return (DBSrv.LockVar(_m_hClient, _m_hProject, hGroup, hVar) == 0) ;
		}

		public string GetVarOwner (uint hVar)
		{
			return DBSrv.GetVarOwner(_m_hClient, _m_hProject, hVar) ;
		}

		public uint FindVar (string szSymbol, uint hStartPos, uint hLocalGroup, uint dwFlags)
		{
			return DBSrv.FindVar(_m_hClient, _m_hProject, szSymbol, hStartPos, hLocalGroup, dwFlags) ;
		}

		public uint FindProgramVar (uint hProgram, string szVarName, ref uint phGroup, ref uint pbLocal)
		{
			return DBSrv.FindProgramVar(_m_hClient, _m_hProject, hProgram, szVarName, ref phGroup, ref pbLocal);
		}

		/// <summary>
		/// The caller provides arrFims and gives its size in dwBufSize. The native return value is
		/// passed through unchanged.
		/// </summary>
		public uint GetVarDimensions (uint hGroup, uint hVar, uint dwBufSize, uint[] arrFims)
		{
			return DBSrv.GetVarDimensions(_m_hClient, _m_hProject, hGroup, hVar, dwBufSize, arrFims);
		}

		public bool SetVarDimensions (uint hGroup, uint hVar, uint dwBufSize, uint[] arrFims)
		{
			uint rc = DBSrv.SetVarDimensions(_m_hClient, _m_hProject, hGroup, hVar, dwBufSize, arrFims) ;
			return (rc == 0) ;
		}
	
		/// <summary>
		/// Returns null unless the native selection succeeds. On success it copies the
		/// serialization buffer into a managed string and then releases the buffer, so the copy
		/// must happen before the release.
		/// </summary>
		public string SelectVar (string szText, ref DBSrv.str_K5DBvsel k5dbvsel, ref uint phVar)
		{
			string sVar = null ;
			if ( DBSrv.SelectVar(_m_hClient, _m_hProject, szText, ref k5dbvsel, ref phVar) )
			{
				IntPtr pVar = DBSrv.GetSerBuffer(_m_hClient);
				sVar = Marshal.PtrToStringAnsi(pVar);
				DBSrv.ReleaseSerBuffer(_m_hClient);
			}
			return sVar ;
		}

		public string SerializeVar (uint hVar)
		{
			// Releases any buffer left from an earlier call before serializing the variable into a
			// new one.
			DBSrv.ReleaseSerBuffer(_m_hClient);
			// The variable's group is looked up first, because SerializeVar needs both the group
			// and the variable handle.
			DBSrv.SerializeVar(_m_hClient, _m_hProject, GetVarGroup(hVar), hVar) ;
			IntPtr pVar = DBSrv.GetSerBuffer(_m_hClient);
			string sVar = Marshal.PtrToStringAnsi(pVar);
			DBSrv.ReleaseSerBuffer(_m_hClient);
			return sVar ;
		}
		/// <summary>
		/// Loads szSerial into the client's serialization buffer, pastes it into hGroup and returns
		/// the native result, which is the new variable handle. The buffer is released in all cases
		/// before returning.
		/// </summary>
		public uint PasteSerializedVar(uint hGroup, string szSerial)
		{
			DBSrv.SetSerBuffer(_m_hClient, szSerial);
			uint hVar = DBSrv.PasteSerializedVar(_m_hClient, _m_hProject, hGroup, UInt32.MaxValue) ;
			DBSrv.ReleaseSerBuffer(_m_hClient);
			return hVar ;
		}	

		#endregion

		#region Properties operations
		
		/// <summary>
		/// Pairs a property id with its value text.
		/// </summary>
		public class DBProp
		{
			public uint m_u32ID = 0 ;
			public string m_sValue = "";
		}

		/// <summary>
		/// For each property id on hObject, reads its value through GetProperty. Properties are
		/// handled differently from the other lists, which call a Get...Desc method.
		/// </summary>
		public int GetProperties(uint hObject, ArrayList lstProp)
		{
			lstProp.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbProp(_m_hClient, _m_hProject, hObject) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrProps = new uint[dwCount] ;
			DBSrv.GetProps(_m_hClient, _m_hProject, hObject, arrProps) ;
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBProp p = new DBProp() ;
				lstProp.Add(p) ;
				p.m_u32ID = arrProps[i];
				p.m_sValue = GetProperty(hObject, p.m_u32ID) ;
			}
			return lstProp.Count ;
		}

		public bool SetProperty(uint hObject, uint hProp, string szValue)
		{
			uint dw = DBSrv.SetProperty(_m_hClient, _m_hProject, hObject, hProp, szValue) ;
			return (dw == 0) ;
		}

		public string GetProperty(uint hObject, uint hProp)
		{
			return DBSrv.GetProperty(_m_hClient, _m_hProject, hObject, hProp) ;
		}

		public bool RemoveProperties(uint hObject)
		{
			return ( DBSrv.RemoveProperties(_m_hClient, _m_hProject, hObject) == 0 ) ;
		}

		/// <summary>
		/// Asks for the comment length first and reads the text only when the length is positive;
		/// otherwise it returns an empty string. The buffer capacity and the size passed are both
		/// one more than the length, so a length of 10 gives 11.
		/// </summary>
		public string GetComment (uint hObject, uint dwCommType)
		{
			string sTmp ="" ;
			uint dwLength = DBSrv.GetCommentLength(_m_hClient, _m_hProject, hObject, dwCommType) ;
			if ( 0 < dwLength )
			{
				StringBuilder sb = new StringBuilder((int)(dwLength+1));
				DBSrv.GetComment(_m_hClient, _m_hProject, hObject, dwCommType, sb, dwLength+1) ;
				sTmp = sb.ToString() ;
			}
			return sTmp ;
		}

		public bool SetComment (uint hObject, uint dwCommType, string szValue)
		{
			return (DBSrv.SetComment(_m_hClient, _m_hProject, hObject, dwCommType, szValue) == 0) ;
		}

		#endregion

		#region User definition

		// Returns serialized user groups
		public string SerUserGroups ()
		{
			// Writes the serialized user groups into the client buffer, which is then copied and
			// released as in SerializeVar.
			DBSrv.SerUserGroups(_m_hClient, _m_hProject) ;
			IntPtr pSer = DBSrv.GetSerBuffer(_m_hClient) ;
			string sSer = Marshal.PtrToStringAnsi(pSer);
			DBSrv.ReleaseSerBuffer(_m_hClient);
			return sSer ;
		}

		#endregion

		#region File globals
		public string GetGlobalFilePath (string szSuffix)
		{
			// A 260-character buffer is passed for the path, here and in GetEqvPath.
			StringBuilder szPath = new StringBuilder(260) ;
			DBSrv.GetGlobalFilePath(_m_hClient, _m_hProject, szSuffix, szPath) ;
			return szPath.ToString() ;
		}

		public string GetEqvPath (bool bCommon, uint hProgram)
		{
			StringBuilder szPath = new StringBuilder(260) ;
			// bCommon is passed to the native call as 1 when true and 0 when false.
			if ( bCommon )
				DBSrv.GetEqvPath(_m_hClient, _m_hProject, 1, hProgram, szPath) ;
			else
				DBSrv.GetEqvPath(_m_hClient, _m_hProject, 0, hProgram, szPath) ;
			return szPath.ToString() ;
		}
		#endregion

		#region Hot compiler settings
		public bool PutHotSettings (bool bEnabled, uint dwStamp, string szSettings)
		{
			// The boolean is sent as a number: 1 when enabled, 0 otherwise.
			uint bEnb = 0 ;
			if ( bEnabled )
				bEnb = 1 ;
			return (DBSrv.PutHotSettings(_m_hClient, _m_hProject, bEnb, dwStamp, szSettings) == 0) ;
		}

		/// <summary>
		/// Built from three project properties rather than a single native call. Hot mode counts as
		/// enabled when ENABLEHOT is present. The stamp is TIMESTAMPHOT parsed as decimal, or 0
		/// when that property is missing, and uint.Parse throws if its text is not a valid number.
		/// The return value is the SETTABLE text, or null.
		/// </summary>
		public string GetHotSettings (ref bool bEnabled, ref uint dwStamp)
		{
			string sTmp = GetProperty(_m_hProject, (uint)K5Constants.ProjectProperties.ENABLEHOT);
			bEnabled = ( sTmp != null ) ;
			sTmp = GetProperty(_m_hProject, (uint)K5Constants.ProjectProperties.TIMESTAMPHOT);
			if ( sTmp != null )
				dwStamp = uint.Parse(sTmp);
			else
				dwStamp = 0;
			sTmp = GetProperty(_m_hProject, (uint)K5Constants.ProjectProperties.SETTABLE);
			return sTmp ;
		}

		public bool IsHotEnabled ()
		{
			// Any nonzero native result means enabled.
			uint rc = DBSrv.IsHotEnabled(_m_hClient, _m_hProject) ;
			return ( rc != 0 ) ;
		}
		public void SetHotSizing (string szSettings)
		{
			DBSrv.SetHotSizing(_m_hClient, _m_hProject, szSettings) ;
		}
		public void EnableHot (bool bEnable)
		{
			// bEnable selects EnableHot or DisableHot; neither result is returned.
			if ( bEnable )
				DBSrv.EnableHot(_m_hClient, _m_hProject) ;
			else
				DBSrv.DisableHot(_m_hClient, _m_hProject) ;
		}
		public bool CleanHotTracks ()
		{
			return ( DBSrv.CleanHotTracks(_m_hClient, _m_hProject) == 0 ) ;
		}
		#endregion

		#region Expression help

		/// <summary>
		/// The native call writes the min and max index and the variable handle back through the
		/// ref arguments. It puts its text result in the client's serialization buffer, which is
		/// copied and then released.
		/// </summary>
		public string GetExpSubItems (uint hParentProgram, string szText,
			ref uint dwMinIndex, ref uint dwMaxIndex, ref uint hVar)
		{
			DBSrv.GetExpSubItems(_m_hClient, _m_hProject, hParentProgram, szText,
				ref dwMinIndex, ref dwMaxIndex, ref hVar) ;
			IntPtr pStr = DBSrv.GetSerBuffer(_m_hClient) ;
			string sTmp = Marshal.PtrToStringAnsi(pStr) ;
			DBSrv.ReleaseSerBuffer(_m_hClient);
			return sTmp ;
		}

		#endregion

		#region Files

		/// <summary>
		/// Pairs a file handle with the text returned by GetFileDesc.
		/// </summary>
		public class DBFile
		{
			public uint m_u32ID = 0 ;
			public string m_sValue = "";
		}

		/// <summary>
		/// Lists files matching szExt, in the same count, fill and describe pattern as the other
		/// lists.
		/// </summary>
		public int GetFiles(string szExt, ArrayList lstFile)
		{
			lstFile.Clear() ;
			if ( _m_hProject == 0 )
				return 0 ;
			uint dwCount = DBSrv.GetNbFile(_m_hClient, _m_hProject, szExt) ;
			if ( dwCount == 0 )
				return 0 ;
			uint [] arrFiles = new uint[dwCount] ;
			DBSrv.GetFiles(_m_hClient, _m_hProject, szExt, arrFiles) ;
			
			for ( uint i = 0 ; i < dwCount ; ++i )
			{
				DBFile f = new DBFile() ;
				lstFile.Add(f) ;
				GetFileDesc(arrFiles[i], ref f) ;
			}
			return lstFile.Count ;
		}

		public bool GetFileDesc(uint hFile, ref DBFile file)
		{
			file.m_u32ID = hFile ;
			IntPtr pName = DBSrv.GetFileDesc(_m_hClient, _m_hProject, hFile) ;
			file.m_sValue = Marshal.PtrToStringAnsi(pName);
			return ( file.m_sValue != null ) ;
		}


		public uint FindFile (string szName)
		{
			return DBSrv.FindFile(_m_hClient, _m_hProject, szName) ;
		}

		public bool CanCreateFile(string szName)
		{
			return (DBSrv.CanCreateFile(_m_hClient, _m_hProject, szName) == 0) ;
		}
		public uint CreateFile (string szName)
		{
			return DBSrv.CreateFile(_m_hClient, _m_hProject, szName) ;
		}

		public bool RenameFile (uint hFile, string szNewName)
		{
			return ( DBSrv.RenameFile(_m_hClient, _m_hProject, hFile, szNewName) == 0 ) ;
		}

		public bool DeleteFile (uint hFile)
		{
			return ( DBSrv.DeleteFile(_m_hClient, _m_hProject, hFile) == 0 ) ;
		}

		/// <summary>
		/// bLock selects LockFile or UnlockFile; both map a return code of 0 to true.
		/// </summary>
		public bool LockFile (uint hFile, bool bLock)
		{
			if ( ! bLock )
				return ( DBSrv.UnlockFile(_m_hClient, _m_hProject, hFile) == 0 ) ;
			return ( DBSrv.LockFile(_m_hClient, _m_hProject, hFile) == 0 ) ;
		}

		public bool SaveFileChanges (uint hFile)
		{
			return ( DBSrv.SaveFileChanges(_m_hClient, _m_hProject, hFile) == 0 ) ;
		}

		public bool LookForNewFiles ()
		{
			return ( DBSrv.LookForNewFiles(_m_hClient, _m_hProject) == 0 ) ;
		}

		/// <summary>
		/// Returns the native result unchanged, which is the handle of the copy.
		/// </summary>
		public uint CopyFile(uint hFile, string szDstName)
		{
			return DBSrv.CopyFile(_m_hClient, _m_hProject, hFile, szDstName);
		}
		#endregion
	};
}
