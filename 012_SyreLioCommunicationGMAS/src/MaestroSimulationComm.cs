using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Communication.GMAS
{
	public class MaestroSimulationComm : GMASCommunication
	{
		#region Fields

		readonly int _connectionHandle;
		MMCSingleAxis _singleAxis;
		MMCGroupAxis _groupAxis;
		readonly MMCProfilerSimulator _profilerSim;
		#endregion // Fields

		#region Constructor

		public MaestroSimulationComm()
		{
			// Must run before the axes are built, because it fills the connection handle they are
			// created with.
			_profilerSim = MMCConnection.ConnectProfilerSimulator(out _connectionHandle, false);

			_singleAxis = new MMCSingleAxis("a01", _connectionHandle);
			_groupAxis = new MMCGroupAxis("v01", _connectionHandle);
		}

		#endregion

		#region Properties

		public MMCProfilerSimulator ProfilerSimulator
		{
			get { return _profilerSim; }
		}
		#endregion // Properties

		#region Methods

		#region events

		public override event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;

		public override event EventHandler AcceptResultEvent;

		#endregion //events

		/// <summary>
		/// The axisName argument is ignored: every call returns the same instance built in the
		/// constructor, so all callers share one axis object.
		/// </summary>
		public override MMCSingleAxis GetSingleAxisInstance(string axisName)
		{
			return _singleAxis;
		}

		/// <summary>
		/// Also ignores axisName and always hands back the one group created at construction.
		/// </summary>
		public override MMCGroupAxis GetGroupAxisInstance(string axisName)
		{
			return _groupAxis;
		}

		#region Simulated controller

		// The profiler simulator holds the one axis and the one group above and their parameters:
		// parameter reads and writes and status reads go to them (every name means them, as in
		// GetSingleAxisInstance). It keeps no files, recordings, fieldbus or CAN nodes: those
		// calls answer that they are not simulated.

		public override void Dispose()
		{
			MMCConnection.CloseConnection(_connectionHandle);
		}

		private MMCAxis Axis(bool isGroup)
		{
			return isGroup ? (MMCAxis)_groupAxis : _singleAxis;
		}

		/// <summary>
		/// Runs one simulator call; a library exception becomes the COMMAND_RESULT and gErr, as
		/// for a live controller.
		/// </summary>
		private static COMMAND_RESULT Simulate(GMAS_ERROR gErr, Action call)
		{
			try
			{
				call();
				return COMMAND_RESULT.COMMAND_OK;
			}
			catch (MMCException ex)
			{
				bool library = ex.LibraryError != LibraryErrors.Errors_OK;
				gErr.errorID = library ? (int)ex.LibraryError : (int)ex.MMCError;
				gErr.status = ex.Status;
				return library ? COMMAND_RESULT.LIBRARY_ERROR : COMMAND_RESULT.OBJECT_RETURNED_ERROR;
			}
		}

		private static COMMAND_RESULT NotSimulated(GMASCommands command, GMAS_ERROR gErr)
		{
			gErr.Command = command;
			gErr.errorID = (int)LibraryErrors.NA;
			return COMMAND_RESULT.LIBRARY_ERROR;
		}

		private static NotSupportedException NotSimulated(string what)
		{
			return new NotSupportedException(what + " is not available on the profiler simulator.");
		}

		public override COMMAND_RESULT ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr)
		{
			uint value = 0;
			var result = Simulate(gErr, () => value = MMCConnection.ReadGlobalBoolParameter(_connectionHandle, param, paramIndex, 1));
			paramValue = value;
			return result;
		}

		public override COMMAND_RESULT ReadGlobalParameter(MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr)
		{
			double value = 0;
			var result = Simulate(gErr, () => value = MMCConnection.ReadGlobalParameter(_connectionHandle, param, paramIndex, 1));
			paramValue = value;
			return result;
		}

		public override COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return ReadBoolParameterFromAxis(axisName, (uint)param, paramIndex, out paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, uint param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			uint value = 0;
			var result = Simulate(gErr, () => value = Axis(isGroup).GetBoolParameter(param, paramIndex));
			paramValue = value;
			return result;
		}

		public override COMMAND_RESULT ReadParameterFromAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return ReadParameterFromAxis(axisName, (uint)param, paramIndex, out paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT ReadParameterFromAxis(string axisName, uint param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			double value = 0;
			var result = Simulate(gErr, () => value = Axis(isGroup).GetParameter(param, paramIndex));
			paramValue = value;
			return result;
		}

		public override COMMAND_RESULT WriteBoolParameterToAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return WriteBoolParameterToAxis(axisName, (uint)param, paramIndex, paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT WriteBoolParameterToAxis(string axisName, uint param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return Simulate(gErr, () => Axis(isGroup).SetBoolParameter(paramValue, param, paramIndex));
		}

		public override COMMAND_RESULT WriteParameterToAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return WriteParameterToAxis(axisName, (uint)param, paramIndex, paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT WriteParameterToAxis(string axisName, uint param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return Simulate(gErr, () => Axis(isGroup).SetParameter(paramValue, param, paramIndex));
		}

		public override uint ReadStatus(ScriptTargetModel target)
		{
			return target.IsGroup ? _groupAxis.GroupReadStatus() : _singleAxis.ReadStatus();
		}

		public override double GetParameter(uint parameterNumber, int parameterArrIndex, ScriptTargetModel target)
		{
			return Axis(target != null && target.IsGroup).GetParameter(parameterNumber, parameterArrIndex);
		}

		public override double GetGlobalParameter(uint parameterNumber, int parameterArrIndex, bool isBoolParameter)
		{
			return isBoolParameter
				? MMCConnection.ReadGlobalBoolParameter(_connectionHandle, parameterNumber, parameterArrIndex, 1)
				: MMCConnection.ReadGlobalParameter(_connectionHandle, parameterNumber, parameterArrIndex, 1);
		}

		/// <summary>
		/// The script's parameter items, as the live connection reads them: a visible
		/// "ParameterNumber" holding a ScriptParameterModel, then the index and the value.
		/// </summary>
		private static ScriptParameterModel ScriptParameter(Collection<IPropItem> propertyList, string suffix = "")
		{
			var param = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber" + suffix && x.IsPropertyVisible);
			var model = param == null ? null : param.GetValue() as ScriptParameterModel;
			if (model == null)
			{
				throw new Exception("CommandParameterIsNull");
			}
			return model;
		}

		public override void SetParameter(Collection<IPropItem> propertyList, ScriptTargetModel target)
		{
			var param = ScriptParameter(propertyList);
			Axis(target.IsGroup).SetParameter((double)propertyList.FirstOrDefault(x => x.Name == "Value").GetValue(), param.ParameterNumber,
			                                  (int)propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue());
		}

		public override void WriteGlobalParameter(Collection<IPropItem> propertyList)
		{
			var param = ScriptParameter(propertyList);
			var value = (double)propertyList.FirstOrDefault(x => x.Name == "Value").GetValue();
			var index = (int)propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
			if (param.IsBoolParameter)
			{
				MMCConnection.WriteGlobalBoolParameter(_connectionHandle, Convert.ToUInt32(value), param.ParameterNumber, index, 1);
			}
			else
			{
				MMCConnection.WriteGlobalParameter(_connectionHandle, value, param.ParameterNumber, index, 1);
			}
		}

		public override void WriteGroupParameters(Collection<IPropItem> propertyList, ScriptTargetModel target)
		{
			var numOfParams = (int)propertyList.FirstOrDefault(x => x.Name == "NumberOfParameters").GetValue();
			for (int i = 1; i <= numOfParams; i++)
			{
				var rowTarget = propertyList.FirstOrDefault(x => x.Name == "AxisNamesParameter" + i).GetValue() as ScriptTargetModel;
				var param = ScriptParameter(propertyList, i.ToString());
				Axis(rowTarget != null && rowTarget.IsGroup).SetParameter((double)propertyList.FirstOrDefault(x => x.Name == "Value" + i).GetValue(), param.ParameterNumber,
				                                                          (int)propertyList.FirstOrDefault(x => x.Name == "ParameterIndex" + i).GetValue());
			}
		}

		public override COMMAND_RESULT LoadParameters(ref GMAS_ERROR gErr)
		{
			return Simulate(gErr, () => MMCConnection.LoadParams(_connectionHandle));
		}

		public override COMMAND_RESULT SaveParameters(ref GMAS_ERROR gErr)
		{
			return Simulate(gErr, () => MMCConnection.SaveParams(_connectionHandle));
		}

		public override COMMAND_RESULT GetVersion(out string version, ref GMAS_ERROR gErr)
		{
			string text = string.Empty;
			uint hwVersion;
			var result = Simulate(gErr, () => MMCConnection.GetVersion(_connectionHandle, out hwVersion, out text));
			version = text;
			return result;
		}

		public override COMMAND_RESULT GetVersionEx(out string version, ref GMAS_ERROR gErr)
		{
			string text = string.Empty;
			var result = Simulate(gErr, () => MMCConnection.GetVersionEx(_connectionHandle, out text));
			version = text;
			return result;
		}

		public override bool DownloadFirmware(string firmwareFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadUserFile(string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadUserFiles(string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadResourcesAndConfigFiles(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadResources(string resFile, ResourcesType resourcesType) { return false; }
		public override bool DownloadParameters(string paramFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadECATConiguration(string configFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool DownloadFOE(string file, byte nodeNumber, ushort[] nodes, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish, GetFOEStatus onFOEStatus) { return false; }
		public override bool UploadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadPersonality(string PersonalityFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadEthercatConfig(string EcatConfigFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadParameter(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadUserFile(string UserFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadUserFiles(string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }
		public override bool UploadParameterSnapshot(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish) { return false; }

		public override COMMAND_RESULT BeginRecording(uint Gap, uint DataLength, uint SigBitMask, uint[] ParamArray, uint[] SignalArray, out int errCode, ref GMAS_ERROR gErr)
		{
			errCode = (int)LibraryErrors.NA;
			return NotSimulated(GMASCommands.BeginRecording, gErr);
		}

		public override COMMAND_RESULT BeginRecordingEx(uint Gap, uint DataLength, uint SigBitMask, uint[] ParamArray, uint[] SignalArray, out int errCode, ref GMAS_ERROR gErr)
		{
			errCode = (int)LibraryErrors.NA;
			return NotSimulated(GMASCommands.BeginRecording, gErr);
		}

		public override COMMAND_RESULT StartRecording(MaestroRecordingSetup setup, MaestroPersonality personality, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.BeginRecording, gErr); }

		public override COMMAND_RESULT GetRecordingStatus(out uint status, out uint sr_status, ref GMAS_ERROR gErr)
		{
			status = 0;
			sr_status = 0;
			return NotSimulated(GMASCommands.ReadRecStatus, gErr);
		}

		public override COMMAND_RESULT GetRecordingStatus(ref RecordingStatus recordingStatus, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.ReadRecStatus, gErr); }
		public override COMMAND_RESULT UploadRecorderDataHeader(ref UploadRecorderHeaderParam header, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.UploadDataHeader, gErr); }
		public override COMMAND_RESULT UploadRecorderData(uint From, uint To, uint buffIndex, ref int[] data, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.UploadData, gErr); }
		public override COMMAND_RESULT UploadRecordingData(int? bufferIndex, ref int[] buff, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.UploadData, gErr); }
		public override COMMAND_RESULT UploadRecordingDataEx(int? bufferIndex, ref RecordingData recordingData, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.UploadData, gErr); }
		public override COMMAND_RESULT StopRecording(ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.StopRecording, gErr); }

		/// <summary>
		/// No recording was made on the simulator, so vx is left as passed in.
		/// </summary>
		public override void FormDataArrayN(int signalNum, int[] input, ref double[] vx) { }

		public override COMMAND_RESULT EnableEthercatConfigMode(ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.EnableEthercatConfigMode, gErr); }
		public override COMMAND_RESULT DisableEthercatConfigMode(ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.DisableEthercatConfigMode, gErr); }

		public override COMMAND_RESULT IsEthercatConfigMode(out bool enabled, ref GMAS_ERROR gErr)
		{
			enabled = false;
			return NotSimulated(GMASCommands.IsEthercatConfigMode, gErr);
		}

		public override COMMAND_RESULT ChangeToPreOPMode(ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.ChangeToPreOPMode, gErr); }
		public override COMMAND_RESULT ChangeToOperationMode(ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.ChangeToOperationMode, gErr); }

		public override COMMAND_RESULT GetGMASOperationMode(out int opermode, ref GMAS_ERROR gErr)
		{
			opermode = 0;
			return NotSimulated(GMASCommands.GetGMASOperationMode, gErr);
		}

		public override COMMAND_RESULT ResetControl(int hndl, ref GMAS_ERROR gErr) { return NotSimulated(GMASCommands.Reset, gErr); }

		public override COMMAND_RESULT GetAxisRefByCanID(ushort can_id, out ushort ref_id, ref GMAS_ERROR gErr)
		{
			ref_id = ushort.MaxValue;
			return NotSimulated(GMASCommands.GetAxisByCanId, gErr);
		}

		public override COMMAND_RESULT SendAndReceiveCANRawData(ushort axis, ushort COB, byte length, byte[] data, out CAN_RAW_REC recData, ref GMAS_ERROR gErr)
		{
			recData = null;
			return NotSimulated(GMASCommands.SendAndReceiveCANRawData, gErr);
		}

		public override COMMAND_RESULT ReadDownloadVersionStatus(out uint downloadStatus, out short errorID, out ushort devStatus, ref GMAS_ERROR gErr)
		{
			downloadStatus = 0;
			errorID = 0;
			devStatus = 0;
			return NotSimulated(GMASCommands.ReadDownloadVersionStatus, gErr);
		}

		public override MMCBulkRead BulkReader { get { throw NotSimulated("Bulk reading"); } }
		public override MMCBulkRead BulkReaderEX { get { throw NotSimulated("Bulk reading"); } }
		public override MMCBulkRead CreateBulkReader() { throw NotSimulated("Bulk reading"); }
		public override MMCBulkRead CreateBulkReaderEX() { throw NotSimulated("Bulk reading"); }
		public override MMCHostComm GetHostCommunicationInterface() { throw NotSimulated("The host communication"); }
		public override MMCNetwork GetMMCNetworkInterface() { throw NotSimulated("The fieldbus network"); }
		public override MMCNode GetMMCNodeInterface(string name, ushort axRef) { throw NotSimulated("A fieldbus node"); }
		public override void ConfigPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, PI_BULKREAD_ENTRY[] PIToRead) { throw NotSimulated("Process image bulk reading"); }
		public override void PerformPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, out byte[] outBuff) { throw NotSimulated("Process image bulk reading"); }

		public override bool VirtualTransmit(can_object_data cObj, out string errorText)
		{
			errorText = "The profiler simulator has no CAN nodes.";
			return false;
		}

		public override bool VirtualReceive(ref can_object_data cObj) { return false; }

		#endregion
		#endregion // Methods
	}
}
