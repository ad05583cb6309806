using SyreLio.Settings.Model;
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
	/// <summary>
	/// wrapper methods of the K5MW.K5DLL library
	/// </summary>
	public class WrapMW
	{
    #region private fields

	     uint	_m_hClient;		// MW connection handle
	     uint	_m_hProject;	// MW project handle
	     #endregion


	    #region Static Public methods

	    /// <summary>
		/// Get the kind of object in string
		/// </summary>
		/// <param name="dwID">symbol handle</param>
		/// <returns>kind of object</returns>
		static public uint GetKindOfObject( uint dwID)
		{
			return MW.GetKindOfObject(dwID);
		}

		/// <summary>
		/// Get string from message code
		/// </summary>
		/// <param name="dwRC">message code</param>
		/// <returns>message string</returns>
		static public string GetMessage( uint dwRC)
		{
			return MW.GetMessage(dwRC);
		}

	    #endregion

	    #region Public methods

        /// <summary>
        /// Open the first project with defined specific comm driver & settings
        /// </summary>
        /// <param name="hwndCallback">handle of window for callback</param>
        /// <param name="msgCallback">callback notification message</param>
        /// <param name="szProjectPath">project path</param>
        /// <param name="szSettings">comm settings</param>
        /// <param name="dwPassword">password</param>
        /// <param name="dwFlags">Single or Dual Port mode</param>
        /// <param name="szCommDriver">comm driver</param>
        /// <param name="hClient">client</param>
        /// <param name="szClientName">client name</param>
        /// <param name="dwTargetID">target ID</param>
        /// <param name="dwProtocol">protocol</param>
        /// <returns>true if done</returns>
        public bool OpenFirst(IntPtr hwndCallback, uint msgCallback, string szProjectPath,
			string szSettings, uint dwPassword = 0, uint dwFlags = 0,
			string szCommDriver = "K5NET5.DLL", uint hClient = 0, string szClientName = null,
			uint dwTargetID = 1, uint dwProtocol = 0)
		{
			//close current project if opened
			Close();

			//connect to K5 MW with open first project once needed
			_m_hClient = MW.Connect(
				hWnd: hwndCallback,
				uMsg: msgCallback,
				flags: dwFlags,
				data: 0,
				szClient: szClientName);

			// A zero handle means the connection failed. Close is still called so both handles end
			// up zero and IsReady reports false.
			if( _m_hClient == 0)
			{
				//impossible to connect to K5 MW
				Close();
				return false;
			}
			//if no comm driver defined, use default one
			if( szCommDriver == null)
			{
				szCommDriver = "K5NET5.DLL";
			}
			//Open first K5 project
			_m_hProject = dwPassword != 0 ? MW.OpenProjectPass(dwPassword, _m_hClient, szProjectPath, szCommDriver, szSettings, dwTargetID, dwProtocol) :
				MW.OpenProject(_m_hClient, szProjectPath,
					// whole project path & name
					szCommDriver, // communication driver dll
					szSettings,	// settings
					dwTargetID,		// "All" targets
					dwProtocol);	// protocol (All)

			// A zero project handle is treated as failure. Close also disconnects the client
			// opened just above, so no half-open state remains.
			if( _m_hProject == 0)
			{
				Close();
				return false;
			}

			return true;
		}
		/// <summary>
		/// open the first project with All targets / all protocols, and default settings
		/// </summary>
		/// <param name="hwndCallback">handle of window for callback</param>
		/// <param name="msgCallback">callback notification message</param>
		/// <param name="szProjectPath">project path</param>
		/// <param name="dwFlags">Single or Dual Port mode</param>
		/// <param name="hClient">client</param>
		/// <param name="szClientName">client name</param>
		/// <returns>true if done</returns>
		public bool Open(IntPtr hwndCallback, uint msgCallback, string szProjectPath, uint dwFlags = 0, uint hClient = 0, string szClientName = null)
		{
			// This is OpenFirst with an empty settings string, the default driver, target 1 and
			// protocol 0.
			return OpenFirst(hwndCallback: hwndCallback,
				msgCallback: msgCallback,
				szProjectPath: szProjectPath,
				szSettings: "", // default settings
				dwPassword: 0,
				dwFlags: dwFlags,
				szCommDriver: null, // default one
				hClient: hClient,
				szClientName: szClientName,
				dwTargetID: 1, // "All" targets
				dwProtocol: 0); // protocol (All)
		}

		/// <summary>
		/// Close project & disconnect
		/// </summary>
		/// <param name="bLast">don't keep project in memory, if project includes LINKS</param>
		public void Close(bool bLast = false)
		{
			if( _m_hProject != 0)
			{
				// The project is closed before the client disconnects, because the close call
				// still needs the live client handle.
				MW.CloseProject( _m_hClient, _m_hProject);
				if( bLast)
				{
					// don't keep project in memory, if project includes LINKs
					MW.CloseProject( ~0U, _m_hProject);
				}
			}
			// Both handles are reset even when they were already zero, so Close can be called
			// repeatedly. OpenFirst relies on this by calling it before it connects.
			_m_hProject = 0;
			if( _m_hClient != 0)
			{
				MW.Disconnect( _m_hClient);
			}
			_m_hClient = 0;
		}

		/// <summary>
		/// Subscribe app window to log listboxes
		/// </summary>
		/// <param name="hwndLogListbox">hwnd of log listbox</param>
		/// <param name="hwndTraceListbox">hwnd of trace listbox</param>
		/// <returns>true if done</returns>
		public bool SubscribeToLog( IntPtr hwndLogListbox, IntPtr hwndTraceListbox)
		{
			// For these wrappers a native return of 0 means success.
			return ( MW.SubscribeToLog(_m_hClient, hwndLogListbox, hwndTraceListbox) == 0);
		}

		/// <summary>
		/// Update the callback when it is modified
		/// </summary>
		/// <param name="hwndCallback">client handle</param>
		/// <param name="msgCallback">callback notification message</param>
		/// <returns>true if done</returns>
		public bool SetCallback( IntPtr hwndCallback, uint msgCallback)
		{
			return ( MW.SetCallback(_m_hClient, hwndCallback, msgCallback) == 0);
		}

		/// <summary>
		/// Get the client name
		/// </summary>
		/// <returns>client name</returns>
		public string GetClientName()
		{
			return MW.GetClientName(_m_hClient);
		}

		/// <summary>
		/// Get client handle
		/// </summary>
		/// <returns>client handle</returns>
		public uint GetClientHandle()
		{
			return _m_hClient;
		}

		/// <summary>
		/// Get project handle
		/// </summary>
		/// <returns>project handle</returns>
		public uint GetProjectHandle()
		{
			return _m_hProject;
		}

		/// <summary>
		/// Check if project is ready. Not valid during "Loading in progress"
		/// </summary>
		/// <returns>true if project is ready</returns>
		public bool IsReady()
		{
			// This only reflects whether a project handle is held. It does not query the runtime.
			return ( ( _m_hProject == 0) ? false : true);
		}

		/// <summary>
		/// Edit project settings
		/// </summary>
		/// <param name="hWnd">dialog parent window</param>
		/// <param name="szProjectPath">project path</param>
		/// <param name="szDriver">comm driver name</param>
		/// <param name="szSettings">comm settings</param>
		/// <returns>TRUE if done</returns>
		public bool EditSettings(IntPtr hWnd, string szProjectPath, ref string szDriver, ref string szSettings)
		{
			bool	bRC;
			System.Text.StringBuilder	sb = new System.Text.StringBuilder(256);
			// The settings buffer is much larger than the driver buffer because settings strings
			// may exceed 256 characters.
			System.Text.StringBuilder	ss = new System.Text.StringBuilder(4095); // settings may exceed 256 characters

			// The ref outputs are cleared first, so the caller gets empty strings, not stale
			// values, when the dialog returns false.
			szDriver = "";
			szSettings = "";
			bRC = MW.EditSettings( hWnd, szProjectPath, sb, ss);
			if( bRC)
			{
				szDriver = sb.ToString();
				szSettings = ss.ToString();
			}

			return bRC;
		}

		/// <summary>
		/// Find out if project is opened or not
		/// </summary>
		/// <param name="szProjectPath">project path</param>
		/// <returns>project handle</returns>
		public uint FindProject( string szProjectPath)
		{
			return MW.FindProject( szProjectPath);
		}

		/// <summary>
		/// Checks the connection status.
		///This function must be called at least once every 2 seconds.
		/// </summary>
		/// <returns>true if communication ok</returns>
		public bool IsCommOK()
		{
			// The native result is non-zero when communication is OK, which is the opposite of the
			// zero-means-success convention used by Log, Execute and similar calls.
			return ( ( MW.IsCommOK( _m_hClient, _m_hProject) == 0) ? false : true );
		}

		/// <summary>
		/// Check if application CPU is in simulation mode or not
		/// </summary>
		/// <returns>true if is in simulation mode</returns>
		public bool IsSimulMode()
		{
			return ( ( MW.IsSimulMode(_m_hClient, _m_hProject) == 0) ? false : true);
		}

		/// <summary>
		/// Ask the application to "accept app control".
		/// This consists in setting the "ReqCtrlSrc" of the current application CPU to "SoftPLC"
		/// </summary>
		/// <returns>true if command accepted</returns>
		public bool AcceptAppCtl()
		{
			return ( ( MW.AcceptAppCtl( _m_hClient, _m_hProject) == 0) ? false : true);
		}

		/// <summary>
		/// Send a string to the K5 syslog (K5 report window dedicated to "trace" function)
		/// </summary>
		/// <param name="szLog">String to send</param>
		/// <returns>true if done</returns>
		public bool Log( string szLog)
		{
			return ( MW.Log( _m_hClient, _m_hProject, szLog) == 0);
		}

		/// <summary>
		/// Check if there are any breakpoints in the project
		/// </summary>
		/// <returns>true if breakpoints exist</returns>
		public bool HasBreakpoints()
		{
			return ( ( MW.HasBreakpoints( _m_hClient, _m_hProject) == 0) ? false : true);
		}

		/// <summary>
		/// Set Hexadecimal mode on/off for the Prompt and Debug tools windows
		/// </summary>
		/// <param name="bHexMode">true to use hexa values</param>
		public void SetHexMode( bool bHexMode)
		{
			// The bool is translated to the 1/0 value the native call expects.
			if( bHexMode )
			{
				MW.SetHexMode( _m_hClient, _m_hProject, 1);
			}
			else
			{
				MW.SetHexMode( _m_hClient, _m_hProject, 0);
			}
		}

		/// <summary>
		/// Get the mode in which the Prompt and Debug tools windows are in (HEX or not)
		/// </summary>
		/// <returns>true if mode is hexa, false if other modes</returns>
		public bool GetHexMode()
		{
			uint	dwValue;

			dwValue = MW.GetHexMode( _m_hClient, _m_hProject);
			// Any non-zero native value is read as hex mode on.
			return ( ( dwValue == 0) ? false : true);
		}

		/// <summary>
		/// Select a defined symbol and return its value
		/// </summary>
		/// <param name="szCommand">command</param>
		/// <param name="szParent">parent symbol</param>
		/// <returns>result of the selection</returns>
		public string Prompt(string szCommand, string szParent)
		{
			return MW.Prompt(_m_hClient, _m_hProject, szCommand, szParent);
		}

		/// <summary>
		/// Enable or disable the realtime checking of breakpoints while LD stepping
		/// </summary>
		/// <param name="bEnable">enable or not realtime checking</param>
		public void EnableBkCheck(bool bEnable)
		{
			MW.EnableBkCheck(_m_hClient, _m_hProject, bEnable);
		}

		/// <summary>
		/// Get communication link status & CPU status
		/// </summary>
		/// <param name="dwCnxStatus">connection status</param>
		/// <param name="dwAppStatus">application status</param>
		/// <returns>status string</returns>
		public string GetStatus( ref uint dwCnxStatus, ref uint dwAppStatus)
		{
			return MW.GetStatus( _m_hClient, _m_hProject, ref dwCnxStatus, ref dwAppStatus);
		}

		/// <summary>
		/// Execute a command line.
		/// </summary>
		/// <param name="sCommand">the command line</param>
		/// <returns>true if zero</returns>
		public bool Execute( string sCommand)
		{
			return ( MW.Execute(_m_hClient, _m_hProject, sCommand) == 0);
		}

		// check if symbol can be forced
		public bool CanForce( string szSymbol, string szValue)
		{
			return ( MW.CanForce( _m_hClient, _m_hProject, szSymbol, szValue) == 0);
		}

		// control symbol value (clicks)
		public bool Control(IntPtr hwndParent, uint x, uint y, string szSymbol, string szParentSymbol, uint dwFlags)
		{
			return ( MW.Control( _m_hClient, _m_hProject, hwndParent, x, y, szSymbol, szParentSymbol, dwFlags) == 0);
		}
		// edit the symbol value, using a dialog box
		public bool EditValue(IntPtr hwndParent, uint x, uint y, string szSymbol, string szParentSymbol, ref string szValue, uint dwFlags)
		{
			System.Text.StringBuilder	sb = new System.Text.StringBuilder(256);
			uint	dwRC;
			bool	fReturn;

			dwRC = MW.EditValue( _m_hClient, _m_hProject, hwndParent, x, y, szSymbol, szParentSymbol, sb, dwFlags);
			// szValue is taken from the buffer whatever the return code was. The buffer holds at
			// most 256 characters.
			szValue = sb.ToString();
			// Here success is a non-zero native return, not a zero one.
			fReturn = ( ( dwRC == 0) ? false : true);
			return fReturn;
		}

		// =====================================================

		// subscribe to a symbol value
		public bool Subscribe( uint loop, string syb, string parent)
		{
			return ( MW.Subscribe(_m_hClient, _m_hProject, loop, syb, parent) == 0);
		}

		// unsubscribe to a symbol value
		public bool Unsubscribe(uint loop)
		{
			return ( MW.Unsubscribe( _m_hClient, _m_hProject, loop) == 0);
		}

		// Is the symbol linked to a Hexadecimal view?
		public bool IsSymbolHexOn(string szSymbol, string szParentSymbol)
		{
			return MW.IsSymbolHexOn(_m_hClient, _m_hProject, szSymbol, szParentSymbol);
		}

		// get the string value of a variable
		public string GetStringValue( string syb, string parent)
		{
			IntPtr pStr;

			pStr = MW.GetStringValue( _m_hClient, _m_hProject, syb, parent);
			// The native call returns a pointer to an ANSI string. A zero pointer yields null.
			return Marshal.PtrToStringAnsi(pStr);
		}

		/// <summary>
		/// Get a debug binary as a hexadecimal value
		/// </summary>
		/// <param name="szSymbol">symbol name</param>
		/// <param name="szParentSymbol">parent symbol name</param>
		/// <returns>null if error, string in hexa else</returns>
		public string GetDumpValue(string szSymbol, string szParentSymbol)
		{
			return MW.GetDumpValue(_m_hClient, _m_hProject, szSymbol, szParentSymbol);
		}

		// get binary value of a variable
		public bool GetBinValue( string syb, string parent, byte[] arrValue, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			uint	retVal;

			retVal = MW.GetBinValue( _m_hClient, _m_hProject, syb, parent, arrValue, ref dwValid, ref dwLocked);
			// Valid and locked are reported through the ref flags even when retVal signals
			// failure, so check the return value first.
			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return ( retVal == 0);
		}

		// get the string value of a subscription defined symbol
		public string GetIDStringValue( uint loop)
		{
			return MW.GetIDStringValue(_m_hClient, _m_hProject, loop);
		}

		// get the binary value of a subscription defined symbol
		public bool GetIDBinValue( uint hLoopID, byte[] arrValue, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			uint	retVal;

			retVal = MW.GetIDBinValue(_m_hClient, _m_hProject, hLoopID, arrValue, ref dwValid, ref dwLocked);
			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return ( retVal == 0);
		}

		// get long value of a variable
		public int GetLongValue( string szSymbol, string szParentSymbol, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			int		intRC;

			// The value is returned directly, so failure can only be told apart through bValid.
			intRC = MW.GetLongValue(_m_hClient, _m_hProject, szSymbol, szParentSymbol, ref dwValid, ref dwLocked);
			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return intRC;
		}

		// get the long value of a subscription defined symbol
		public int GetIDLongValue(uint hLoopID, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			int		intRC;

			intRC = MW.GetIDLongValue( _m_hClient, _m_hProject, hLoopID, ref dwValid, ref dwLocked);

			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return intRC;
		}

		// get the double value of a variable
		public double GetDoubleValue( string szSymbol, string szParentSymbol, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			double	fDblRC;

			fDblRC = MW.GetDoubleValue( _m_hClient, _m_hProject, szSymbol, szParentSymbol, ref dwValid, ref dwLocked);
			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return fDblRC;
		}

		// get the double value of a subscription defined symbol
		public double GetIDDoubleValue( uint hLoopID, ref bool bValid, ref bool bLocked)
		{
			uint	dwValid = 0;
			uint	dwLocked = 0;
			double	fDblRC;

			fDblRC = MW.GetIDDoubleValue( _m_hClient, _m_hProject, hLoopID, ref dwValid, ref dwLocked);
			bValid = ( ( dwValid == 0) ? false : true );	// TRUE if the variable is valid
			bLocked = ( ( dwLocked == 0) ? false : true );	// TRUE if the variable is locked

			return fDblRC;
		}

		/// <summary>
		/// Get the alias of the value of a _BOOL23 variable according to the variable definition
		/// </summary>
		/// <param name="hLoopID">loop</param>
		/// <param name="dwValue">value</param>
		/// <returns>null if input is wrong or if variable is not defined as _BOOL23</returns>
		public string GetIDBoolAlias(uint hLoopID, uint dwValue)
		{
			return MW.GetIDBoolAlias(_m_hClient, _m_hProject, hLoopID, dwValue);
		}

		// Search for symbol definition
		public uint FindSymbolByName( string szSymbol)
		{
			return MW.FindSymbolByName( _m_hClient, _m_hProject, szSymbol);
		}

		// Check <index> interval, and format it unambiguously
		public bool FormatSymbolIndex(string szSymbol, uint dwRawIndex, ref string szBuffer)
		{
			// The formatted index must fit in a 20-character buffer.
			System.Text.StringBuilder	sb = new System.Text.StringBuilder(20);
			uint	dwRC;

			dwRC = MW.FormatSymbolIndex( _m_hClient, _m_hProject, szSymbol, dwRawIndex, sb);
			szBuffer = sb.ToString();
			return ( dwRC == 0 );
		}

		public bool UPDialog1(IntPtr hwndParent, string szDstFile, string szDriver, string szConf)
		{
			return ( MW.UPDialog1(hwndParent, szDstFile, szDriver, szConf) == 0 );
		}

		public bool IsDebugInfoAvailable()
		{
			return ( (MW.IsDebugInfoAvailable(_m_hClient, _m_hProject) == 0) ? false : true );
		}

		public uint SubscribeToCallStack(uint hFirstLoopID)
		{
			return MW.SubscribeToCallStack(_m_hClient, _m_hProject, hFirstLoopID);
		}

		/// <summary>
		/// Subscribe to and retrieve the breakpoint position of any program
		/// </summary>
		/// <param name="hFirstLoopID">first loop id</param>
		/// <returns>loop id</returns>
		public uint SubscribeToBreakpoints(uint hFirstLoopID)
		{
			return MW.SubscribeToBreakpoints(_m_hClient, _m_hProject, hFirstLoopID);
		}

		/// <summary>
		/// Retrieve the callstack of a given task
		/// </summary>
		/// <param name="hFirstLoopID">Loop Id</param>
		/// <param name="dwNbLoop">Depth of the stack</param>
		/// <returns>callstack as a string</returns>
		public string GetCallStackString(uint hFirstLoopID, uint dwNbLoop)
		{
			return MW.GetCallStackString( _m_hClient, _m_hProject, hFirstLoopID, dwNbLoop);
		}

		public uint GetCallStackLB(uint hFirstLoopID, IntPtr hwndListBox, uint dwNbLoop)
		{
			return MW.GetCallStackLB(_m_hClient, _m_hProject, hFirstLoopID, hwndListBox, dwNbLoop);
		}

		/// <summary>
		/// Query the location of SFC or LD Step, when execution is stopped
		/// </summary>
		/// <returns>location</returns>
		public string GetSteppingLocation()
		{
			return MW.GetSteppingLocation( _m_hClient, _m_hProject);
		}

		/// <summary>
		/// Get the location of programm SFC or LD Step, when execution is stopped
		/// </summary>
		/// <returns>location of programm SFC or LD Step</returns>
		public string GetSteppedProgram()
		{
			return MW.GetSteppedProgram(_m_hClient, _m_hProject);
		}

		/// <summary>
		/// Get the instance of the stepped program
		/// </summary>
		/// <returns>instance of stepped program</returns>
		public string GetSteppedInstance()
		{
			return MW.GetSteppedInstance( _m_hClient, _m_hProject);
		}

		/// <summary>
		/// Set, clear or toggle a breakpoint
		/// </summary>
		/// <param name="dwStyle">style of the breakpoint</param>
		/// <param name="szProgram">program where the breakpoint has to be set (top parent program)</param>
		/// <param name="szSfcLocation">location of the breakpoint in the program (must have before specified the dwStyle)</param>
		/// <param name="szSfcActionBlock">location of the breakpoint in the sfc action block only</param>
		/// <param name="dwX">column position of the breakpoint in the source (caution: limited to 1024 columns only)</param>
		/// <param name="dwYorLine">row position of the location or index of the breakpoint in the list (this is not the line number displayed in the editor)</param>
		/// <returns>true if done</returns>
		public bool SetBreakpoint(uint dwStyle, string szProgram, string szSfcLocation, string szSfcActionBlock, ref uint dwX, ref uint dwYorLine)
		{
			return ( MW.SetBreakpoint(_m_hClient, _m_hProject, dwStyle, szProgram, szSfcLocation, szSfcActionBlock, ref dwX, ref dwYorLine) == 0 );
		}

		/// <summary>
		/// Hit the breakpoint
		/// </summary>
		/// <param name="bStrict">strict check</param>
		/// <param name="szProgram">program where the breakpoint has to be set (top parent program)</param>
		/// <param name="szSfcLocation">location of the breakpoint in the program (must have before specified the dwStyle)</param>
		/// <param name="szSfcActionBlock">location of the breakpoint in the sfc action block only</param>
		/// <param name="dwX">column position of the breakpoint in the source (caution: limited to 1024 columns only)</param>
		/// <param name="dwYorLine">row position of the location or index of the breakpoint in the list (this is not the line number displayed in the editor)</param>
		/// <returns>TRUE if breakpoint is hit</returns>
		public bool CheckBreakpoint(bool bStrict, string szProgram, string szSfcLocation, string szSfcActionBlock, ref uint dwX, ref uint dwYorLine)
		{
			return MW.CheckBreakpoint(_m_hClient, _m_hProject, bStrict, szProgram, szSfcLocation, szSfcActionBlock, ref dwX, ref dwYorLine);
		}

		public void CheckDialogBox(IntPtr hwndParent, string szDriver, string szConf)
		{
			MW.CheckDialogBox(hwndParent, szDriver, szConf);
		}

		public bool FileTransferDialog(IntPtr hwndParent, bool bSend, string szLocal, string szRemote,
			string szTitle, string szSettings, string szProject, string szDriver)
		{
			uint bRC;

			// This maps the bool to the numeric direction flag the native dialog expects.
			if( bSend)
			{
				// send file to CPU
				bRC = 1;
			}
			else
			{
				// get file from CPU
				bRC = 0;
			}
			// The direction is passed as 1 for sending to the CPU and 0 for fetching from it. A
			// zero native result counts as success.
			return ( MW.FTDialog1(hwndParent, bRC, szLocal, szRemote, szTitle,
				szSettings, szProject, szDriver) == 0);
		}
		#endregion
	}

	/// <summary>
	/// Helper class to use K5 prompt library
	/// </summary>
	public class PRP
	{
		[DllImport("K5PRP.dll", EntryPoint = "K5PRP_PromptEx", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr _PromptEx(string sProjectPath, string sCommandLine, ref uint u32OK, ref uint u32DataIn, ref uint u32DataOut);

		/// <summary>
		/// Run a K5 Prompt Command on any project
		/// </summary>
		/// <param name="sProjectPath">Name of K5 project. Can be not opened.</param>
		/// <param name="sCommandLine">Prompt Command</param>
		/// <param name="u32OK">Return Code (0 if no error)</param>
		/// <returns>Prompt return string</returns>
		/// <remarks>Know bug: sCommandLine : Transfer_Var & Transfer_Config ONLY works with full project path name</remarks>
		public static string PromptEx(string sProjectPath, string sCommandLine, ref uint u32OK)
		{
            // These in/out data words are required by the native signature but are not exposed to
            // callers; their values after the call are discarded.
            uint u32DataIn = 0;
			uint u32DataOut = 0;

            IntPtr pStr = _PromptEx(sProjectPath, sCommandLine, ref u32OK, ref u32DataIn, ref u32DataOut);
			// The returned ANSI pointer is copied into a managed string. A zero pointer gives
			// null.
			return Marshal.PtrToStringAnsi(pStr);
		}
	};
    /// <summary>
    /// Helper class to use K5 xref library ("find in files", "replace in files")
    /// </summary>
    public class K5WrapRef
    {
        #region statics
        #region XREF constants
        /// <summary>
        /// These are bit flags and may be OR-combined in dwFlags.
        /// </summary>
        public const uint K5XREF_WHOLEWORD = 0x00000002;
        public const uint K5XREF_CASES = 0x00000004;
        public const uint K5XREF_QUIETFIND = 0x00000008;
        #endregion
        [DllImport("K5XREF.DLL", EntryPoint = "K5XRef_FindInFiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FindInFiles(string szProjectPath, string szSearched, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, uint dwData);
        [DllImport("K5XREF.DLL", EntryPoint = "K5XRef_ReplaceInFiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReplaceInFiles(IntPtr hwndParent, string szProjectPath, string szSearched, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, uint dwData);
        [DllImport("K5XREF.DLL", EntryPoint = "K5XRef_AutoReplaceInFiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AutoReplaceInFiles(IntPtr hwndParent, string szProjectPath, string szOld, string szNew, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, uint dwData);
        [DllImport("K5XREF.DLL", EntryPoint = "K5XRefMP_ReplaceInFiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReplaceInFilesMP(IntPtr hwndParent, string szProjectList, string szDefProject, string szSearched, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, IntPtr dwData);
        [DllImport("K5XREF.DLL", EntryPoint = "K5XRef_FindMultAssign", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FindMultAssign(string szProjectPath, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, uint dwData);
		[DllImport("K5XREF.DLL", EntryPoint = "K5XRefMP_FindUnusedVars", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FindUnusedVars(string szProjectList, string szDefProject, IntPtr hwndOutputListbox, IntPtr fOutputFile, uint dwFlags, uint dwData);
        #endregion
        /// <summary>
        /// Special case call for ReplaceInFilesMP which takes a string szData
        /// </summary>
        /// <param name="szProjectList">list of projects names separated with ','</param>
        /// <param name="szDefProject">project actually opened in MW</param>
        /// <param name="szOld">string to replace</param>
        /// <param name="szNew">new string</param>
        /// <param name="hwndOutputListbox">listbox window handle for search output log</param>
        /// <param name="dwFlags">flags = K5XREF_CASES ...</param>
        /// <returns>TRUE if done</returns>
        public static int ReplaceInFilesMP(string szProjectList, string szDefProject, string szOld, string szNew, IntPtr hwndOutputListbox, uint dwFlags)
        {
            // Quiet-find is always forced on, whatever the caller passed in dwFlags. The bit test
            // keeps any other flags untouched, so K5XREF_CASES | K5XREF_WHOLEWORD (0x6) becomes
            // 0xE.
            if ((dwFlags & K5XREF_QUIETFIND) != K5XREF_QUIETFIND)
            {
                dwFlags |= K5XREF_QUIETFIND;
            }

            // convert szNew in pointer
            IntPtr ptr = Marshal.StringToHGlobalAnsi(szNew);
            int retVal = ReplaceInFilesMP(IntPtr.Zero, szProjectList, szDefProject, szOld, hwndOutputListbox, IntPtr.Zero, dwFlags, ptr);
            // The buffer is released as soon as the call returns, so it is only valid for the
            // duration of that single native call.
            Marshal.FreeHGlobal(ptr);

            return retVal;
        }
        /// <summary>
        /// Special case call for ReplaceInFilesMP with default szDefProject
        /// </summary>
        /// <param name="szProject">list of projects names separated with ','</param>
        /// <param name="szOld">string to replace</param>
        /// <param name="szNew">new string</param>
        /// <param name="hwndOutputListbox">listbox window handle for search output log</param>
        /// <param name="dwFlags">flags = K5XREF_CASES ...</param>
        /// <returns>TRUE if done</returns>
        public static int ReplaceInFilesMP(string szProject, string szOld, string szNew, IntPtr hwndOutputListbox, uint dwFlags)
        {
            // The same string is used both as the project list and as the project opened in MW.
            return ReplaceInFilesMP(szProject, szProject, szOld, szNew, hwndOutputListbox, dwFlags);
        }
    };
	/// <summary>
	/// Helper class to use Intellisense
	/// </summary>
	public class K5Intellisense
	{
		#region statics
		[DllImport("K5IS.DLL", EntryPoint = "K5IS_Activate", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool Activate(uint hProject, bool bActive);
		#endregion
	};
    /// <summary>
    /// Helper class to use K5 XML
    /// </summary>
    /// <remarks>About XML export : in K5, indexes described in symbol pathname are only in the form [x,y].
    /// exemple, instead of [a+1], there will be : [#&lt;-1,0,4#a]</remarks>
    public class K5WrapXML
    {
        #region statics
        #region K5WrapXML constants
        public const uint K5XML_OK = 0;

        public const uint K5XML_K5 = 0;		// XML import/export in K5 format

        public const uint K5XMLIMPORT_CREATEPROJECT = 1;		// create project if not found
        /// <summary>
        /// This is a bit value, so it combines with K5XMLIMPORT_CREATEPROJECT as 1 | 2 = 3.
        /// </summary>
        public const uint K5XMLIMPORT_KEEPSTRUCTITEMS = 2;		// do not create only new items instead

        public const uint K5XMLERR_NEEDCLOSE = 10;						// needs close... A configuration existed, and
        #endregion
        /// <summary>
        /// Starts the XML export wizard, while a project is opened
        /// </summary>
        /// <param name="hwndParent">Handle to application's parent window</param>
        /// <param name="szProjectPath">Path+File name of the project</param>
        /// <param name="szSelProject">Name of selected project</param>
        /// <param name="dwOptions">user-defined options</param>
        /// <param name="dwData">dwData application</param>
        [DllImport("K5XML.dll", EntryPoint = "K5XML_ExportWizard", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ExportWizard(IntPtr hwndParent, string szProjectPath, string szSelProject, uint dwOptions, uint dwData);
        /// <summary>
        /// Starts the XML import wizard, while a project is opened
        /// </summary>
        /// <param name="hwndParent">Handle to application's parent window</param>
        /// <param name="szProjectPath">Path+File name of the project</param>
        /// <param name="szSelProject">Name of selected project</param>
        /// <param name="dwOptions">User options</param>
        /// <param name="dwData">Data for application</param>
        /// <returns>K5XML_OK if success, K5XMLERR_xxx otherwise</returns>
        [DllImport("K5XML.dll", EntryPoint = "K5XML_ImportWizard", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ImportWizard(IntPtr hwndParent, string szProjectPath, string szSelProject, uint dwOptions, uint dwData);
        /// <summary>
        /// Launches the XML import, while a project is opened
        /// </summary>
        /// <param name="szProjectPath">Path+File name of the project</param>
        /// <param name="szImportFile">Path+File name of the XML file (with .k5x extension)</param>
        /// <param name="hwndLbReport">Handle of a listbox to receive import report</param>
        /// <param name="dwFormat">K5XML_K5 for K5xml file</param>
        /// <param name="dwOptions">Combined bits of K5XMLIMPORT_xxx</param>
        /// <returns>K5XML_OK if success, K5XMLERR_xxx otherwise</returns>
        [DllImport("K5XML.dll", EntryPoint = "K5XML_ImportProject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ImportProject(string szProjectPath, string szImportFile, IntPtr hwndLbReport, uint dwFormat, uint dwOptions);
        /// <summary>
        /// Export an existing project
        /// </summary>
        /// <param name="szProjectPath">Path+File name of the project</param>
        /// <param name="szExportFile">Path+File name of the XML file (with .k5x extension)</param>
        /// <param name="dwFormat">K5XML_K5 for K5xml file</param>
        /// <param name="dwOptions">export options</param>
        /// <returns>K5XML_OK if success, K5XMLERR_xxx otherwise</returns>
		[DllImport("K5XML.dll", EntryPoint = "K5XML_ExportProject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ExportProject(string szProjectPath, string szExportFile, uint dwFormat, uint dwOptions);
        #endregion
        /// <summary>
        /// Import a project with simplified arguments
        /// </summary>
        /// <param name="szProjectPath">Path+File name of the project</param>
        /// <param name="szImportFile">Path+File name of the XML file (with .k5x extension)</param>
        /// <param name="bCreateProject">Create project if it doesn't exist</param>
        /// <param name="bKeepStructItems">Do not overwrite existing items. Create only new items</param>
        /// <param name="hwndLbReport">Handle of a listbox to receive import report</param>
        /// <param name="dwFormat">K5XML_K5 for K5xml file</param>
        /// <returns>TRUE if success is declared by MotionWorks</returns>
        public static bool ImportProject(string szProjectPath, string szImportFile,
            bool bCreateProject = true, bool bKeepStructItems = false, IntPtr hwndLbReport = new IntPtr(), uint dwFormat = K5XML_K5)
		{
            // The option bits are built from the two bools. For example, create = true and keep =
            // false gives 1, and both true gives 3.
            uint dwOption = 0;
            if (bCreateProject)
			{
                dwOption |= K5XMLIMPORT_CREATEPROJECT;
			}
			if (bKeepStructItems)
			{
                dwOption |= K5XMLIMPORT_KEEPSTRUCTITEMS;
			}

			// hwndLbReport defaults to a zero handle, which the signature allows when no report
			// listbox is wanted.
			uint retVal = ImportProject(szProjectPath, szImportFile, hwndLbReport, dwFormat, dwOption);
			// Only K5XML_OK (0) counts as success. Any K5XMLERR_ code, such as K5XMLERR_NEEDCLOSE,
			// returns false.
			return (retVal == K5XML_OK);
		}
    };
}

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5
{
	#region types
	//---------------------------------------
	// W5Tooltip struct infos
	//---------------------------------------
	/// <summary>
	/// W5Tooltip struct infos 
	/// </summary>
	public struct W5TooltipInfos
	{
		#region fields
		/// <summary>
		/// symbol name
		/// </summary>
		public bool bName;
		/// <summary>
		/// symbol type
		/// </summary>
		public bool bType;
		/// <summary>
		/// symbol dimension
		/// </summary>
		public bool bDim;
		/// <summary>
		/// symbol attribut (RetainX, RetainR, Constant)
		/// </summary>
		public bool bAttrib;
		/// <summary>
		/// symbol properties
		/// </summary>
		public bool bProps;
		/// <summary>
		/// global or local symbol
		/// </summary>
		public bool bSyb;
		/// <summary>
		/// initial value
		/// </summary>
		public bool bInitValue;
		/// <summary>
		/// tag
		/// </summary>
		public bool bTag;
		/// <summary>
		/// description
		/// </summary>
		public bool bDesc;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="param">Input bit structure describing services displayed in module Info</param>
		public W5TooltipInfos(TooltipGdiParameter param)
		{
			// The symbol name is always shown, and attributes are never shown, whatever param
			// says.
			bName = true;
			// With a null param, only the name and the description are enabled. All other fields
			// fall back to false.
			bType = (param == null) ? false : param.ShowType;
			bDim = (param == null) ? false : param.ShowDimension;
			bAttrib = false;
			bProps = (param == null) ? false : param.ShowProperties;
			bSyb = (param == null) ? false : param.ShowSymbol;
			bInitValue = (param == null) ? false : param.ShowInitValue;
			bTag = (param == null) ? false : param.ShowTag;
			// The description defaults to true when param is null, unlike the other optional
			// fields.
			bDesc = (param == null) ? true : param.ShowDescription;
		}

		/// <summary>
		/// User-defined info for the current tooltip
		/// </summary>
		/// <param name="edit">Edit view</param>
		/// <param name="info">tooltip informations</param>
		/// <returns>TRUE if done</returns>
		static public bool SetInfo(Edit edit, W5TooltipInfos info)
		{
			bool retVal;
			IntPtr ptr = IntPtr.Zero;

			try
			{
				// The struct is marshalled into unmanaged memory sized from its marshalled layout,
				// so the field order above must not change.
				int iPtrSize = Marshal.SizeOf(info);
				ptr = Marshal.AllocHGlobal(iPtrSize);
				// fDeleteOld is false because the block is freshly allocated and holds no earlier
				// structure.
				Marshal.StructureToPtr(info, ptr, false);

				// The first argument is always true, and the native side receives only the
				// unmanaged copy of info.
				retVal = edit.SetTooltipInfos(true, ptr);
			}
			catch
			{
				// Any failure in allocation, marshalling or the edit call is reported as false
				// rather than thrown.
				retVal = false;
			}
			finally
			{
				// This runs on every path. When allocation never happened, ptr is still
				// IntPtr.Zero, and FreeHGlobal does nothing with it.
				Marshal.FreeHGlobal(ptr);
			}

			return retVal;
		}
		#endregion
	}
}
