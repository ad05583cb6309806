/*
 * Polls an EtherCAT master about once per second on a BackgroundWorker and turns the result into
 * per-slave tree entries, which it raises through TreeEvent together with a master diagnostic
 * snapshot. StartWorker takes the configured slave count and starts the loop, and WorkerDoWork
 * keeps calling TreeAllState until it returns false or cancellation is pending. Each cycle,
 * GetDiagnostics refreshes the shared _masterDiagnost, and TreeAllState compares its main slave
 * count with _updateMainSlaveCount to report slaves that dropped off. It announces returning
 * slaves via ReportProgress(50), then queries each configured slave's state, optional counters, AL
 * status code and first emergency message. Error code 32771 from a client call goes through
 * AnalysisGeneralError, which reports progress 0 so WorkerProgressChanged raises TreeEvent with
 * GeneralError set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Utils;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCAT.TreeInformation;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Model.Errors;
using SyreLio.EtherCATConfig.Model.UtilsModules;

namespace SyreLio.EtherCATConfig.Command
{
	public class ConfigBackgroundWorker
	{
		#region Fields

		// create background worker
		private readonly BackgroundWorker _worker;

		// contains error status
		private int _err;

		/// <summary>
		/// Backing store of CancelationUsed.
		/// </summary>
		private bool _cancelationUsed;
		/// <summary>
		/// Set once the "no slaves" or "new slaves" message was shown, so GetDiagnostics does not
		/// repeat the "no slaves" message every cycle; WorkerDoWork clears it on each start.
		/// </summary>
		private bool _noSlave;

		/// <summary>
		/// Main slave count last accepted: starts at the configured count in StartWorker and
		/// afterwards follows the master's wMainSlaveCount once offline or reconnected slaves have
		/// been reported.
		/// </summary>
		private int _updateMainSlaveCount;
		/// <summary>
		/// Filled by AnalysisGeneralError with every slave marked ErrorSlave and raised by
		/// WorkerProgressChanged for progress values other than 50.
		/// </summary>
		private List<TreeInformation> _listTreeInformation;
		/// <summary>
		/// Written by GetDiagnostics each cycle and again by the per-slave GetDiagnostics call in
		/// TreeAllState; read by the progress handler and GetMasterDiagnosticInfo.
		/// </summary>
		private ECAT_MASTER_DIAGNOSTIC_INFO_IDL _masterDiagnost;
		// at Wrong Opertaion config the End state check diff.
		private bool _masterOperationIsWrongConfig;
		private int[] _refConfToRealSlaves;

		// store Drive Info by GetDriveInfoFromSlave(i) 
		private Dictionary<int, DriveInfo> _driveInfoByid;
		#endregion

		#region Constructor
		/// <summary>
		/// Cancellation and progress reporting are enabled because the loop polls
		/// CancellationPending and uses ReportProgress to reach WorkerProgressChanged.
		/// </summary>
		public ConfigBackgroundWorker()
		{
			_worker = new BackgroundWorker
			{
				WorkerSupportsCancellation = true
			};
			_worker.ProgressChanged += WorkerProgressChanged;

			_worker.WorkerReportsProgress = true;
			_worker.DoWork += WorkerDoWork;
		}
		#endregion
		
		#region Events
		/// <summary>
		/// Handlers receive the slave list and master diagnostics; TreeAllState raises it on the
		/// worker thread, the general-error path through the progress handler.
		/// </summary>
		public delegate void TreeInformationEvent(object sender, TreeInformationEventArgs args);

		public event TreeInformationEvent TreeEvent;
		#endregion

		#region Properties

		/// <summary>
		/// Must be set before StartWorker, which reads ConfigMain.SlaveConfigList from it.
		/// </summary>
		public EtherCATConfigToolModel ECATToolModel { get; set; }

		/// <summary>
		/// Handle for most client calls; GetAlStatusCode and GetMasterState use
		/// ECATToolModel.MasterHandle instead.
		/// </summary>
		public uint MasterHandle { get; set; }

		/// <summary>
		/// Slaves listed in the tree each cycle; a slave's bus position is the negated AutoIncAddr.
		/// </summary>
		public List<SlaveConfig> SlaveConfigList { get; set; }

		/// <summary>
		/// Setting true requests cancellation, pumps pending messages and then blocks the caller
		/// for 500 ms so the loop can reach a cancellation check; setting false only stores the
		/// flag and does not restart the worker.
		/// </summary>
		public bool CancelationUsed
		{
			get { return _cancelationUsed; }

			set
			{
				_cancelationUsed = value;
				if (_cancelationUsed)
				{
					if (_worker != null)
					{
						_worker.CancelAsync();
						Application.DoEvents();
						Log.Debug("ConfigBackgroundWorker - CancelationUsed Start");
						System.Threading.Thread.Sleep(500);
					}
				}

			}
		}

		/// <summary>
		/// When true, each reachable slave's error counters are fetched and attached as SlaveInfo.
		/// </summary>
		public bool DiagnosticsControlVisible { get; set; }

		#endregion
		#region Worker Threads

		/// <summary>
		/// Exceptions from TreeAllState are only logged, so the loop retries after one second; it
		/// ends when TreeAllState returns false (cancellation, general error or a failed
		/// GetMasterState) or cancellation is pending.
		/// </summary>
		private void WorkerDoWork(object sender, DoWorkEventArgs e)
		{
			Log.Debug("ConfigBackgroundWorker Start BackgroundWorker");
			_noSlave = false;
			// allow time until the PDO is ready and opertaion state is ready!
			System.Threading.Thread.Sleep(1000);
			while (true)
			{
				if (_worker.CancellationPending)
				{
					break;
				}
				try
				{
					if (!TreeAllState())
					{
						break;
					}
				}
				catch (Exception ex)
				{
					Log.Debug("Exception-" + ex.Message);
				}
				if (_worker.CancellationPending)
				{
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}
			Log.Debug("ConfigBackgroundWorker Stop BackgroundWorker");
		}

		/// <summary>
		/// run new backgroundWorker
		/// </summary>
		public void StartWorker()
		{
			// State is reset even when the worker is already busy; in that case no second run is
			// started.
			_driveInfoByid = new Dictionary<int, DriveInfo>();
			_updateMainSlaveCount = ECATToolModel.ConfigMain.SlaveConfigList.Count;
			_refConfToRealSlaves = new int[_updateMainSlaveCount];
			for (int j = 0; j < _updateMainSlaveCount; j++)
			{
				_refConfToRealSlaves[j] = j;
			}
			if (!_worker.IsBusy)
			{
				_worker.RunWorkerAsync();
			}
		}

		#endregion
		 
		/// <summary>
		/// Returns false to stop the polling loop, true to continue; the tree is raised only on a
		/// full pass over all configured slaves.
		/// </summary>
		private bool TreeAllState()
		{
            ushort mainSlaveCount;
			if (!GetDiagnostics(out mainSlaveCount))
			{
				return false;
			}
			// More slaves on the bus leads to ReportProgress(50), handled in
			// WorkerProgressChanged; fewer leads to an offline message per missing position.
			// Example: 5 configured, master reports 3, so positions 3 and 4 are reported offline
			// and the count becomes 3; when 5 return, the progress handler lists positions 3 and
			// 4.
			if (_masterDiagnost.wMainSlaveCount != _updateMainSlaveCount)
			{
				if (_worker.CancellationPending)
				{
					return false;
				}
				if (_masterDiagnost.wMainSlaveCount > _updateMainSlaveCount)
				{
					_worker.ReportProgress(50, StartEditEtherCATConfigState.AfterConfig);
				}
				else
				{
					// Only slaves lost in this drop are kept, so the reconnect check compares
					// against them alone.
					_driveInfoByid.Clear();
					for (int i = _masterDiagnost.wMainSlaveCount; i < _updateMainSlaveCount; i++)
					{
						var drive = GetDriveInfoFromSlave(i);
						if (drive != null)
						{
							_driveInfoByid[i] = drive;
						}
						// drive is null when no configured slave sits at that position, so the
						// name in the message is then empty.
						var message = string.Format(Resources.Slave__0___Phys__adr_____1___Pos_____2___is_offline, drive?.Name, 1001 + i, i);
						ECATToolModel.EtherCATErrors.ShowtextOutput(message);
					}
					_updateMainSlaveCount = _masterDiagnost.wMainSlaveCount;
				}
			}
			var lstTreeInformation = new List<TreeInformation>();
			// A copied array is enumerated, so changes to SlaveConfigList during the pass do not
			// break the loop.
			var slaveConfigs = SlaveConfigList.ToArray();
			foreach (var slaveConfig in slaveConfigs)
			{
				
				// AutoIncAddr values 0, -1, -2 become positions 0, 1, 2.
				var slaveId = (short) (-slaveConfig.SlaveMain.AutoIncAddr);
				var treeInfo = new TreeInformation
				{
					SlaveId = slaveId,
					SlaveName = slaveConfig.SlaveMain.SlaveName
				};

				// Positions at or beyond the master's reported count are not queried and are shown
				// as ErrorSlave.
				if (slaveId < mainSlaveCount)
				{
					if (_worker.CancellationPending)
					{
						return false;
					}
					byte state = 0;
					_err = EtherCATClient.GetSlaveStateByPosIndex(MasterHandle, 1, ref slaveId, ref state);
					if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR)
					{
						var strError = EtherCATErrors.GetErrorMessage(_err, "GetSlaveStateByPosIndex");
						Log.Error(string.Format("EtherCATClient.GetSlaveStateByPosIndex SlaveId = {0}, Error=0x{1:X4}=>'{2}'", slaveId, _err, strError));
						ECATToolModel.EtherCATErrors.ShowErrorOutput("GetSlaveStateByPosIndex", _err);
						// A general error ends the cycle; any other failure marks this slave as
						// errored and the pass goes on to its emergency queue.
						if (AnalysisGeneralError("GetSlaveStateByPosIndex"))
						{
							return false;
						}
						treeInfo.State = EtherCATState.NONE;
						treeInfo.SlaveState = TreeEtherCATStateBg.ErrorSlave;
					}
					else
					{
						if (DiagnosticsControlVisible)
						{
							if (_worker.CancellationPending)
							{
								return false;
							}
							var slaveDiagnost = new ECAT_SLAVE_DIAGNOSTIC_INFO_IDL();
							// Asks for one slave's counters; the same call also rewrites
							// _masterDiagnost.
							_err = EtherCATClient.GetDiagnostics(MasterHandle, ref _masterDiagnost, 1, ref slaveId, ref slaveDiagnost);
							if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR)
							{
								var strError = EtherCATErrors.GetErrorMessage(_err, "GetDiagnostics");
								Log.Error(string.Format("GetDiagnostics SlaveId = {0}, Error=0x{1:X4}=>'{2}'", slaveId, _err, strError));
								ECATToolModel.EtherCATErrors.ShowErrorOutput("GetDiagnostics", _err);
								if (AnalysisGeneralError("GetDiagnostics"))
								{
									return false;
								}
							}
							else
							{
								treeInfo.SlaveInfo = GetSlaveDiagnosticInfo(slaveDiagnost);
							}
						}

						// With the error bit set the AL status code register is read to explain
						// the error.
						if ((state & (byte)EtherCATStatesEnum.ERROR) != 0)
						{
							treeInfo.AlStatusCodeAndDescription = GetAlStatusCode(slaveId, slaveConfig.SlaveMain.SlaveName);
						}

						treeInfo.State = GetState(state);
						// The raw state is also written back into the slave configuration.
						slaveConfig.SlaveMain.SlaveState = state;
						treeInfo.SlaveState = (state & (byte)EtherCATStatesEnum.ERROR) == 0
							? TreeEtherCATStateBg.Init
							: TreeEtherCATStateBg.SlaveInError;
						// Under a wrong configuration, a slave that is not exactly OPERATIONAL is
						// flagged even without its error bit.
						if (_masterOperationIsWrongConfig && ((byte)EtherCATStatesEnum.OPERATIONAL != state))
						{
							treeInfo.SlaveState = TreeEtherCATStateBg.SlaveInError;
						}
					}
					if (_worker.CancellationPending)
					{
						return false;
					}
					short slaveEmgMessagesCount = 0;
					// Emergency messages are checked even when the state read failed.
					_err = EtherCATClient.GetSlaveEmgMessagesCount(MasterHandle, slaveId, ref slaveEmgMessagesCount);
					
					if (_worker.CancellationPending)
					{
						return false;
					}    
					if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR)
					{
						ECATToolModel.EtherCATErrors.ShowErrorOutput("GetSlaveEmgMessagesCount", _err);
						if (AnalysisGeneralError("GetSlaveEmgMessagesCount"))
						{
							return false;
						}
					}
					else
					{
						if (slaveEmgMessagesCount > 0)
						{
							if (_worker.CancellationPending)
							{
								return false;
							}  
							byte messageType = 1; //EMERGENCY
							// alway Reading first message In the queue
							short emgErrorCode = 0;
							var messageTimestampLow = new ulong();
							var  messageTimestampHigh = new ulong();
							// At most one emergency message per slave is read each cycle.
							_err = EtherCATClient.GetSlaveNextEmgMessage(MasterHandle, slaveId, messageType, ref emgErrorCode,
									ref messageTimestampLow, ref messageTimestampHigh);

							if (_worker.CancellationPending)
							{
								return false;
							} 
							if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR)
							{
								ECATToolModel.EtherCATErrors.ShowErrorOutput("GetSlaveNextEmgMessage", _err);
								if (AnalysisGeneralError("GetSlaveNextEmgMessage"))
								{
									return false;
								}
							}
							else
							{

								// The code is formatted both in decimal and as four hex digits.
								var message = string.Format(Resources.ConfigBackgroundWorker_Emergency_message,
									slaveConfig.SlaveMain.SlaveName, 
									emgErrorCode,
									Utility.ToStringHexValueOnly(emgErrorCode, 4));

								ECATToolModel.EtherCATErrors.ShowtextOutput(message);
							}
						}
					}
				}
				else
				{
					treeInfo.SlaveState = TreeEtherCATStateBg.ErrorSlave;
				}
				lstTreeInformation.Add(treeInfo);
			}

			// Raised directly on the worker thread, not through ReportProgress.
			var encArgs = new TreeInformationEventArgs(lstTreeInformation,GetMasterDiagnosticInfo());
			InvokeTree(encArgs);
			// Example: 7 slaves on the bus and 5 configured shows the message with 2.
			if (mainSlaveCount > SlaveConfigList.Count)
			{
				ECATToolModel.EtherCATErrors.ShowErrorOutput(Resources.ConfigBackgroundWorker_New_slaves_connected___ + (mainSlaveCount - SlaveConfigList.Count), 0);
				_noSlave = true;
			}
			return true;
		}

		/// <summary>
		/// Reads the two-byte AL status code register, formats it as four hex digits and appends
		/// the resource text under "SlaveALStatusCode" plus those digits (code 0x0011 gives key
		/// SlaveALStatusCode0011) after two spaces when such a text exists; returns empty on a read
		/// failure or a lookup exception.
		/// </summary>
		private string GetAlStatusCode(short slaveId, string slaveName)
		{
			byte[] buffer = new byte[2];
			int err = EtherCAT_Utils.ReadMemoryByPosIndex(ECATToolModel.MasterHandle, 1, new [] { slaveId },
				(short)EtherCATEsmRegisters.AL_STATUS_CODE_0x134, 2, ref buffer);
			if (err != (int)EtherCATErrorCodes.EC_E_NOERROR)
			{
				ECATToolModel.EtherCATErrors.ShowErrorOutput("GetALStatusErr", err, slaveName);
				return string.Empty;
			}
			var alCode = buffer.Uint16FromByteArray();
			var strResult = EtherCATDriveXmlWrapper.ToStringHex(alCode, 4);
			var strKey = "SlaveALStatusCode" + $@"{alCode:X4}";
			try
			{
				if (Resources.ResourceManager != null && Resources.ResourceManager.GetObject(strKey) != null)
				{
					var description = Resources.ResourceManager.GetObject(strKey);
					if (description != null)
					{
						var strDescription = description.ToString();
						
						strResult += @"  " + strDescription;
					}
				}
			}
			catch (Exception ex)
			{	
				Log.Warn("Exception in GetObject("+strKey+")", ex);
				return String.Empty;
			}

			return strResult;
		}

		private DriveInfo GetDriveInfoFromSlave(int i)
		{
			// Linear search by bus position; null when no configured slave matches.
			DriveInfo result = null;
			foreach (var slaveConfig in SlaveConfigList)
			{
				if (-slaveConfig.SlaveMain.AutoIncAddr  == i)
				{
					result = slaveConfig.SlaveMain.GetDriveInfo();
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Get the diagnostic informations of the master and slaves
		/// </summary>
		/// <returns>true if the slave check may go on, otherwise false</returns>
		private bool GetDiagnostics(out ushort mainSlaveCount)
		{
			mainSlaveCount = 0;
			// Cleared each cycle so the flag reflects only the current poll.
			_masterOperationIsWrongConfig = false;
			var slaveDiagnost = new ECAT_SLAVE_DIAGNOSTIC_INFO_IDL();
			slaveDiagnost =default(ECAT_SLAVE_DIAGNOSTIC_INFO_IDL);
			short slaveId = 0;
			// Slave index 0 asks for the master as a whole; dwDiagState values 0 and 1 count as
			// healthy, any other value or a failed call takes the error path.
			_err = EtherCATClient.GetDiagnostics(MasterHandle, ref _masterDiagnost, 0, ref slaveId, ref slaveDiagnost);
			if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR || ((_masterDiagnost.dwDiagState != 0) && (_masterDiagnost.dwDiagState != 1)))
			{
				if (_worker.CancellationPending)
				{
					return false;
				}
				var result = GetMastersDiagnosticStates(_masterDiagnost.dwDiagState);
				// WrongConfiguration becomes 1 only if some known flag bit produced text; unlisted
				// bits alone leave it 0.
				ECATToolModel.WrongConfiguration = (uint)(string.IsNullOrEmpty(result) ? 0 : 1);
				ECATToolModel.EtherCATErrors.ShowErrorOutput(Resources.ConfigBackgroundWorker_GetDiagnostics__ + result, _err);
				if (AnalysisGeneralError("GetDiagnostics"))
				{
					return false;
				}
				// read the master state to detect operation with a wrong configuration
				byte state = 0;
				// A master still OPERATIONAL despite the problem sets
				// _masterOperationIsWrongConfig.
				_err = EtherCATClient.GetMasterState(ECATToolModel.MasterHandle, ref state);
				if (_err != (int)EtherCATErrorCodes.EC_E_NOERROR)
				{
					var strError = EtherCATErrors.GetErrorMessage(_err, "GetMasterState");
					Log.Error(string.Format("GetMasterState , Error=0x{0:X4},{1}", _err, strError));
					ECATToolModel.EtherCATErrors.ShowErrorOutput("GetMasterState", _err);
					// Unlike the other failures, a failed master state read stops the worker
					// outright.
					return false;
				}
				if ((byte)EtherCATStatesEnum.OPERATIONAL == state)
				{
					_masterOperationIsWrongConfig = true;
				}
			}
			else
			{
				if (ECATToolModel.WrongConfiguration != 0)
				{
					Log.Debug("WrongConfiguration is OK");
				}
				ECATToolModel.WrongConfiguration = 0;
			}
			mainSlaveCount = _masterDiagnost.wMainSlaveCount;
			// Shown once until _noSlave is cleared at the next worker start.
			if (mainSlaveCount == 0 && !_noSlave)
			{
				ECATToolModel.EtherCATErrors.ShowErrorOutput(Resources.ConfigBackgroundWorker_No_slaves_connected_, 0);
				_noSlave = true;
			}
			return true;
		}

		/// <summary>
		/// Progress 50 announces each position between the last accepted count and the master's
		/// count as reconnected when the rescanned drive equals the one stored when it went
		/// offline, and as new otherwise; any other progress value raises the general-error tree.
		/// </summary>
		private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == 50)
			{
				var foundSlaveInfoById = new Dictionary<int, DriveInfo>();
				if (!EtherCATConfigCommand.GetNewScanDriverList(ECATToolModel, ECATToolModel.MasterHandle, foundSlaveInfoById))
				{
					// A failed rescan leaves the dictionary empty, so every position is reported
					// as a new slave.
					foundSlaveInfoById = new Dictionary<int, DriveInfo>();
				}
				for (int i = _updateMainSlaveCount; i < _masterDiagnost.wMainSlaveCount; i++)
				{
					DriveInfo foundSlave = null;
					if (foundSlaveInfoById.Count > i)
					{
						foundSlave = foundSlaveInfoById[i];
					}
					string message;
					if (foundSlave != null && _driveInfoByid.ContainsKey(i) && _driveInfoByid[i].Equals(foundSlave))
					{
						message = string.Format(Resources.Slave_has_been_reconnected_to_the_bus_at_position__0_, i);
					}
					else
					{
						message = string.Format(Resources.A_new_slave_is_connected_to_the_bus_at_position, i);
					}
					ECATToolModel.EtherCATErrors.ShowtextOutput(message);
				}
				// The stored drives are dropped and the master's count becomes the accepted count.
				_driveInfoByid.Clear();
				_updateMainSlaveCount = _masterDiagnost.wMainSlaveCount;
			}
			else
			{
				// Reached from AnalysisGeneralError's ReportProgress(0), with _listTreeInformation
				// already filled.
				var encArgs = new TreeInformationEventArgs(_listTreeInformation, GetMasterDiagnosticInfo()) { GeneralError = true };
				InvokeTree(encArgs);
			}
		}

		/// <summary>
		/// Only error code 32771 counts as general: every configured slave is shown as ErrorSlave
		/// and true tells the caller to end the cycle; any other code, or pending cancellation,
		/// returns false so the caller carries on.
		/// </summary>
		private bool AnalysisGeneralError(string nameFunction)
		{
			if (_err == 32771)
			{

				_listTreeInformation = new List<TreeInformation>();
				foreach (var slaveConfig in SlaveConfigList)
				{

					var slaveId = (short)(-slaveConfig.SlaveMain.AutoIncAddr);
					var treeInfo = new TreeInformation
					{
						SlaveId = slaveId,
						SlaveName = slaveConfig.SlaveMain.SlaveName,
						SlaveState = TreeEtherCATStateBg.ErrorSlave
					};
					_listTreeInformation.Add(treeInfo);
				}
				// the Form may is Close!
				Application.DoEvents();
				//allow time for false change to TEtherCATStateBg.notInError!
				System.Threading.Thread.Sleep(100);
				if (_worker.CancellationPending)
				{
					return false;
				}
				// Routes the error tree through WorkerProgressChanged.
				_worker.ReportProgress(0);
				ECATToolModel.EtherCATErrors.ShowErrorTextMessage(nameFunction, _err, "");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps the low four bits of the raw state byte; for example 0x14 gives 4.
		/// </summary>
		public EtherCATState GetState(byte state)
		{
			return (EtherCATState)(state & 0xF);
		}

		/// <summary>
		/// Raises the TreeEvent
		/// </summary>
		public void InvokeTree(TreeInformationEventArgs args)
		{
			// Copying the delegate first keeps an unsubscribe on another thread from leaving a
			// null handler between check and call.
			var handler = TreeEvent;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		/// <summary>
		/// Joins the resource texts for bits 2 through 256 in ascending bit order; bit 1 and higher
		/// bits add nothing. Example: 0x0A gives the frame send/receive text followed by the NIC
		/// connection text.
		/// </summary>
		private static string GetMastersDiagnosticStates(uint diagState)
		{
			var result = string.Empty;
			if ((diagState & 2) != 0)
			{
				result += Resources.ConfigBackgroundWorker_Error_while_sending_receiving_a_frame___;
			}
			if ((diagState & 4) != 0)
			{
				result += Resources.ConfigBackgroundWorker_Error_while_processing_the_received_frame__;
			}
			if ((diagState & 8) != 0)
			{
				result += Resources.ConfigBackgroundWorker_No_connection_between_the_NIC_adapter_and_slaves__;
			}
			if ((diagState & 16) != 0)
			{
				result += Resources.ConfigBackgroundWorker__Wrong_configuration_;
			}
			if ((diagState & 32) != 0)
			{
				result += Resources.ConfigBackgroundWorker_Slave_to_slave_timeout_;
			}
			if ((diagState & 64) != 0)
			{
				result += Resources.ConfigBackgroundWorker_Default_data_was_set_;
			}
			if ((diagState & 128) != 0)
			{
				result += Resources.ConfigBackgroundWorker_WatchDogTimeOut_;
			}
			if ((diagState & 256) != 0)
			{
				result += Resources.ConfigBackgroundWorker_Master_IsLocked_;
			}
			return result;
		}
		/// <summary>
		/// unsafe is needed to pin the fixed-size byte buffers of _masterDiagnost, which are copied
		/// 32 and 64 bytes at a time into managed arrays.
		/// </summary>
		public unsafe MasterDiagnosticInfo GetMasterDiagnosticInfo()
		{
            MasterDiagnosticInfo masterDiagnosticInfo = new MasterDiagnosticInfo()
            {
                dwDiagState =  _masterDiagnost.dwDiagState ,
                wNetworkState = _masterDiagnost.wNetworkState,
                wMainSlaveCount = _masterDiagnost.wMainSlaveCount,
                wRedundancySlaveCount = _masterDiagnost.wRedundancySlaveCount,
                wValidLicense = _masterDiagnost.wValidLicense,
                nEDLength = _masterDiagnost.nEDLength,
                nLTLength = _masterDiagnost.nLTLength,
            };
            masterDiagnosticInfo.byExpirationDate = new byte[32];
		    fixed (byte* byExpirationDatePtr = _masterDiagnost.byExpirationDate)
		    {
		        EtherCAT_Utils.MemoryCopy(byExpirationDatePtr,0, masterDiagnosticInfo.byExpirationDate,0, 32);
		    }
            
            masterDiagnosticInfo.byLicensedTo= new byte[64];
            fixed (byte* byLicensedToPtr = _masterDiagnost.byLicensedTo)
            {
                EtherCAT_Utils.MemoryCopy(byLicensedToPtr,0, masterDiagnosticInfo.byLicensedTo, 0, 64);
            }

            return masterDiagnosticInfo;
		}
		
		/// <summary>
		/// Field-by-field copy of the per-port and unit error counters; dwDiagState is copied too.
		/// </summary>
		public SlaveDiagnosticInfo GetSlaveDiagnosticInfo(ECAT_SLAVE_DIAGNOSTIC_INFO_IDL slaveDiagnost)
		{
            var slaveDiagnosticInfo = new SlaveDiagnosticInfo()
		    {
		        dwDiagState = slaveDiagnost.dwDiagState,
		        byRXErrorsPort0 = slaveDiagnost.byRXErrorsPort0,
		        byInvalidFramesPort0 = slaveDiagnost.byInvalidFramesPort0,
		        byLostLinkErrorsPort0 = slaveDiagnost.byLostLinkErrorsPort0,
                byRXErrorsPort1 = slaveDiagnost.byRXErrorsPort1,
                byInvalidFramesPort1 = slaveDiagnost.byInvalidFramesPort1,
                byLostLinkErrorsPort1 = slaveDiagnost.byLostLinkErrorsPort1,
                byRXErrorsPort2 = slaveDiagnost.byRXErrorsPort2,
                byInvalidFramesPort2 = slaveDiagnost.byInvalidFramesPort2,
                byLostLinkErrorsPort2 = slaveDiagnost.byLostLinkErrorsPort2,
                byRXErrorsPort3 = slaveDiagnost.byRXErrorsPort3,
                byInvalidFramesPort3 = slaveDiagnost.byInvalidFramesPort3,
                byLostLinkErrorsPort3 = slaveDiagnost.byLostLinkErrorsPort3,
                byForwardedRXErrorsPort0 = slaveDiagnost.byForwardedRXErrorsPort0,
                byForwardedRXErrorsPort1 = slaveDiagnost.byForwardedRXErrorsPort1,
                byForwardedRXErrorsPort2 = slaveDiagnost.byForwardedRXErrorsPort2,
                byForwardedRXErrorsPort3 = slaveDiagnost.byForwardedRXErrorsPort3,
                byProcessingUnitErrors = slaveDiagnost.byProcessingUnitErrors,
                byPDIErrors = slaveDiagnost.byPDIErrors
		    };

            return slaveDiagnosticInfo;
		}

		/// <summary>
		/// Returns false at the first differing counter, logging its name; portName is set to
		/// "A"–"D" before each port's group of checks, and the forwarded, processing unit and PDI
		/// checks run while it is "D". dwDiagState is not compared.
		/// </summary>
		public bool CompareSlaveDiagnosticInfo(ECAT_SLAVE_DIAGNOSTIC_INFO_IDL diagnost1,ECAT_SLAVE_DIAGNOSTIC_INFO_IDL diagnost2,out string portName)
		{
		    portName = "A";
		    if (diagnost2.byRXErrorsPort0 != diagnost1.byRXErrorsPort0)
		    {
		        Log.Debug("byRXErrorsPort0");
		        return false;
		    }
            if (diagnost2.byInvalidFramesPort0 != diagnost1.byInvalidFramesPort0)
            {
                Log.Debug("byInvalidFramesPort0");
                return false;
            }
            if (diagnost2.byLostLinkErrorsPort0 != diagnost1.byLostLinkErrorsPort0)
            {
                Log.Debug("byLostLinkErrorsPort0");
                return false;
            }
            portName = "B";
            if (diagnost2.byRXErrorsPort1 != diagnost1.byRXErrorsPort1)
            {
                Log.Debug("byRXErrorsPort1");
                return false;
            }
            if (diagnost2.byInvalidFramesPort1 != diagnost1.byInvalidFramesPort1)
            {
                Log.Debug("byInvalidFramesPort1");
                return false;
            }
            if (diagnost2.byLostLinkErrorsPort1 != diagnost1.byLostLinkErrorsPort1)
            {
                Log.Debug("byLostLinkErrorsPort1");
                return false;
            }
		    portName = "C";
            if (diagnost2.byRXErrorsPort2 != diagnost1.byRXErrorsPort2)
            {
                Log.Debug("byRXErrorsPort2");
                return false;
            }
            if (diagnost2.byInvalidFramesPort2 != diagnost1.byInvalidFramesPort2)
            {
                Log.Debug("byInvalidFramesPort2");
                return false;
            }
            if (diagnost2.byLostLinkErrorsPort2 != diagnost1.byLostLinkErrorsPort2)
            {
                Log.Debug("byLostLinkErrorsPort2");
                return false;
            }
            portName = "D";
            if (diagnost2.byRXErrorsPort3 != diagnost1.byRXErrorsPort3)
            {
                Log.Debug("byRXErrorsPort3");
                return false;
            }
            if (diagnost2.byInvalidFramesPort3 != diagnost1.byInvalidFramesPort3)
            {
                Log.Debug("byInvalidFramesPort3");
                return false;
            }
            if (diagnost2.byLostLinkErrorsPort3 != diagnost1.byLostLinkErrorsPort3)
            {
                Log.Debug("byLostLinkErrorsPort3");
                return false;
            }
            if (diagnost2.byForwardedRXErrorsPort0 != diagnost1.byForwardedRXErrorsPort0)
            {
                Log.Debug("byForwardedRXErrorsPort0");
                return false;
            }
            if (diagnost2.byForwardedRXErrorsPort1 != diagnost1.byForwardedRXErrorsPort1)
            {
                Log.Debug("byForwardedRXErrorsPort1");
                return false;
            }
            if (diagnost2.byForwardedRXErrorsPort2 != diagnost1.byForwardedRXErrorsPort2)
            {
                Log.Debug("byForwardedRXErrorsPort2");
                return false;
            }
            if (diagnost2.byForwardedRXErrorsPort3 != diagnost1.byForwardedRXErrorsPort3)
            {
                Log.Debug("byForwardedRXErrorsPort3");
                return false;
            }
            if (diagnost2.byProcessingUnitErrors != diagnost1.byProcessingUnitErrors)
            {
                Log.Debug("byProcessingUnitErrors");
                return false;
            }
            if (diagnost2.byPDIErrors != diagnost1.byPDIErrors)
            {
                Log.Debug("byPDIErrors");
                return false;
            }
            return true;
		}
		/// <summary>
		/// Shared logger used by every method of this class.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(typeof(ConfigBackgroundWorker));
	}
}
