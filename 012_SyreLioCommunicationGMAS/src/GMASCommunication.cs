using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DraleLix.Common.EASComponents;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using System.Threading;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.Base;
using SyreLio.Core;

namespace SyreLio.Communication.GMAS
{
	/// <summary>
	/// Base for controller links. Subclasses provide the transport for transfers, recording,
	/// EtherCAT/CAN and parameter access, while script and motion commands here are only forwarded
	/// to _scriptCommandSender using the target's name. Lock state lives in this instance, not on
	/// the device.
	/// </summary>
	public abstract class GMASCommunication : IGMASCommunication
    {
        #region Protected Parameters

        /// <summary>
        /// Created once in the constructor with this instance as its link, so it is already
        /// available before any subclass constructor body runs.
        /// </summary>
        protected ScriptCommandSender _scriptCommandSender;

        /// <summary>
        /// Info of communication
        /// </summary>
        protected ICommunicationInfo _info;

        /// <summary>
        /// Object that locked the communication 
        /// </summary>
        private object lockedObject = null;

        /// <summary>
        /// The locked object type
        /// </summary>
        private System.Type lockedObjectType = null;

        #endregion

        #region Private Parameters

        /// <summary>
        /// A driver Handle
        /// </summary>
        private int _hndl = 0;

        private ushort[] _axesIDs;

        /// <summary>
        /// Communication event delegate instance
        /// </summary>
        private CommunicationEventHandler<CommunicationEventArgs> fComEvent;

        #endregion

        #region Default Constructor

        public GMASCommunication()
        {
            // Passing this from the base constructor hands out a partly built object. The sender
            // must not call abstract members of it until construction has finished.
            _scriptCommandSender = new ScriptCommandSender(this);
        }

        #endregion

        #region Abstract Methods

        public abstract void Dispose();

        public abstract event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;
        public abstract bool DownloadFirmware(string firmwareFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadUserFile(string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadUserFiles(string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadResourcesAndConfigFiles(string resFile, GMASStartOperationCallback onStart,
            GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        /// <summary>
        /// Overload without callbacks, which selects the resource kind through resourcesType.
        /// </summary>
        public abstract bool DownloadResources(string resFile, ResourcesType resourcesType);
        public abstract bool DownloadParameters(string paramFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadECATConiguration(string configFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool DownloadFOE(string file, byte nodeNumber, ushort[] nodes, GMASStartOperationCallback onStart,
            GMASProgressOperationCallback onProgress,
            GMASFinishOperationCallback onFinish,
            GetFOEStatus onFOEStatus);
        public abstract bool UploadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadPersonality(string PersonalityFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadEthercatConfig(string EcatConfigFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadParameter(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadUserFile(string UserFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadUserFiles(string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        public abstract bool UploadParameterSnapshot(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish);
        
        /// <summary>
        /// function will be started the program is recording MRC file.
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="Gap">interval in PLL_T</param>
        /// <param name="DataLength">buffer size in number of PLL_T intevals</param>
        /// <param name="SigBitMask">what variables will be in the recording</param>
        /// <param name="ParamArray">variables to record</param>
        /// <param name="SignalArray">scopes variables to record</param>
        /// <param name="errCode">error of status</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT BeginRecording(uint Gap, uint DataLength, uint SigBitMask, uint[] ParamArray, uint[] SignalArray, out int errCode, ref GMAS_ERROR gErr);
        
        /// <summary>
        /// function will be started the program is recording MRC file.
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="Gap">interval in PLL_T</param>
        /// <param name="DataLength">buffer size in number of PLL_T intevals</param>
        /// <param name="SigBitMask">what variables will be in the recording</param>
        /// <param name="ParamArray">variables to record</param>
        /// <param name="SignalArray">scopes variables to record</param>
        /// <param name="errCode">error of status</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT BeginRecordingEx(uint Gap, uint DataLength, uint SigBitMask, uint[] ParamArray, uint[] SignalArray, out int errCode, ref GMAS_ERROR gErr);

        public abstract event EventHandler AcceptResultEvent;

        /// <summary>
        /// Starts a recording from a setup and personality description, while BeginRecording and
        /// BeginRecordingEx take raw masks and arrays.
        /// </summary>
        public abstract COMMAND_RESULT StartRecording(MaestroRecordingSetup setup, MaestroPersonality personality, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to check the status of the MRC.
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="status">returnes the status of the recording</param>
        /// <param name="sr_status">recording status of response</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetRecordingStatus(out uint status, out uint sr_status, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to check the status of the MRC.
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="recordingStatus">returnes the status of the recording</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetRecordingStatus(ref RecordingStatus recordingStatus, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to receive the recording file header
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="header">array of byte received the file header</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT UploadRecorderDataHeader(ref UploadRecorderHeaderParam header, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to upload the recroding file data from given range
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="From">index start</param>
        /// <param name="To">index end</param>
        /// <param name="buffIndex">which scopes variable to upload</param>
        /// <param name="data">array of byte received the file data</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT UploadRecorderData(uint From, uint To, uint buffIndex, ref int[] data, ref GMAS_ERROR gErr);

        /// <summary>
        /// A null bufferIndex is allowed by the signature. What it selects is decided by the
        /// subclass.
        /// </summary>
        public abstract COMMAND_RESULT UploadRecordingData(int? bufferIndex, ref int[] buff, ref GMAS_ERROR gErr);

        public abstract COMMAND_RESULT UploadRecordingDataEx(int? bufferIndex, ref RecordingData recordingData, ref GMAS_ERROR gErr);

        // Ask GMAS to stop recording
        public abstract COMMAND_RESULT StopRecording(ref GMAS_ERROR gErr);

        /// <summary>
        /// Converts raw recorded integers for one signal into doubles in vx. The conversion is
        /// defined by the subclass.
        /// </summary>
        public abstract void FormDataArrayN(int signalNum, int[] input, ref double[] vx);

        /// <summary>
        /// function to get the version of the resources in string format
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="version">returns the resources software version</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetVersion(out string version, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to get the version of the resources
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="version">returns the resources software version</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetVersionEx(out string version, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to be used in order to be able to switch the EtherCAT node to operational mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT EnableEthercatConfigMode(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to disable the Ethercat configuration mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT DisableEthercatConfigMode(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to check the current Ethercat configuration mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="enabled">if Ethercat is enabled or not</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT IsEthercatConfigMode(out bool enabled, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to switch the EtherCAT node to Pre-Operational mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ChangeToPreOPMode(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to switch the EtherCAT node to Operational mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ChangeToOperationMode(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to determine the GMAS operational mode
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="opermode">The operation mode of the system</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetGMASOperationMode(out int opermode, ref GMAS_ERROR gErr);

        /// <summary>
        /// function used to reset a drive by its number.
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="hndl">driver 32bits key</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ResetControl(int hndl, ref GMAS_ERROR gErr);

        /// <summary>
        /// function used to convert the given drive id to a number the motion control system uses to identify the drive
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="can_id">The drive user id (via set)</param>
        /// <param name="ref_id">The ref id - for GMAS system</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT GetAxisRefByCanID(ushort can_id, out ushort ref_id, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to send raw CAN messages and receive response
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axis">Axis number over CAN bus (Node ID)</param>
        /// <param name="COB">The CAN object id</param>
        /// <param name="length">the length of the data the sent</param>
        /// <param name="data">the data to be sent</param>
        /// <param name="recData">data receive struct</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT SendAndReceiveCANRawData(ushort axis, ushort COB, byte length, byte[] data, out CAN_RAW_REC recData, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to read the downloaded status and details in the current session
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="downloadStatus">The status of the operation that runs</param>
        /// <param name="errorID">Error of operation: DLDVS_NO_ERR / DLDVS_GEN_ERR / ...</param>
        /// <param name="devStatus">drive delta encoder status</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ReadDownloadVersionStatus(out uint downloadStatus, out short errorID, out ushort devStatus, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to read a general bool parameters that don't belong to an axis (i.e. positioning interface / process interface / EtherCAT interface)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to read a general parameters that don't belong to an axis (i.e. positioning interface / process interface / EtherCAT interface)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT ReadGlobalParameter(MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr);

        /// <summary>
        /// function to read a bool parameter value from a axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to read a bool parameter value from a axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, uint param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to read a parameter value from a axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT ReadParameterFromAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to read a parameter value from a axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT ReadParameterFromAxis(string axisName, uint param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to write a bool parameter value to an axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT WriteBoolParameterToAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to write a bool parameter value to an axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT WriteBoolParameterToAxis(string axisName, uint param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to write a parameter value to an axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT WriteParameterToAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// function to write a parameter value to an axis by its number (1 to 64)
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="axisName">The axis name</param>
        /// <param name="param">The requested parameter value</param>
        /// <param name="paramIndex">The index of the requested parameter</param>
        /// <param name="paramValue">The read parameter value of the requested bool parameter</param>
        /// <param name="gErr">error of execution</param>
        /// <param name="isGroup">group or single axis</param>
        public abstract COMMAND_RESULT WriteParameterToAxis(string axisName, uint param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false);

        /// <summary>
        /// Shared bulk reader instances. CreateBulkReader and CreateBulkReaderEX return separately
        /// created readers instead.
        /// </summary>
        public abstract MMCBulkRead BulkReader { get; }

        public abstract MMCBulkRead BulkReaderEX { get; }

        public abstract MMCBulkRead CreateBulkReader();

        public abstract MMCBulkRead CreateBulkReaderEX();

        public abstract MMCHostComm GetHostCommunicationInterface();

        public abstract MMCNetwork GetMMCNetworkInterface();

        public abstract MMCNode GetMMCNodeInterface(string name, ushort axRef);

        /// <summary>
        /// function to load the axis parameters from non-volatile
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT LoadParameters(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to save the axis parameters
        /// 
        /// GMAS API function.
        /// </summary>
        /// <param name="gErr">error of execution</param>
        public abstract COMMAND_RESULT SaveParameters(ref GMAS_ERROR gErr);

        /// <summary>
        /// function to set a property in the drive
        /// </summary>
        /// <param name="propertyList">the properties that were changed</param>
        public abstract void SetParameter(Collection<IPropItem> propertyList, ScriptTargetModel target);

        /// <summary>
        /// function to write a general (belong to no axis) parameters (i.e. positioning interface / process interface / EtherCAT interface)
        /// </summary>
        /// <param name="propertyList">the parameters and values</param>
        public abstract void WriteGlobalParameter(Collection<IPropItem> propertyList);

        /// <summary>
        /// function to write an axis parameters
        /// </summary>
        /// <param name="propertyList">the parameters and values</param>
        public abstract void WriteGroupParameters(Collection<IPropItem> propertyList, ScriptTargetModel target);

        /// <summary>
        /// function to read the status of the drive
        /// </summary>
        public abstract uint ReadStatus(ScriptTargetModel target);

        /// <summary>
        /// function to get the value of parameter
        /// </summary>
        /// <param name="parameterNumber">the number of parameter to read</param>
        public abstract double GetParameter(uint parameterNumber, int parameterArrIndex, ScriptTargetModel target);

        /// <summary>
        /// function to get the value of a general parameter
        /// </summary>
        /// <param name="parameterNumber">the number of the parameter to read</param>
        /// <param name="parameterArrIndex">the index of the array parameter to read</param>
        public abstract double GetGlobalParameter(uint parameterNumber, int parameterArrIndex, bool isBoolParameter);

        /// <summary>
        /// function to get the instance of of a single axis. without this function it is impossible to send the commands
        /// </summary>
        /// <param name="axisName">single axis name</param>
        public abstract MMCSingleAxis GetSingleAxisInstance(string axisName);

        /// <summary>
        /// function to get the instance of of a group axis. without this function it is impossible to send the commands
        /// </summary>
        /// <param name="axisName">group axis name</param>
        public abstract MMCGroupAxis GetGroupAxisInstance(string axisName);


        /// <summary>
        /// function/process, configures the process data that will be read as a bulk and returned back to the host.
        /// </summary>
        /// <param name="hndl">drive handle</param>
        /// <param name="bufferNum">the buffer number</param>
        /// <param name="PIToRead">pointer to buffer with data</param>
        public abstract void ConfigPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, PI_BULKREAD_ENTRY[] PIToRead);        

        /// <summary>
        /// function/process to perform the bulk read on the configurations that were set in 'NC_BulkRead_ConfigPI'.
        /// </summary>
        /// <param name="hndl">drive handle</param>
        /// <param name="bufferNum">the buffer number</param>
        /// <param name="outBuff">pointer to output bufer with data</param>
        public abstract void PerformPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, out byte[] outBuff);

        /// <summary>
        /// Virtual transmit data on CAN
        /// </summary>
        /// <param name="cObj">The CAN object</param>
        /// <param name="errorText">The message text</param>
        /// <returns>True if operation finish OK</returns>
        public abstract bool VirtualTransmit(can_object_data cObj, out string errorText);

        /// <summary>
        /// Virtual receive, receive data from the driver.
        /// </summary>
        /// <param name="cObj">The CAN object data to be returned</param>
        /// <returns>True if operation finish OK</returns>
        public abstract bool VirtualReceive(ref can_object_data cObj);
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Check if the data is big endian (should do byte conversion for some parameters)
        /// </summary>
        /// <returns>True if byte conversion is needed</returns>
        public virtual bool IsBigEndians() => true;

        #endregion

        #region ICommunication implementation

        #region  Methods of ICommunication
       
        /// <summary>
        /// Get the device name
        /// </summary>
        /// <returns>The device name</returns>
        public string GetDeviceName()
        {
            // This base always returns an empty name and does not derive it from _info.
            return string.Empty;
        }

        /// <summary>
        /// Get the communication info
        /// </summary>
        /// <returns>The device info</returns>
        public ICommunicationInfo GetInfo()
        {
            return _info;
        }

        /// <summary>
        /// Check if the communication is online
        /// </summary>
        /// <returns>True if communication in online, false if not</returns>
        public bool IsOnline()
        {
            // Online requires info to be present and its type not OFFLINE. A null _info, which is
            // the state until a subclass sets it, counts as offline. GetInfo is called twice, so a
            // concurrent change to _info between the calls is possible.
            return (GetInfo() != null && GetInfo().Type != SenderTypes.Offline);
        }

        /// <summary>
        /// The controller connection has no text command interpreter: drive commands go to a
        /// node of the controller (SendCmdViaSDO / SendSdoCmd), never through these calls.
        /// </summary>
        public void SendCommand(string cmd, out string response, Int32 timeout)
        {
            throw new NotSupportedException(TextCommandsNotSupported(cmd));
        }

        public bool SendCommandCheckErr(string cmd, out string response, out string error, Int32 timeout)
        {
            throw new NotSupportedException(TextCommandsNotSupported(cmd));
        }

        public bool SendCommandCheckErrNoHEXConversion(string cmd, out string response, out string error, Int32 timeout)
        {
            throw new NotSupportedException(TextCommandsNotSupported(cmd));
        }

        public bool SendNativeCommandCheckErr(string cmd, out string response, out string error, Int32 timeout)
        {
            throw new NotSupportedException(TextCommandsNotSupported(cmd));
        }

        private static string TextCommandsNotSupported(string cmd)
        {
            return string.Format("The motion controller connection takes no text command (\"{0}\"); send it to a node through SDO.", cmd);
        }

        /// <summary>
        /// Save current drive's parameter to flash: the controller's SaveParameters; a failure
        /// is thrown with the controller's error id.
        /// </summary>
        public void Save()
        {
            var gErr = new GMAS_ERROR(GMASCommands.SaveParams, 0, -1);
            if (SaveParameters(ref gErr) != COMMAND_RESULT.COMMAND_OK)
            {
                throw new InvalidOperationException(string.Format("Saving the controller parameters failed (error {0}, status {1}).", gErr.errorID, gErr.status));
            }
        }

        #endregion

        #region Events of ICommunication

        /// <summary>
        /// Communication event occurred for this device
        /// </summary>
        public event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent
        {
            // Lock-free add: read the current delegate, build the combined one, and publish it
            // with CompareExchange only if the field still holds what was read. If another thread
            // changed it in between, CompareExchange returns the newer value and the loop retries,
            // so no concurrent subscription is lost.
            add
            {
                CommunicationEventHandler<CommunicationEventArgs> snapshot;
                CommunicationEventHandler<CommunicationEventArgs> current = fComEvent;
                do
                {
                    snapshot = current;
                    // Delegate.Combine returns a new delegate and leaves snapshot untouched, which is
                    // what makes the compare-and-swap retry valid. Combining with a null field
                    // simply yields value.
                    CommunicationEventHandler<CommunicationEventArgs> newCommunicationEvent = (CommunicationEventHandler<CommunicationEventArgs>)Delegate.Combine(snapshot, value);
                    current = Interlocked.CompareExchange<CommunicationEventHandler<CommunicationEventArgs>>(ref fComEvent, newCommunicationEvent, snapshot);
                }
                while (current != snapshot);
            }
            // Lock-free remove, the same compare-and-swap loop as add. Removing a handler that was
            // never added leaves the list unchanged, and removing the last handler sets the field
            // back to null.
            remove
            {
                CommunicationEventHandler<CommunicationEventArgs> snapshot;
                CommunicationEventHandler<CommunicationEventArgs> current = fComEvent;
                do
                {
                    snapshot = current;
                    // Delegate.Remove drops only the last occurrence of value, so a handler added
                    // twice must be removed twice.
                    CommunicationEventHandler<CommunicationEventArgs> newCommunicationEvent = (CommunicationEventHandler<CommunicationEventArgs>)Delegate.Remove(snapshot, value);
                    current = Interlocked.CompareExchange<CommunicationEventHandler<CommunicationEventArgs>>(ref fComEvent, newCommunicationEvent, snapshot);
                }
                while (current != snapshot);
            }
        }

        #endregion


        /// <summary>
        /// Lock the communication
        /// </summary>
        /// <param name="lockObject">object who wish to lock the communication</param>
        /// <returns>True if lock succeed , false otherwise</returns>
        public bool LockCommunication(object lockObject)
        {
            // The lock is exclusive and not re-entrant: while any object holds it, every further
            // request fails, even one from the same holder. The check and the assignment are not
            // atomic, so two threads calling this at once may both see null.
            if (this.lockedObject != null)
            {
                return false;
            }
            this.lockedObject = lockObject;
            // lockObject must not be null, otherwise GetType throws after lockedObject has already
            // been set to null, and the communication remains unlocked.
            this.lockedObjectType = lockObject.GetType();
            return true;
        }

        /// <summary>
        /// Unlock the communication
        /// </summary>
        /// <param name="lockObject">The object sent for locking the communication </param>
        /// <returns>True if the lock object is the same as the object that locked the communication , false otherwise</returns>
        public bool UnlockCommunication(object lockObject)
        {
            // Only the holder can release the lock. Matching uses Equals, so an object that
            // overrides Equals can unlock on behalf of an equal instance. When nothing is locked,
            // this returns false.
            if (lockedObject != null && lockedObject.Equals(lockObject))
            {
                // Both fields are cleared together so that IsLocked never reports an object with a
                // stale type.
                this.lockedObject = null;
                this.lockedObjectType = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if communication is locked
        /// </summary>
        /// <param name="lockObject">Out parameter that return the locked object</param>
        /// <param name="type">Out parameter that return the locked object type</param>
        /// <returns>True if the communication is locked , false otherwise</returns>
        public bool IsLocked(out object lockObject, out Type type)
        {
            // lockedObject alone decides the locked state. lockedObjectType is set and cleared in
            // step with it, so the pair stays consistent.
            if (lockedObject != null)
            {
                lockObject = this.lockedObject;
                type = this.lockedObjectType;
                return true;
            }
            // Out parameters must be assigned on every path. When unlocked, callers receive null
            // for both.
            lockObject = null;
            type = null;
            return false;
        }

        #endregion

        #region Write Script Commands

        /// <summary>
        /// Every forwarding method dereferences target.Name, so a null target throws before
        /// anything is sent.
        /// </summary>
        public void PowerOn(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.PowerOn(propertyList, target.Name);
        }

        public void PowerOff(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.PowerOff(propertyList, target.Name);
        }

        public void Halt(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.Halt(propertyList, target.Name);
        }

        public void Stop(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.Stop(propertyList, target.Name);
        }

        public void SetOpMode(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetOpMode(propertyList, target.Name);
        }

        public void WritePIVariable(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.WritePIVariable(propertyList, target.Name);
        }

        public void SetNotification(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetNotification(propertyList, target.Name);
        }

        public void SetDigitalOutputs(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            // Unlike most commands, digital outputs also pass target.IsCAN, so the sender can
            // choose between the CAN path and the other path.
            _scriptCommandSender.SetDigitalOutputs(propertyList, target.Name, target.IsCAN);
        }

        public void SetOperationalModeEx(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetOperationalModeEx(propertyList, target.Name);
        }


        #region PATH

        public void SetOverride(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetOverride(propertyList, target.Name);
        }

        /// <summary>
        /// The LOADT command sets the specified CAM Table and loads this Table from FLASH into the drive RAM
        /// </summary>
        /// <param name="propertyList"></param>
        public void LoadTableFromFile(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.LoadTableFromFile(propertyList);
        }

        /// <summary>
        /// The ECAMTABSELECT command selects the CAM Table to be used for CAM motion with MOVE ECAMIN command. 
        /// </summary>
        /// <param name="propertyList"></param>
        public void ECAMTableSelect(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.ECAMTableSelect(propertyList);
        }

        /// <summary>
        /// target is ignored. The CAM motion comes only from propertyList, so the axis must be
        /// identified inside the properties.
        /// </summary>
        public void CAMIn(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.CAMIn(propertyList);
        }

        /// <summary>
        /// target is ignored, as in CAMIn, so the properties alone select what is affected.
        /// </summary>
        public void CAMOut(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.CAMOut(propertyList);
        }

        /// <summary>
        /// Unload the specified CAM Table.
        /// </summary>
        /// <param name="propertyList"></param>
        public void UnloadTable(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.UnloadTable(propertyList);
        }

        #endregion


        #region SDO

        /// <summary>
        /// The CLEARFBLIST sets the specified Fast Buffer SDOs into empty SDO group
        /// </summary>
        /// <param name="propertyList"></param>
        public void ClearFBList(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.ClearFBList(propertyList);
        }

        public void SendSdoCmd(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SendSdoCmd(propertyList, target.Name);
        }

        public void SendCmdViaSDO(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SendCmdViaSDO(propertyList, target.Name);
        }
        #endregion

        #region ECT

        /// <summary>
        ///  Unload the specified error correction table
        /// </summary>
        /// <param name="propertyList"></param>
        public void UnloadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.UnloadErrorCorrTable(propertyList);
        }

        /// <summary>
        /// Load the error correction table with the specified table number
        /// </summary>
        /// <param name="propertyList"></param>
        public void LoadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.LoadErrorCorrTable(propertyList);
        }

        /// <summary>
        /// Disable the error correction table with the specified table number
        /// </summary>
        /// <param name="propertyList"></param>
        public void DisableErrorCorrTable(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.DisableErrorCorrTable(propertyList);
        }

        /// <summary>
        /// Enable the error correction table with the specified table number
        /// </summary>
        /// <param name="propertyList"></param>
        public void EnableErrorCorrTable(Collection<IPropItem> propertyList)
        {
            _scriptCommandSender.EnableErrorCorrTable(propertyList);
        }

        #endregion

        #region VIRTUAL ENCODER

        /// <summary>
        /// Connect any of the primary or secondary feedbacks of the target drive to a "virtual encoder" (FB2, IDXFB2, CFBK4 or CFBK6)
        /// </summary>        
        public void LinkAxis(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.LinkAxis(propertyList, target.Name);
        }

        /// <summary>
        /// Disconnect the target feedback from the virtual encoder
        /// </summary>        
        public void UnLinkAxis(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.UnLinkAxis(propertyList, target.Name);
        }

        /// <summary>
        /// Connect a secondary feedback of the target drive to a "virtual encoder" (FB2, IDXFB2, CFBK4 or CFBK6).
        /// </summary>
        /// <param name="propertyList">the parameters and values</param>
        public void ConfigVirtualEncoder(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.ConfigVirtualEncoder(propertyList, target.Name);
        }

        /// <summary>
        /// Disconnects a secondary feedback of the target drive to a "virtual encoder".
        /// </summary>
        /// <param name="propertyList">the parameters and values</param>
        public void CancelVirtualEncoder(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.CancelVirtualEncoder(propertyList, target.Name);
        }

        #endregion

        #region GROUP
        public void MoveLinearAbsolute(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveLinearAbsolute(propertyList, target.Name);
        }

        public void MoveLinearAdditive(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveLinearAdditive(propertyList, target.Name);
        }

        public void MoveLinearRelative(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveLinearRelative(propertyList, target.Name);
        }

        public void MoveCircularAbsolute(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveCircularAbsolute(propertyList, target.Name);
        }

        public void MovePolynomAbsolute(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MovePolynomAbsolute(propertyList, target.Name);
        }

        public void MovePath(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MovePath(propertyList, target.Name);
        }
        #endregion

        #region LINK AXIS

        /// <summary>
        /// The IsGroup flag is forwarded so that the dwell can address either a group or a single
        /// axis under the same name.
        /// </summary>
        public void DWell(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.DWell(propertyList, target.Name, target.IsGroup);
        }

        public void GroupStop(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.GroupStop(propertyList, target.Name);
        }

        public void GroupHalt(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.GroupHalt(propertyList, target.Name);
        }

        public void GroupEnable(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.GroupEnable(propertyList, target.Name);
        }

        public void GroupDisable(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.GroupDisable(propertyList, target.Name);
        }

        public void SetKinTransform(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetKinTransform(propertyList, target.Name);
        }

        public void SetKinTransformExCartesian(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetKinTransformExCartesian(propertyList, target.Name);
        }

        public void SetKinTransformExDeltaRobot(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetKinTransformExDeltaRobot(propertyList, target.Name);
        }
        public void SetKinTransformScara(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetKinTransformScara(propertyList, target.Name);
        }

        public void SetKinTransformThreeLink(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetKinTransformThreeLink(propertyList, target.Name);
        }

        public void GroupSetOverride(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.GroupSetOverride(propertyList, target.Name);
        }

        /// <summary>
        /// The PTSEL command sets (selects) the Path Table to be used for Path motion with the MOVE PATH command.
        /// </summary>
        /// <param name="propertyList"></param>
        public void SelectPath(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SelectPath(propertyList, target.Name);
        }

        /// <summary>
        /// The PTUNSEL command invalidates the Path Table.  
        /// </summary>
        /// <param name="propertyList"></param>
        public void PathUnselect(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.PathUnselect(propertyList, target.Name);
        }

        #endregion

        public OPM402 GetOpMode(ScriptTargetModel target)
        {
           // Reads the mode through the sender rather than the abstract API. IsGroup decides
           // whether the name refers to a group or a single axis. target must not be null.
           return _scriptCommandSender.GetOpMode(target.Name, target.IsGroup);
        }

        public void WaitUntilCondition(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            // IsGroup is passed so the wait condition is evaluated against a group or a single
            // axis.
            _scriptCommandSender.WaitUntilCondition(propertyList, target.Name, target.IsGroup);
        }

        public void TrackConveyorBelt(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.TrackConveyorBelt(propertyList, target.Name);
        }

        public void TrackRotaryTable(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.TrackRotaryTable(propertyList, target.Name);
        }
        public void TrackSyncOut(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.TrackSyncOut(propertyList, target.Name);
        }

        #endregion

        #region Write Motion Commands

        public void SetCartesianTransform(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.SetCartesianTransform(propertyList, target.Name);
        }

        public void MoveRelative(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveRelative(propertyList, target.Name);
        }

        public void MoveRelativeRepetitive(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveRelativeRepetitive(propertyList, target.Name);
        }

        public void MoveAbsolute(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveAbsolute(propertyList, target.Name);
        }

        public void MoveAbsoluteRepetitive(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveAbsoluteRepetitive(propertyList, target.Name);
        }

        public void MoveAdditive(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveAdditive(propertyList, target.Name);
        }

        public void MoveAdditiveRepetitive(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveAdditiveRepetitive(propertyList, target.Name);
        }

        public void MoveTable(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            // Table moves pass IsGroup because the same table command applies to both single axes
            // and groups.
            _scriptCommandSender.MoveTable(propertyList, target.Name, target.IsGroup);
        }


        public void MoveVelocity(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveVelocity(propertyList, target.Name);
        }

        public void HomeDS402(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.HomeDS402(propertyList, target.Name);
        }

        public void HomeDS402Ex(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.HomeDS402Ex(propertyList, target.Name);
        }

        public void MoveTorque(Collection<IPropItem> propertyList, ScriptTargetModel target)
        {
            _scriptCommandSender.MoveTorque(propertyList, target.Name);
        }

        #endregion

        #region Public Parameters Properties

        /// <summary>
        /// Plain flag, never set or read here. Its meaning is given by subclasses and callers.
        /// </summary>
        public bool FailProccess { get; set; }

        /// <summary>
        /// Error code recorded while connecting. This base only stores it.
        /// </summary>
        public int EstablishingConnectionError { get; set; }

        /// <summary>
        /// Handle of the open connection. It is 0 until a subclass or caller assigns it, and this
        /// base never validates it.
        /// </summary>
        public int ConnectionHandle
        {
            get
            {
                return _hndl;
            }
            set { _hndl = value; }
        }

        /// <summary>
        /// The array reference is stored and returned as is, so callers share one array. It is null
        /// until assigned.
        /// </summary>
        public ushort[] AxesIDs
        {
            get
            {
                return _axesIDs;
            }
            set
            {
                _axesIDs = value;
            }
        }
        #endregion
    }
}
