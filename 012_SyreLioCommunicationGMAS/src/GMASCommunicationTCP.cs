/*
 * Keeps one RPC connection to a GMAS controller, opened by EstablishConnection, and exposes it
 * through the library classes MMCConnection, MMCSingleAxis, MMCGroupAxis and MMCNode. On connect,
 * the connection handle is stored in ConnectionHandle and a set of controller callbacks is
 * registered; each callback wraps its notification in an event-data object and hands it to
 * GMASCommunicationEventData.Publish. Many command wrappers call the library with ConnectionHandle
 * and turn an MMCException into a COMMAND_RESULT plus fields of a GMAS_ERROR. Axis and group
 * objects are created on demand by name and cached until Dispose clears them; the parameter
 * writers raise change events after each accepted write. Recording needs StartRecording to run
 * first, and VirtualTransmit must run before VirtualReceive can return a CAN reply.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS.GMASEvents;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using MC_EXECUTION_MODE = DraleLix.GMAS.MMCLibDotNET.MC_EXECUTION_MODE;
using MMCAxis = DraleLix.GMAS.MMCLibDotNET.MMCAxis;
using MMCBulkRead = DraleLix.GMAS.MMCLibDotNET.MMCBulkRead;
using MMCConnection = DraleLix.GMAS.MMCLibDotNET.MMCConnection;
using MMCException = DraleLix.GMAS.MMCLibDotNET.MMCException;
using MMCGroupAxis = DraleLix.GMAS.MMCLibDotNET.MMCGroupAxis;
using MMCHostComm = DraleLix.GMAS.MMCLibDotNET.MMCHostComm;
using MMCNetwork = DraleLix.GMAS.MMCLibDotNET.MMCNetwork;
using MMCNode = DraleLix.GMAS.MMCLibDotNET.MMCNode;
using MMCSingleAxis = DraleLix.GMAS.MMCLibDotNET.MMCSingleAxis;
using MMC_BOOLEAN_PARAMETER_LIST_ENUM = DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM;
using MMC_PARAMETER_LIST_ENUM = DraleLix.GMAS.MMCLibDotNET.MMC_PARAMETER_LIST_ENUM;
// Both SyreLio.Communication.Base and the controller library declare this enum (same values);
// the axis calls take the library's.
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

#endregion

namespace SyreLio.Communication.GMAS
{
	public class GMASCommunicationTCP : GMASCommunication
	{
		#region Constants and Fields

		private readonly ILog log = LogManager.GetLogger(typeof (GMASCommunicationTCP));

		/// <summary>
		/// Caches one axis object per name, of whichever kind (single or group) was requested first
		/// for that name. GetSingleOrGroupAxis fills it and Dispose clears it, both while holding
		/// getAxisLock.
		/// </summary>
		private Dictionary<String, MMCAxis> _axes = new Dictionary<string, MMCAxis>();
		/// <summary>
		/// Maps axis references to axis objects. GetSingleOrGroupAxis adds a name-created axis here
		/// only if its reference is not yet present. GetSingleAxisByRef adds nameless axes, built
		/// straight from a reference, for the raw CAN path.
		/// </summary>
		private Dictionary<UInt16, MMCAxis> _axisByRef = new Dictionary<ushort, MMCAxis>();
		/// <summary>
		/// Group name placed in change notifications for controller-wide parameters. Per-axis
		/// changes carry the axis name instead, so subscribers can tell the two apart.
		/// </summary>
		private const string GlobalGroupName = "Global";
		/// <summary>
		/// The SCRIPT_EXCEPTION_* strings become the message of the plain Exception thrown by the
		/// script-facing methods when a required property or value is missing.
		/// </summary>
		private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";
		private const string SCRIPT_EXCEPTION_AXIS_IS_NULL = "CommandAxisIsNull";
		private const string SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL = "PathToSplineFileIsNull";

		// specific IP and port definitions for GMAS:
		// controller RPC port and its IP is the same as the Starter
		private const int RPCPort = 5000;

		/// <summary>
		/// Event handler for communications link fail
		/// </summary>
		private CommunicationFailEventHandler<CommunicationFailEventArgs> _communicationFailDelegate;

		/// <summary>
		/// Event handler for general command acceptance
		/// </summary>
		private EventHandler _acceptResultDelegate;

		/// <summary>
		/// Created by the first StartRecording and then reused. Until it exists, the recording
		/// status, upload, stop and FormDataArrayN methods return early.
		/// </summary>
		private IMaestroRecording _maestroRecording;
		/// <summary>
		/// Readers built lazily by the BulkReader and BulkReaderEX getters. Dispose sets both to
		/// null, so the next access builds new readers bound to the then-current handle.
		/// </summary>
		private MMCBulkRead _bulkReader;
		private MMCBulkRead _bulkReaderEX;

		/// <summary>
		/// Guards _axes and _axisByRef during the lookup-or-create in GetSingleOrGroupAxis and
		/// during the clearing in Dispose.
		/// </summary>
		private readonly object getAxisLock = new object();
		/// <summary>
		/// Created on first use in SendAndReceiveCANRawData. From then on, raw CAN exchanges made
		/// through this object run one at a time.
		/// </summary>
		private Object lockObj_SendAndReceiveCANRawData;

		/// <summary>
		/// Event to fire when the property is changed.
		/// </summary>
		private EventHandler<GmasParameterChangedEventArgs> _parameterChanged;

		/// <summary>
		/// Event that gets raised when a set of parameters have changed
		/// </summary>
		private EventHandler _allParametersChanged;

		/// <summary>
		/// Event to be raised when one or more group parameters were changed
		/// </summary>
		private EventHandler<GmasGroupParameterChangedEventArgs> _groupParametersChanged;

		/// <summary>
		/// Last CAN reply of each node (by CAN node id), kept by VirtualTransmit for VirtualReceive.
		/// </summary>
		private readonly Dictionary<ushort, can_object_data> _canReplies = new Dictionary<ushort, can_object_data>();

		#endregion

		#region Public Constructors and Destructors

		/// <summary>
		/// Constructor for MMC communication
		/// </summary>
		/// <param name="cInfo">Communication Info</param>
		public GMASCommunicationTCP(ICommunicationInfo cInfo)
		{
			// Only stores the connection info. No connection exists, and ConnectionHandle stays
			// unset, until EstablishConnection succeeds.
			_info = cInfo;
		}

		/// <summary>
		/// Returns the library's integer code, 0 on success. Only on 0 is the handle stored and the
		/// callbacks registered; a nonzero code registers nothing and leaves ConnectionHandle as it
		/// was. The elapsed time of the connect call is logged at debug level either way.
		/// </summary>
		public int EstablishConnection()
		{
			int hndl = 0;

			try
			{
				DateTime dtBefore = DateTime.Now;

				// The connection info supplies the addresses and the port, and RPCPort is passed
				// next to them. OnAxisAsyncReplyEvent is handed over at connect time, unlike the
				// other callbacks, which are registered afterwards. The 0xEFFFFFFF argument is
				// passed as is.
				int errCode = MMCConnection.ConnectRPC(_info.IpInfo.Address, _info.IpInfo.Port, _info.IpInfo.HostAddress, RPCPort,
				                                       OnAxisAsyncReplyEvent, 0xEFFFFFFF, out hndl);

				DateTime dtAfter = DateTime.Now;

				var span = dtAfter.Subtract(dtBefore);

				log.Debug(MMCConnection.GetLastCommandLog(hndl));

				log.Debug(string.Format("Connection took {0}", span));


				if (errCode == 0)
				{
					// The handle is stored first because every registration below is made against
					// hndl; registering before a successful connect would have no valid handle to
					// attach to.
					ConnectionHandle = hndl;

					// Prepare callbacks
					MMCConnection.RegisterCommunicationFailCallback(hndl, OnCommunicationFail);
					// Each registration routes one kind of controller notification to an On*
					// handler below. A notification kind without a registration here never reaches
					// this class.
					MMCConnection.RegisterErrorStateCallback(hndl, OnErrorStateEvent);
					MMCConnection.RegisterUDPDataErrorCallback(hndl, OnInvalidDataEvent);
					MMCConnection.RegisterGlobalAsyncReplayCallback(hndl, OnGlobalAsyncReplayEvent);
					MMCConnection.RegisterEndMotionEventCallback(hndl, OnEndMotionEvent);
					MMCConnection.RegisterEndHomingEventCallback(hndl, OnEndHomingEvent);
					MMCConnection.RegisterHBeatEventCallback(hndl, OnHBeatEvent);
					MMCConnection.RegisterPdoRcvEventCallback(hndl, OnPdoReceiveEvent);
					MMCConnection.RegisterEmergencyEventCallback(hndl, OnEmergencyEvent);
					MMCConnection.RegisterTouchProbeEndCallback(hndl, OnEndTouchProbeEvent);
					MMCConnection.RegisterModbusWriteCallback(hndl, OnModbusWriteEvent);
					MMCConnection.RegisterUserProgramCallback(hndl, OnUserProgramEvent);
					MMCConnection.RegisterTableUnderflowCallback(hndl, OnTableUnderflowEvent);

					MMCConnection.RegisterPolicyEndedCallback(hndl, OnPolicyEndedEvent);
					MMCConnection.RegisterStopOnLimitCallback(hndl, OnStopOnLimitEvent);
					MMCConnection.RegisterNodeConnectedCallback(hndl, OnNodeConnectedEvent);
					MMCConnection.RegisterNodeInitFinishedCallback(hndl, OnNodeInitFinishedEvent);
					MMCConnection.RegisterFBNotificationCallback(hndl, OnFbNotificationEvent);
				}

				return errCode;
			}
			catch (MMCException mmcEx)
			{
				// A thrown MMCException is returned as the same kind of integer code as the normal
				// path, so callers check one convention. hndl started at 0, and ConnectionHandle
				// receives whatever it holds now.
				log.Debug("Exception in ConnectRPC", mmcEx);
				ConnectionHandle = hndl;

				return (int) mmcEx.MMCError;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Fires when a communication failure occurs
		/// </summary>
		public override event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent
		{
			// Lock-free subscribe. The accessor reads the current delegate, builds the combined
			// one, and stores it with CompareExchange only if the field still holds what was read.
			// If another thread changed the field in between, CompareExchange returns the newer
			// delegate and the loop retries with it, so a concurrent subscription is not lost.
			add
			{
				CommunicationFailEventHandler<CommunicationFailEventArgs> eventHandler;
				CommunicationFailEventHandler<CommunicationFailEventArgs> tmpCom = _communicationFailDelegate;

				do
				{
					eventHandler = tmpCom;
					CommunicationFailEventHandler<CommunicationFailEventArgs> combined =
						(CommunicationFailEventHandler<CommunicationFailEventArgs>)Delegate.Combine(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _communicationFailDelegate, combined, eventHandler);
				} while (tmpCom != eventHandler);
			}
			// Same retry loop as add, but with Delegate.Remove. Removing a handler that was never
			// added leaves the delegate as it was, and without contention the loop ends after one
			// pass.
			remove
			{
				CommunicationFailEventHandler<CommunicationFailEventArgs> eventHandler;
				CommunicationFailEventHandler<CommunicationFailEventArgs> tmpCom = _communicationFailDelegate;

				do
				{
					eventHandler = tmpCom;
					CommunicationFailEventHandler<CommunicationFailEventArgs> removed =
						(CommunicationFailEventHandler<CommunicationFailEventArgs>)Delegate.Remove(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _communicationFailDelegate, removed, eventHandler);
				} while (tmpCom != eventHandler);
			}
		}

		#endregion

		#region Event Handler Methods

		/// <summary>
		/// Event Handler for communication fail event
		/// </summary>
		private void OnCommunicationFail(UInt16 commandID, IPAddress destAddress, string axisName, LibraryErrors libError, MMCErrors mmcError)
		{
			// Only the command ID reaches subscribers, as a string formatted with the invariant
			// culture. The address, axis name and both error codes are not forwarded.
			if (_communicationFailDelegate == null)
			{
				return;
			}

			_communicationFailDelegate(this,
			                           new CommunicationFailEventArgs(commandID.ToString(CultureInfo.InvariantCulture)));
		}

		private void OnInvalidDataEvent(MC_FUNC_IDS funcID, byte[] data)
		{
			// The published event carries the data bytes only; funcID is not included.
			var ind = new GMASComInvalidEventData(this, data);
			GMASCommunicationEventData.Publish(ind);
		}

		private void OnErrorStateEvent(UInt16 axisRef, Int16 errCode, UInt16 emgCode)
		{
			// Published without filtering; the axis reference, error code and emergency code go
			// into the event as received.
			var nErr = new GMASComNodeErrorEventData(this, axisRef, errCode, emgCode);
			GMASCommunicationEventData.Publish(nErr);
		}

		private void OnAxisAsyncReplyEvent(Object sender, MMC_CAN_REPLY_DATA_OUT reply)
		{
			// Event types that eASYNC_EVENT does not define are dropped here, so subscribers only
			// see known kinds. For example, a btEventType that matches no member returns before
			// any event object is built.
			if (Enum.IsDefined(typeof (eASYNC_EVENT), (int) reply.btEventType) == false)
			{
				return;
			}

			var cEvent = new GMASComAsyncReplyEventData(this, reply);
			GMASCommunicationEventData.Publish(cEvent);
		}

		private void OnGlobalAsyncReplayEvent(Object sender, MMC_GLOBAL_ASYNC_REPLY_DATA_OUT reply)
		{
			// Same filter as the axis reply handler, checked against eGLOBAL_ASYNC_EVENT.
			if (Enum.IsDefined(typeof (eGLOBAL_ASYNC_EVENT), (int) reply.btEventType) == false)
			{
				return;
			}

			var gEvent = new GMASComGlobalAsyncReplyEventData(this, reply);
			GMASCommunicationEventData.Publish(gEvent);
		}

		private void OnEndMotionEvent(UInt16 usAxisRef, bool bResult)
		{
			// The boolean result becomes a short code: false maps to 1 and true to 0, so a
			// successful end of motion is published as 0.
			var comEvent = new GMASComMotionEndedEvent(this, usAxisRef, bResult == false ? (short) 1 : (short) 0);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnEndHomingEvent(UInt16 usAxisRef, Int16 errID)
		{
			// errID is not forwarded; the published event carries only the axis reference.
			var comEvent = new GMASComHomeEndedEvent(this, usAxisRef);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnHBeatEvent(UInt16 usAxisRef)
		{
			var comEvent = new GMASComHBeatEvent(this, usAxisRef);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnPdoReceiveEvent(UInt16 usAxisRef, UInt16 usGrpID, UNPDODAT unDat1, UNPDODAT unDat2)
		{
			// The group id and both PDO data values are passed through unchanged.
			var comEvent = new GMASComPDOReceiveEventData(this, usAxisRef, usGrpID, unDat1, unDat2);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnEmergencyEvent(UInt16 usAxisRef, UInt16 semcycode)
		{
			var comEvent = new GMASComEmergencyEvent(this, usAxisRef, semcycode);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnEndTouchProbeEvent(UInt16 usAxisRef, Int64 lPosition)
		{
			var comEvent = new GMASComTouchProbeEndedEvent(this, usAxisRef, lPosition);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnModbusWriteEvent()
		{
		}

		private void OnUserProgramEvent(byte[] data)
		{
		}

		private void OnTableUnderflowEvent(UInt16 usAxisRef)
		{
			var comEvent = new GMASComTableUnderflowEvent(this, usAxisRef);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnPolicyEndedEvent(PolicyEndData policyData)
		{
			var comEvent = new GMASPolicyEndedEventData(this, policyData);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnNodeInitFinishedEvent(UInt16 axisRef, UInt16 errorid)
		{
			// errorid goes into the event as received, with no check on its value.
			var comEvent = new GMASComNodeInitFinishedEventData(this, axisRef, errorid);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnNodeConnectedEvent(UInt16 usAxisRef)
		{
			var comEvent = new GMASComNodeConnectedEvent(this, usAxisRef);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnStopOnLimitEvent(UInt16 errorid, uint statusregister, uint mcslimitregister)
		{
			// This event has no axis reference, only the error id and the two register values.
			var comEvent = new GMASComStopOnLimitEventData(this, errorid, statusregister, mcslimitregister);
			GMASCommunicationEventData.Publish(comEvent);
		}

		private void OnFbNotificationEvent(UInt16 usAxisRef, int eventcode)
		{
			var comEvent = new GMASComFBNotificationEventData(this, usAxisRef, eventcode);
			GMASCommunicationEventData.Publish(comEvent);
		}

		/// <summary>
		/// A null target is ignored. The target's IsGroup flag decides whether the name is resolved
		/// as a group or as a single axis. A name that does not resolve does nothing, and library
		/// exceptions from KillRepetitive propagate to the caller.
		/// </summary>
		public void KillRepetitive(ScriptTargetModel target)
		{
			if (target == null)
			{
				return;
			}

			if (target.IsGroup == true)
			{
				var grp = GetGroupAxisInstance(target.Name);
				if (grp != null)
				{
					grp.KillRepetitive();
					// Logs the library's record of the last command on that group's own connection
					// handle.
					log.Debug(MMCConnection.GetLastCommandLog(grp.ConnectionHandle));
				}
			}
			else
			{
				MMCSingleAxis axis = GetSingleAxisInstance(target.Name);
				if (axis != null)
				{
					axis.KillRepetitive();
					log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
				}
			}
		}

		#endregion


		/// <summary>
		/// Closes connection to controller and releases communication data
		/// </summary>
		public override void Dispose()
		{
			// Closing errors are logged rather than thrown, so the finally block always resets the
			// state.
			try
			{
				MMCConnection.CloseConnection(ConnectionHandle);
			}
			catch (Exception ex)
			{
				log.Error("Exception in CloseConnection", ex);
			}
			finally
			{
				// With the handle at 0, GetSingleOrGroupAxis refuses new lookups. Clearing both
				// caches stops axis objects bound to the closed handle from being handed out
				// again.
				ConnectionHandle = 0;
				lock (getAxisLock)
				{
					_axes.Clear();
					_axisByRef.Clear();
				}
				// Nulled so the BulkReader getters build fresh readers for the next connection.
				// _maestroRecording is kept, and StartRecording rebinds it to the new handle.
				_bulkReader = null;
				_bulkReaderEX = null;
			}
		}

		/// <summary>
		/// Indicates whether connection manages to big endian commands
		/// </summary>
		public override bool IsBigEndians()
		{
			// Gmas API provides whether they are in little endian format
			return MMCConnection.IsLittleEndianConnetion(ConnectionHandle) == false;
		}

		/// <summary>
		/// Configures the recording parameters of the drive
		/// </summary>
		public override COMMAND_RESULT BeginRecording(UInt32 Gap,
		                                              UInt32 DataLength,
		                                              UInt32 SigBitMask,
		                                              UInt32[] ParamArray,
		                                              UInt32[] SignalArray,
		                                              out Int32 errCode,
		                                              ref GMAS_ERROR gErr)
		{
			// errCode is zeroed so it reads 0 on success. Command is set before the call, so gErr
			// names the command whether or not the call fails.
			errCode = 0;
			gErr.Command = GMASCommands.BeginRecording;

			try
			{
				MMCConnection.BeginRecording(ConnectionHandle, Gap, DataLength, SigBitMask, ParamArray, SignalArray);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					// A LibraryError of Errors_OK means the failure was reported by the
					// controller, so its MMC code is used. Any other value is used directly, as a
					// library-side code.
					gErr.errorID = (Int32) ex.MMCError;
					errCode = (int) ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int32) ex.LibraryError;
					errCode = (int) ex.LibraryError;
				}

				gErr.status = ex.Status;

				// Example: an exception with LibraryError Errors_OK gives OBJECT_RETURNED_ERROR,
				// with the MMC code in both errCode and gErr.errorID. A different LibraryError
				// gives LIBRARY_ERROR with the library code.
				return ex.LibraryError == LibraryErrors.Errors_OK
				       	? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       	: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Configures the recording parameters of the drive -As in MMC but with blocking read
		/// </summary>
		public override COMMAND_RESULT BeginRecordingEx(UInt32 Gap,
														UInt32 DataLength,
														UInt32 SigBitMask,
														UInt32[] ParamArray,
														UInt32[] SignalArray,
														out Int32 errCode,
														ref GMAS_ERROR gErr)
		{
			// Same flow and error mapping as BeginRecording, but through the Ex library entry.
			// gErr.Command is set to the same BeginRecording value.
			errCode = 0;
			gErr.Command = GMASCommands.BeginRecording;

			try
			{
				MMCConnection.BeginRecordingEx(ConnectionHandle, Gap, DataLength, SigBitMask, ParamArray, SignalArray);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int32)ex.MMCError;
					errCode = (int)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int32)ex.LibraryError;
					errCode = (int)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets the drive primary recording register for status information
		/// </summary>
		public override COMMAND_RESULT GetRecordingStatus(out UInt32 status,
		                                                  out UInt32 sr_status,
		                                                  ref GMAS_ERROR gErr)
		{
			// Both outputs are zeroed so they read 0 when the call throws. There is no errCode
			// output here, so the code reaches the caller only through gErr.
			status = 0;
			sr_status = 0;
			gErr.Command = GMASCommands.ReadRecStatus;

			try
			{
				MMCConnection.GetRecordingStatus(ConnectionHandle, out status, out sr_status);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int32) ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int32) ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       	? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       	: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Get the headers of the recorded performed in MaestroDLL format 
		/// The data gets written in a rounded robin fashion.
		/// Data can be uploaded if the drive is not in recording mode
		/// The data is stored as 32bit integer in the drive and is uploaded as 32 bit values.
		/// It is the caller responsibility to cast the data values back to their actual size and convert to double values as needed
		/// </summary>
		public override COMMAND_RESULT UploadRecorderDataHeader(ref UploadRecorderHeaderParam header, ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.GetRecordingDataHeader(ConnectionHandle, out header);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					// The code is cast to Int16 before it is stored in errorID. In the default
					// unchecked context, a code outside -32768..32767 wraps.
					gErr.errorID = (Int16) ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int16) ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       	? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       	: COMMAND_RESULT.LIBRARY_ERROR;
			}
			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Get the content of the recording buffer performed in MaestroDLL format.
		/// The data gets written in a rounded robin fashion. 
		/// Data can be uploaded if the drive is not in recording mode
		/// The data is stored as 32bit integer in the drive and is uploaded as 32 bit values.
		/// It is the caller responsibility to cast the data values back to their actual size and convert to double values as neede
		/// </summary>
		public override COMMAND_RESULT UploadRecorderData(UInt32 From, UInt32 To, UInt32 buffIndex, ref int[] data,
		                                                  ref GMAS_ERROR gErr)
		{
			try
			{
				// data is an out argument of the library call, so the array passed in by ref is
				// replaced, not filled. From, To and buffIndex are passed through without checks.
				MMCConnection.GetRecordingData(ConnectionHandle, From, To, buffIndex, out data);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int16) ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int16) ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       	? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       	: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Indicates the accept event of a command
		/// </summary>
		public override event EventHandler AcceptResultEvent
		{
			add
			{
				EventHandler eventHandler;
				EventHandler tmpCom = _acceptResultDelegate;

				do
				{
					eventHandler = tmpCom;
					EventHandler combined = (EventHandler)Delegate.Combine(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _acceptResultDelegate, combined, eventHandler);
				} while (tmpCom != eventHandler);
			}
			remove
			{
				EventHandler eventHandler;
				EventHandler tmpCom = _acceptResultDelegate;

				do
				{
					eventHandler = tmpCom;
					EventHandler removed = (EventHandler)Delegate.Remove(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _acceptResultDelegate, removed, eventHandler);
				} while (tmpCom != eventHandler);
			}
		}

		/// <summary>
		/// Starts recording configured in MaestroRecordingSetup object
		/// </summary>
		public override COMMAND_RESULT StartRecording(MaestroRecordingSetup setup, MaestroPersonality personality, ref GMAS_ERROR gErr)
		{
			// Command is set before any work, so it is present on every error return below.
			gErr.Command = GMASCommands.BeginRecording;

			try
			{
				// The first call creates the recorder with this call's personality. Later calls
				// only rebind it to the current ConnectionHandle, so a personality passed to a
				// later call is not used.
				if (_maestroRecording == null)
				{
					_maestroRecording = new MaestroRecording(ConnectionHandle, personality);
				}
				else
				{
					_maestroRecording.ConnectionHandle = ConnectionHandle;
				}

				_maestroRecording.ConfigureRecording(setup);
				// A false return yields LIBRARY_ERROR, with gErr untouched apart from Command.
				if (_maestroRecording.StartRecording() == false)
				{
					return COMMAND_RESULT.LIBRARY_ERROR;
				}
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int32)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int32)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets the drive primary recording register for status information
		/// </summary>
		public override COMMAND_RESULT GetRecordingStatus(ref RecordingStatus recordingStatus, ref GMAS_ERROR gErr)
		{
			try
			{
				// Check that connection is still alive - not changed
				if (_maestroRecording == null)
				{
					// Without a recorder, that is before the first StartRecording, the method
					// returns LIBRARY_ERROR and leaves gErr as it was passed in.
					return COMMAND_RESULT.LIBRARY_ERROR;
				}
				recordingStatus = _maestroRecording.GetRecordingStatus();
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int32)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int32)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets data from drive according to the last recording configuration
		/// </summary>
		public override COMMAND_RESULT UploadRecordingData(Nullable<int> bufferIndex, ref int[] buff, ref GMAS_ERROR gErr)
		{
			try
			{
				// Check that connection is still alive - not changed
				if (_maestroRecording == null)
				{
					return COMMAND_RESULT.LIBRARY_ERROR;
				}
				// The recorder returns a new array, which replaces buff. A null bufferIndex is
				// passed on unchanged.
				buff = _maestroRecording.UploadRecordingDataBuff(bufferIndex);
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int16)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int16)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets data from drive according to the last recording configuration
		/// </summary>
		public override COMMAND_RESULT UploadRecordingDataEx(Nullable<int> bufferIndex, ref RecordingData recordingData, ref GMAS_ERROR gErr)
		{
			try
			{
				// Check that connection is still alive - not changed
				if (_maestroRecording == null)
				{
					return COMMAND_RESULT.LIBRARY_ERROR;
				}

				// Subscribing only for the length of the upload relays the recorder's accept
				// events to AcceptResultEvent subscribers while data arrives. Unsubscribing
				// afterwards stops repeated uploads from stacking the same handler.
				_maestroRecording.AcceptResultEvent += _maestroRecording_AcceptResultEvent;
				recordingData = _maestroRecording.UploadRecordingData(bufferIndex);

				if (_maestroRecording != null)
				{
					_maestroRecording.AcceptResultEvent -= _maestroRecording_AcceptResultEvent;
				}

			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int16)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int16)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Calculate number of data points divided by signa number
		/// </summary>
		public override void FormDataArrayN(int signalNum, int[] input, ref double[] vx)
		{
			// Check that connection is still alive - not changed
			if (_maestroRecording == null)
			{
				// Without a recorder, vx is left unchanged and nothing is reported to the caller.
				return;
			}

			_maestroRecording.FormDataArrayN(signalNum, input, ref vx);
		}

		/// <summary>
		/// Fires AcceptedResultEvent on Maestro recording performance accepted.
		/// </summary>
		void _maestroRecording_AcceptResultEvent(object sender, EventArgs e)
		{
			// Forwards with the recorder as sender, not this object.
			if (_acceptResultDelegate != null)
			{
				_acceptResultDelegate(sender, e);
			}
		}

		/// <summary>
		/// Command to Stop Maestro recording and release the buffer
		/// </summary>
		public override COMMAND_RESULT StopRecording(ref GMAS_ERROR gErr)
		{
			try
			{
				// Check that connection is still alive - not changed
				if (_maestroRecording == null)
				{
					return COMMAND_RESULT.LIBRARY_ERROR;
				}
				_maestroRecording.StopRecording();
			}
			catch (MMCException ex)
			{
				// if a library related error occurred the library error code will be > 0, described int the library error enum
				if (ex.LibraryError == LibraryErrors.Errors_OK)
				{
					gErr.errorID = (Int16)ex.MMCError;
				}
				else
				{
					gErr.errorID = (Int16)ex.LibraryError;
				}

				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets the version of the Gmas Drive in a short version
		/// </summary>
		public override COMMAND_RESULT GetVersion(out String version, ref GMAS_ERROR gErr)
		{
			// version is preset to an empty string so it is assigned even when the call throws.
			// The hardware version output is read but not returned.
			version = String.Empty;

			try
			{
				uint hwVersion;
				MMCConnection.GetVersion(ConnectionHandle, out hwVersion, out version);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.GetVersion;
				// errorID always takes the MMC code here, even when the result is LIBRARY_ERROR.
				// The other wrappers that set errorID straight from MMCError behave the same way.
				gErr.errorID = (Int32) ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       		? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       		: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets the version of the Gmas Drive (long version)
		/// </summary>
		public override COMMAND_RESULT GetVersionEx(out String version, ref GMAS_ERROR gErr)
		{
			version = String.Empty;
			try
			{
				MMCConnection.GetVersionEx(ConnectionHandle, out version);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.GetVersionEx;
				gErr.errorID = (Int32) ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       		? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       		: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets axis reference defined for the gmas network
		/// </summary>
		public override COMMAND_RESULT GetAxisRefByCanID(UInt16 can_id, out UInt16 ref_id, ref GMAS_ERROR gErr)
		{
			// ref_id is preset to UInt16.MaxValue, so a failed lookup does not leave a reference
			// such as 0 that looks valid.
			ref_id = UInt16.MaxValue;

			try
			{
				// The CAN id is cast to a byte. In the default unchecked context only its low 8
				// bits are kept, so 0x105 would become 0x05.
				MMCConnection.GetAxisReferenceByCanID(ConnectionHandle, (byte) can_id, out ref_id);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.GetAxisByCanId;
				gErr.errorID = (Int32) ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
				       		? COMMAND_RESULT.OBJECT_RETURNED_ERROR
				       		: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets Bulk Reader control for specified connection handle
		/// </summary>
		public override MMCBulkRead BulkReader
		{
			// Built on first access and reused afterwards; calling CreateBulkReader directly
			// replaces the cached reader.
			get { return _bulkReader ?? (_bulkReader = CreateBulkReader()); }
		}

		public override MMCBulkRead BulkReaderEX
		{
			get { return _bulkReaderEX ?? (_bulkReaderEX = CreateBulkReaderEX()); }
		}

		/// <summary>
		/// Creates bulk reader.
		/// </summary>
		public override MMCBulkRead CreateBulkReader()
		{
			// Each call builds a new reader on the current handle and overwrites the cache. Anyone
			// still holding the previous reader keeps a separate instance.
			_bulkReader = new MMCBulkRead(ConnectionHandle);

			return _bulkReader;
		}

		/// <summary>
		/// Creates bulk reader EX.
		/// </summary>
		public override MMCBulkRead CreateBulkReaderEX()
		{
			_bulkReaderEX = new MMCBulkRead(ConnectionHandle);

			return _bulkReaderEX;
		}

		/// <summary>
		/// Gets line commands interpreter interface
		/// </summary>
		public override MMCHostComm GetHostCommunicationInterface()
		{
			// Returns a new interface object on the current handle on every call; nothing is
			// cached.
			return new MMCHostComm(ConnectionHandle);
		}

		/// <summary>
		/// Gets axis reference defined for the gmas network
		/// </summary>
		public override MMCNetwork GetMMCNetworkInterface()
		{
			return new MMCNetwork(ConnectionHandle);
		}

		public override MMCNode GetMMCNodeInterface(string name, ushort axRef)
		{
			// Unlike axes, nodes are not cached. The name and axRef are passed to the new object
			// as given.
			return new MMCNode(name, ConnectionHandle, axRef);
		}

		/// <summary>
		/// Send a command according to the CAN 203 protocol, returns the status and error-id according to axis ack message
		/// </summary>
		public override COMMAND_RESULT SendAndReceiveCANRawData(ushort axisRef, UInt16 COB, byte length, byte[] data, out CAN_RAW_REC recData, ref GMAS_ERROR gErr)
		{
			// The lock object is created on first entry. After that, every raw CAN exchange
			// through this object waits for the previous one to finish.
			lock (lockObj_SendAndReceiveCANRawData ?? (lockObj_SendAndReceiveCANRawData = new Object()))
			{
				// The axis comes from the reference cache, or is created without a name for this
				// reference, so no name lookup is needed.
				MMCSingleAxis axis = GetSingleAxisByRef(axisRef);

				DraleLix.GMAS.MMCLibDotNET.InternalArgs.SendReceiveCANRawData canRecData = null;
				try
				{
					axis.SendAndReceiveCANRawData(COB, length, data, out canRecData);
				}
				catch (MMCException ex)
				{
					gErr.Command = GMASCommands.SendCANRawData;
					gErr.errorID = (int)ex.MMCError;
					gErr.status = ex.Status;

					// recData is null on failure, so callers must check the result before reading
					// it.
					recData = null;
					return ex.LibraryError == LibraryErrors.Errors_OK
						   ? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						   : COMMAND_RESULT.LIBRARY_ERROR;
				}

				// The reply's length, data bytes, status and error id are copied field by field
				// into the caller's CAN_RAW_REC.
				recData = new CAN_RAW_REC();

				recData.can_data_length = canRecData.DataLength;
				recData.CanData = canRecData.Data;
				recData.usStatus = canRecData.Status;
				recData.usErrorid = canRecData.ErrorID;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Gets firmware and startup download status and error id
		/// </summary>
		public override COMMAND_RESULT ReadDownloadVersionStatus(out uint downloadStatus, out short errorID, out ushort devStatus, ref GMAS_ERROR gErr)
		{
			// All outputs start at 0. On failure, the MMC code and status go both into gErr and
			// into errorID/devStatus, with errorID cast to short.
			errorID = 0;
			devStatus = 0;
			downloadStatus = 0;

			try
			{
				MMCConnection.ReadDownloadVersionStatus(ConnectionHandle, out downloadStatus);
			}
			catch (MMCException ex)
			{
				gErr.errorID = (int)ex.MMCError;
				gErr.status = ex.Status;

				errorID = (short)ex.MMCError;
				devStatus = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
					   ? COMMAND_RESULT.OBJECT_RETURNED_ERROR
					   : COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, out uint paramValue, ref GMAS_ERROR gErr)
		{
			uint value = 0;
			paramValue = 0;

			try
			{
				// The trailing 1 is passed to the library as is. paramValue is assigned only after
				// the call returns, so a failure leaves it 0.
				value = MMCConnection.ReadGlobalBoolParameter(ConnectionHandle, param, paramIndex, 1);
			}
			catch (MMCException ex)
			{
				gErr.errorID = (int)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
					   ? COMMAND_RESULT.OBJECT_RETURNED_ERROR
					   : COMMAND_RESULT.LIBRARY_ERROR;
			}

			paramValue = value;

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT ReadGlobalParameter(MMC_PARAMETER_LIST_ENUM param, int paramIndex, out double paramValue, ref GMAS_ERROR gErr)
		{
			double value = 0;
			paramValue = 0;

			try
			{
				value = MMCConnection.ReadGlobalParameter(ConnectionHandle, param, paramIndex, 1);
			}
			catch (MMCException ex)
			{
				gErr.errorID = (int)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
					   ? COMMAND_RESULT.OBJECT_RETURNED_ERROR
					   : COMMAND_RESULT.LIBRARY_ERROR;
			}

			paramValue = value;

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// The enum overload casts the enum to uint and forwards, so both overloads share one path.
		/// </summary>
		public override COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, Int32 paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			// Cast to uint for backward compatibility
			return ReadBoolParameterFromAxis(axisName, (uint)param, paramIndex, out paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT ReadBoolParameterFromAxis(string axisName, uint param, Int32 paramIndex, out uint paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			MMCAxis axis = null;
			// Resolves the name through the shared cache. A failure there returns its code with
			// paramValue 0, without reading from the controller.
			var result = GetSingleOrGroupAxis(axisName, out axis, ref gErr, isGroup);
			if (result != COMMAND_RESULT.COMMAND_OK)
			{
				paramValue = 0;

				return result;
			}

			try
			{
				// isGroup picks the cast, so the cached object for this name must be of the
				// matching kind for a usable axis.
				if (isGroup)
				{
					paramValue = (axis as MMCGroupAxis).GetBoolParameter(param, paramIndex);
				}
				else
				{
					paramValue = (axis as MMCSingleAxis).GetBoolParameter(param, paramIndex);
				}

			}
			catch (MMCException ex)
			{
				paramValue = 0;
				// ProceedMMCExceptiom fills gErr and chooses between LIBRARY_ERROR and
				// OBJECT_RETURNED_ERROR.
				return ProceedMMCExceptiom(ex, ref gErr);
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT ReadParameterFromAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, Int32 paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return ReadParameterFromAxis(axisName, (uint)param, paramIndex, out paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT ReadParameterFromAxis(string axisName, uint param, Int32 paramIndex, out double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			MMCAxis axis = null;
			var result = GetSingleOrGroupAxis(axisName, out axis, ref gErr, isGroup);
			if (result != COMMAND_RESULT.COMMAND_OK)
			{
				paramValue = 0;

				return result;
			}

			try
			{
				if (isGroup)
				{
					paramValue = (axis as MMCGroupAxis).GetParameter(param, paramIndex);
				}
				else
				{
					paramValue = (axis as MMCSingleAxis).GetParameter(param, paramIndex);
				}
			}
			catch (MMCException ex)
			{
				paramValue = 0;
				return ProceedMMCExceptiom(ex, ref gErr);
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT WriteBoolParameterToAxis(string axisName, MMC_BOOLEAN_PARAMETER_LIST_ENUM param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			// cast to uint for backward comp
			return WriteBoolParameterToAxis(axisName, (uint)param, paramIndex, paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT WriteBoolParameterToAxis(string axisName, uint param, int paramIndex, int paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			MMCAxis axis = null;
			var result = GetSingleOrGroupAxis(axisName, out axis, ref gErr, isGroup);
			if (result != COMMAND_RESULT.COMMAND_OK)
			{
				return result;
			}

			try
			{
				if (isGroup)
				{
					// Goes through SetBoolParameterBase, so a successful write also raises
					// ParameterChanged with the axis name as group name.
					SetBoolParameterBase(axis as MMCGroupAxis, paramValue, param, paramIndex);
				}
				else
				{
					SetBoolParameterBase(axis as MMCSingleAxis, paramValue, param, paramIndex);
				}
			}
			catch (MMCException ex)
			{
				return ProceedMMCExceptiom(ex, ref gErr);
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT WriteParameterToAxis(string axisName, MMC_PARAMETER_LIST_ENUM param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			return WriteParameterToAxis(axisName, (uint)param, paramIndex, paramValue, ref gErr, isGroup);
		}

		public override COMMAND_RESULT WriteParameterToAxis(string axisName, uint param, int paramIndex, double paramValue, ref GMAS_ERROR gErr, bool isGroup = false)
		{
			MMCAxis axis = null;
			var result = GetSingleOrGroupAxis(axisName, out axis, ref gErr, isGroup);
			if (result != COMMAND_RESULT.COMMAND_OK)
			{
				return result;
			}

			try
			{
				if (isGroup)
				{
					// Goes through SetParameterBase for the same logging and ParameterChanged
					// notification as the bool path.
					SetParameterBase(axis as MMCGroupAxis, paramValue, param, paramIndex);
				}
				else
				{
					SetParameterBase(axis as MMCSingleAxis, paramValue, param, paramIndex);
				}
			}
			catch (MMCException ex)
			{
				return ProceedMMCExceptiom(ex, ref gErr);
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Library-side errors (LibraryError not Errors_OK) store their code and return
		/// LIBRARY_ERROR without copying the status. Controller-side errors store the MMC code and
		/// the status and return OBJECT_RETURNED_ERROR.
		/// </summary>
		private COMMAND_RESULT ProceedMMCExceptiom(MMCException ex, ref GMAS_ERROR gErr)
		{
			if (ex.LibraryError == LibraryErrors.Errors_OK)
			{
				gErr.errorID = (int)ex.MMCError;
			}
			else
			{
				gErr.errorID = (int)ex.LibraryError;
				return COMMAND_RESULT.LIBRARY_ERROR;
			}

			gErr.status = ex.Status;
			return COMMAND_RESULT.OBJECT_RETURNED_ERROR;
		}

		/// <summary>
		/// Gets a <see cref="MMCAxis"/> by an axis name saved to error object.
		/// </summary>
		private COMMAND_RESULT GetSingleAxis(string axisName, out MMCAxis axis, ref GMAS_ERROR gErr)
		{
			return GetSingleOrGroupAxis(axisName, out axis, ref gErr, false); 
		}

		private COMMAND_RESULT GetGroupAxis(string axisName, out MMCAxis axis, ref GMAS_ERROR gErr)
		{
			return GetSingleOrGroupAxis(axisName, out axis, ref gErr, true);
		}

		/// <summary>
		/// Lookup-or-create under getAxisLock. Example: the first call for "X" with isGroup false
		/// builds an MMCSingleAxis and stores it under "X", and under its reference if that is new;
		/// a second call finds "X" and returns the same object. A null or empty name sets errorID
		/// -10, and a zero handle sets -12. Both return LIBRARY_ERROR before anything is created.
		/// </summary>
		private COMMAND_RESULT GetSingleOrGroupAxis(string axisName, out MMCAxis axis, ref GMAS_ERROR gErr, bool isGroup)
		{
			axis = null;

			if (String.IsNullOrEmpty(axisName) == true)
			{
				gErr.errorID = -10;
				return COMMAND_RESULT.LIBRARY_ERROR;
			}

			if (ConnectionHandle == 0)
			{
				gErr.errorID = -12;
				return COMMAND_RESULT.LIBRARY_ERROR;
			}

			lock (getAxisLock)
			{
				// The cache is keyed by name only, so the first request for a name fixes which
				// kind of object is stored for it.
				if (_axes.ContainsKey(axisName))
				{
					if (isGroup)
					{
						axis =  _axes[axisName] as MMCGroupAxis;
					}
					else
					{
						axis =  _axes[axisName] as MMCSingleAxis;
					}

					return COMMAND_RESULT.COMMAND_OK;
				}
				else
				{
					try
					{
						if(isGroup)
						{
							// If construction throws MMCException, nothing is added to either
							// cache and the next call tries again.
							axis = new MMCGroupAxis(axisName, ConnectionHandle);
						} 
						else
						{
							axis = new MMCSingleAxis(axisName, ConnectionHandle);
						}

						_axes.Add(axisName, axis);

						// The reference may already be present, for example from
						// GetSingleAxisByRef. In that case the earlier object stays under that
						// reference.
						if (!_axisByRef.ContainsKey(axis.AxisReference))
						{
							_axisByRef.Add(axis.AxisReference, axis);
						}
					}
					catch (MMCException ex)
					{
						// Command is stamped only when gErr is not null.
						if (gErr != null)
						{
						    gErr.Command = GMASCommands.GetAxisByName;
						}

						return ProceedMMCExceptiom(ex, ref gErr);
					}
				}
			}
			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Raises no change events; LoadParametersBase wraps this method to add
		/// AllParametersChanged.
		/// </summary>
		public override COMMAND_RESULT LoadParameters(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.LoadParams(ConnectionHandle);
				log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			}
			catch (MMCException ex)

			{
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Sends current parameters to drive non-volatile memory for future uses
		/// </summary>
		public override COMMAND_RESULT SaveParameters(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.SaveParams(ConnectionHandle);
				log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			}
			catch (MMCException ex)

			{
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}
			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT EnableEthercatConfigMode(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.EnableConfigMode(ConnectionHandle);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.EnableEthercatConfigMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT DisableEthercatConfigMode(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.DisableConfigMode(ConnectionHandle);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.DisableEthercatConfigMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT IsEthercatConfigMode(out bool enabled, ref GMAS_ERROR gErr)
		{
			byte tempEnabled;
			try
			{
				MMCConnection.IsEthercatConfigMode(ConnectionHandle, out tempEnabled);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.IsEthercatConfigMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				enabled = false;
				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			// Any nonzero byte from the library counts as enabled. On failure, enabled is set to
			// false before returning.
			enabled = tempEnabled > 0;
			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT ChangeToPreOPMode(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.EnablePreOPMode(ConnectionHandle);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.ChangeToPreOPMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}	

		public override COMMAND_RESULT ChangeToOperationMode(ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.EnableOPMode(ConnectionHandle);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.ChangeToOperationMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override COMMAND_RESULT GetGMASOperationMode(out Int32 opermode, ref GMAS_ERROR gErr)
		{
			opermode = 0;

			byte tempOpermode = 0;
			try
			{
				MMCConnection.GetOperationMode(ConnectionHandle, out tempOpermode);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.GetGMASOperationMode;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;
				
				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			// The byte from the library is widened to Int32. opermode stays 0 when the call
			// throws.
			opermode = tempOpermode;
			return COMMAND_RESULT.COMMAND_OK;
		}

		/// <summary>
		/// Uses the handle passed in rather than ConnectionHandle.
		/// </summary>
		public override COMMAND_RESULT ResetControl(int hndl, ref GMAS_ERROR gErr)
		{
			try
			{
				MMCConnection.ResetControl(hndl);
			}
			catch (MMCException ex)

			{
				gErr.Command = GMASCommands.Reset;
				gErr.errorID = (Int32)ex.MMCError;
				gErr.status = ex.Status;

				return ex.LibraryError == LibraryErrors.Errors_OK
						? COMMAND_RESULT.OBJECT_RETURNED_ERROR
						: COMMAND_RESULT.LIBRARY_ERROR;
			}

			return COMMAND_RESULT.COMMAND_OK;
		}

		public override bool DownloadFirmware(String firmwareFile,
		                                      GMASStartOperationCallback onStart,
		                                      GMASProgressOperationCallback onProgress,
		                                      GMASFinishOperationCallback onFinish)
		{
			// The file-transfer methods return the library's boolean directly. Progress and
			// completion arrive through the callbacks, and an MMCException is not caught here.
			log.Info(string.Format("Starting to download FW file {0} to GMAS", firmwareFile));
			return MMCConnection.DownloadFirmwareFile(ConnectionHandle, firmwareFile, onStart, onProgress, onFinish);
		}

		public override bool DownloadUserFile(String file,
		                                      GMASStartOperationCallback onStart,
		                                      GMASProgressOperationCallback onProgress,
		                                      GMASFinishOperationCallback onFinish)
		{
			log.Info(string.Format("Starting to download user file {0} to GMAS", file));

			return MMCConnection.DownloadUserFile(ConnectionHandle, file, onStart, onProgress, onFinish);
		}

		/// <summary>
		/// Downloads user files to the drive.
		/// </summary>
		/// <param name="folder">Folder where are located files to download.</param>
		/// <param name="files">Dictionary of files to download to the drive.</param>
		/// <param name="onStart">Start callback method.</param>
		/// <param name="onProgress">Progress callback method.</param>
		/// <param name="onFinish">Finish callback method.</param>
		/// <returns><value>True</value> if operation succeeded, otherwise <value>false</value>.</returns>
		public override bool DownloadUserFiles(String folder,
		                                       UserFileTransferDictionary files,
		                                       GMASStartOperationCallback onStart,
		                                       GMASProgressOperationCallback onProgress,
		                                       GMASFinishOperationCallback onFinish)
		{
			// A missing folder or an empty dictionary returns false before the controller is asked
			// for anything.
			if (!Directory.Exists(folder) || files.Count == 0)
			{
				return false;
			}

			return MMCConnection.DownloadUserFiles(ConnectionHandle, folder, files, onStart, onProgress, onFinish);
		}

		public override bool DownloadResources(String resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			return MMCConnection.DownloadResouceFile(ConnectionHandle, resFile, onStart, onProgress, onFinish);
		}

		/// <summary>
		/// Method for downloading resources and configuration files.
		/// </summary>
		/// <param name="resFile">Slave configuration file <value>(*.sdc)</value></param>
		/// <param name="onStart">Start process callback</param>
		/// <param name="onProgress">Progress execution callback</param>
		/// <param name="onFinish">Finish process callback</param>
		public override bool DownloadResourcesAndConfigFiles(String resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			return MMCConnection.DownloadResouceAndConfigFile(ConnectionHandle, resFile, onStart, onProgress, onFinish);
		}

		public override bool UploadResources(string resFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			// The library takes the directory and the file name separately, so the full path is
			// split. For example, out\a.res gives out and a.res.
			string path = System.IO.Path.GetDirectoryName(resFile);
			string file = System.IO.Path.GetFileName(resFile);
			return MMCConnection.UploadResourceFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool UploadPersonality(String PersonalityFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			string path = System.IO.Path.GetDirectoryName(PersonalityFile);
			string file = System.IO.Path.GetFileName(PersonalityFile);
			return MMCConnection.UploadPersonalityFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool UploadEthercatConfig(string EcatConfigFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			string path = System.IO.Path.GetDirectoryName(EcatConfigFile);
			string file = System.IO.Path.GetFileName(EcatConfigFile);
			return MMCConnection.UploadECATConfigFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool UploadParameter(String ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			string path = System.IO.Path.GetDirectoryName(ParameterFile);
			string file = System.IO.Path.GetFileName(ParameterFile);

			return MMCConnection.UploadParametersFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool UploadUserFile(String UserFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			string path = System.IO.Path.GetDirectoryName(UserFile);
			string file = System.IO.Path.GetFileName(UserFile);

			return MMCConnection.UploadUserFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool UploadUserFiles(String folder,
		                                     UserFileTransferDictionary files,
		                                     GMASStartOperationCallback onStart,
		                                     GMASProgressOperationCallback onProgress,
		                                     GMASFinishOperationCallback onFinish)
		{
			return MMCConnection.UploadUserFiles(ConnectionHandle, folder, files, onStart, onProgress, onFinish);
		}

		public override bool UploadParameterSnapshot(string ParameterFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			string path = System.IO.Path.GetDirectoryName(ParameterFile);
			string file = System.IO.Path.GetFileName(ParameterFile);

			return MMCConnection.UploadParametersSnapshotFile(ConnectionHandle, path, file, onStart, onProgress, onFinish);
		}

		public override bool DownloadParameters(string paramFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			return MMCConnection.DownloadParametersFile(ConnectionHandle, paramFile, onStart, onProgress, onFinish);
		}

		public override bool DownloadECATConiguration(string configFile, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
		{
			return MMCConnection.DownloadECATConfigFile(ConnectionHandle, configFile, onStart, onProgress, onFinish);
		}

		public override bool DownloadFOE(string file, byte nodeNumber, UInt16[] nodes, GMASStartOperationCallback onStart,
		                                 GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish, 
		                                 GetFOEStatus onFOEStatus)
		{
			log.Info(string.Format("Starting to download FOE file {0} to {1} nodes", file, nodeNumber));

			// LoadType.LDT_FOE is passed as the load type. nodeNumber and nodes are passed through
			// unchanged.
			return MMCConnection.DownloadFOEFile(ConnectionHandle, file, nodeNumber, nodes, onStart, onProgress, onFinish, onFOEStatus, LoadType.LDT_FOE);
		}

		/// <summary>
		/// Builds a one-entry GroupParametersArgs array and writes it through
		/// WriteGroupParametersBase with WHILE_PARAM_TRANSFER and a count of 1, so the write also
		/// raises ParameterChanged. The target is resolved twice, once for its reference and once
		/// for the write, and both lookups hit the name cache.
		/// </summary>
		public void SetParameter_(ScriptParameterModel parameterModel, int parameterIndex, double value,
		                         ScriptTargetModel target)
		{
			var parameterArgsStruct = new GroupParametersArgs();
			if (parameterModel != null)
			{
				parameterArgsStruct.usAxisRef = target.IsGroup
				                                	? GetGroupAxisInstance(target.Name).AxisReference
				                                	: GetSingleAxisInstance(target.Name).AxisReference;
				// ParameterNumber is converted with Convert.ToInt32, which throws
				// OverflowException for values above Int32.MaxValue.
				parameterArgsStruct.iParameterNumber = Convert.ToInt32(parameterModel.ParameterNumber);
				parameterArgsStruct.iParameterIndex = parameterIndex;
				parameterArgsStruct.dbValue = value;
				var paramToWrite = new[] {parameterArgsStruct};
				if (target.IsGroup)
				{
					WriteGroupParametersBase(GetGroupAxisInstance(target.Name), paramToWrite, MC_EXECUTION_MODE.WHILE_PARAM_TRANSFER, 1);
				}
				else
				{
					WriteGroupParametersBase(GetSingleAxisInstance(target.Name), paramToWrite, MC_EXECUTION_MODE.WHILE_PARAM_TRANSFER, 1);
				}
			}
			else
			{
				throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
			}
		}

		public override void SetParameter(Collection<IPropItem> propertyList, ScriptTargetModel target)
		{
			var parameterArgsStruct = new GroupParametersArgs();
			// Only a visible ParameterNumber property counts. The null check below also catches a
			// value that is not a ScriptParameterModel.
			var param =
				propertyList.FirstOrDefault(x => x.Name == "ParameterNumber" && x.IsPropertyVisible).GetValue() as
				ScriptParameterModel;
			if (param != null)
			{
				parameterArgsStruct.usAxisRef = target.IsGroup
					? GetGroupAxisInstance(target.Name).AxisReference
					: GetSingleAxisInstance(target.Name).AxisReference;
				parameterArgsStruct.iParameterNumber = Convert.ToInt32(param.ParameterNumber);
				// These casts unbox, so ParameterArrIndex must hold a boxed int and Value a boxed
				// double; any other boxed type throws InvalidCastException.
				parameterArgsStruct.iParameterIndex = (int) propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
				parameterArgsStruct.dbValue = (double) propertyList.FirstOrDefault(x => x.Name == "Value").GetValue();

				var paramToWrite = new[] { parameterArgsStruct };

				if (target.IsGroup)
				{
					WriteGroupParametersBase(GetGroupAxisInstance(target.Name), paramToWrite, MC_EXECUTION_MODE.WHILE_PARAM_TRANSFER, 1);
				}
				else
				{
					WriteGroupParametersBase(GetSingleAxisInstance(target.Name), paramToWrite, MC_EXECUTION_MODE.WHILE_PARAM_TRANSFER, 1);
				}
			}
			else
			{
				throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
			}
		}

		/// <summary>
		/// Loads the error correction table from a file
		/// </summary>
		public void LoadErrorCorrTable_(NC_ERROR_TABLE_NUMBER ETNumber, Double maxCorrectionDelta,
		                                String pathToETFile = "")
		{
			// Each error-table method builds a fresh MMCErrorCorr on the current handle; nothing
			// is kept between calls.
			var errCorr = new MMCErrorCorr(ConnectionHandle);
			// The table is built from the file at pathToETFile, using the given maximum correction
			// delta and table number, before it is loaded.
			var errorCorrTable = ErrorCorrTable.CreateErrorCorrTable(maxCorrectionDelta, ETNumber, pathToETFile);
			errCorr.LoadErrorCorrTable(errorCorrTable);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
		}

		/// <summary>
		/// Unload an Error correction table from drive
		/// </summary>
		public void UnloadErrorCorrTable_(NC_ERROR_TABLE_NUMBER ETNumber)
		{
			var errCorr = new MMCErrorCorr(ConnectionHandle);
			errCorr.UnloadErrorCorrTable(ETNumber);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
		}

		/// <summary>
		/// Disabled an error correction table from drive
		/// </summary>
		public void DisableErrorCorrTable_(NC_ERROR_TABLE_NUMBER ETNumber)
		{
			var errCorr = new MMCErrorCorr(ConnectionHandle);
			errCorr.DisableErrorCorrTable(ETNumber);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
		}

		/// <summary>
		/// Enables an error correction table from drive
		/// </summary>
		public void EnableErrorCorrTable_(NC_ERROR_TABLE_NUMBER ETNumber)
		{
			var errCorr = new MMCErrorCorr(ConnectionHandle);
			errCorr.EnableErrorCorrTable(ETNumber);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
		}

		/// <summary>
		/// Returns true only when the table is both loaded and enabled, and any nonzero byte counts
		/// as true. The library's status code is not returned.
		/// </summary>
		public bool GetIsErrorTableEnabled(NC_ERROR_TABLE_NUMBER tableNumber)
		{
			byte enabled;
			byte isLoaded;
			string fileName;

			var errCorr = new MMCErrorCorr(ConnectionHandle);
			errCorr.GetErrorTableStatus(tableNumber, out enabled, out isLoaded, out fileName);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));

			// lib convention
			return (Convert.ToBoolean(isLoaded) && Convert.ToBoolean(enabled));
		}

		public int GetErrorTableStatus(NC_ERROR_TABLE_NUMBER tableNumber, out byte isEnabled, out byte isLoaded, out string fileName)
		{
			var errCorr = new MMCErrorCorr(ConnectionHandle);
			var err = errCorr.GetErrorTableStatus(tableNumber, out isEnabled, out isLoaded, out fileName);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			// Returns the library's status code unchanged, alongside the three output values.
			return err;
		}

		public override void WriteGlobalParameter(Collection<IPropItem> propertyList)
		{
			// Value and ParameterArrIndex are unboxed before the parameter model is checked. Their
			// casts therefore apply, and can throw, even when the method would then throw for a
			// missing model.
			var value = (Double) propertyList.FirstOrDefault(x => x.Name == "Value").GetValue();
			var paramArrIndex = (int) propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
			UInt32 paramNum = 0;

			var scriptParameterModel = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber").GetValue() as
			                           ScriptParameterModel;
			if (scriptParameterModel != null)
			{
				paramNum = scriptParameterModel.ParameterNumber;
				if (scriptParameterModel.IsBoolParameter == true)
				{
					// Bool parameters receive the value through Convert.ToUInt32, which rounds to
					// nearest with ties to even: 1.0 gives 1 and 0.5 gives 0, while a value below
					// -0.5 throws OverflowException.
					WriteGlobalBoolParameterBase(Convert.ToUInt32(value), paramNum, paramArrIndex, 1);
				}
				else
				{
					// This overload takes its arguments as value, index, enable, then number; the
					// enum overload orders them differently.
					WriteGlobalParameterBase(value, paramArrIndex, 1, paramNum);
				}
			}
			else
			{
				throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
			}
		}

		#region

		/// <summary>
		/// ParameterChanged, AllParametersChanged and GroupParametersChanged use the same
		/// compare-and-swap accessors as CommunicationFailEvent.
		/// </summary>
		public event EventHandler<GmasParameterChangedEventArgs> ParameterChanged
		{
			add
			{
				EventHandler<GmasParameterChangedEventArgs> eventHandler;
				EventHandler<GmasParameterChangedEventArgs> tmpCom = _parameterChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler<GmasParameterChangedEventArgs> combined =
						(EventHandler<GmasParameterChangedEventArgs>)Delegate.Combine(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _parameterChanged, combined, eventHandler);
				} while (tmpCom != eventHandler);
			}
			remove
			{
				EventHandler<GmasParameterChangedEventArgs> eventHandler;
				EventHandler<GmasParameterChangedEventArgs> tmpCom = _parameterChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler<GmasParameterChangedEventArgs> removed =
						(EventHandler<GmasParameterChangedEventArgs>)Delegate.Remove(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _parameterChanged, removed, eventHandler);
				} while (tmpCom != eventHandler);
			}
		}

		public event EventHandler AllParametersChanged
		{
			add
			{
				EventHandler eventHandler;
				EventHandler tmpCom = _allParametersChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler combined = (EventHandler)Delegate.Combine(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _allParametersChanged, combined, eventHandler);
				} while (tmpCom != eventHandler);
			}
			remove
			{
				EventHandler eventHandler;
				EventHandler tmpCom = _allParametersChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler removed = (EventHandler)Delegate.Remove(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _allParametersChanged, removed, eventHandler);
				} while (tmpCom != eventHandler);
			}
		}

		public event EventHandler<GmasGroupParameterChangedEventArgs> GroupParametersChanged
		{
			add
			{
				EventHandler<GmasGroupParameterChangedEventArgs> eventHandler;
				EventHandler<GmasGroupParameterChangedEventArgs> tmpCom = _groupParametersChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler<GmasGroupParameterChangedEventArgs> combined =
						(EventHandler<GmasGroupParameterChangedEventArgs>)Delegate.Combine(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _groupParametersChanged, combined, eventHandler);
				} while (tmpCom != eventHandler);
			}
			remove
			{
				EventHandler<GmasGroupParameterChangedEventArgs> eventHandler;
				EventHandler<GmasGroupParameterChangedEventArgs> tmpCom = _groupParametersChanged;

				do
				{
					eventHandler = tmpCom;
					EventHandler<GmasGroupParameterChangedEventArgs> removed =
						(EventHandler<GmasGroupParameterChangedEventArgs>)Delegate.Remove(eventHandler, value);
					tmpCom = Interlocked.CompareExchange(ref _groupParametersChanged, removed, eventHandler);
				} while (tmpCom != eventHandler);
			}
		}

		/// <summary>
		/// Raised by the *Base writers after a library call returns. groupName is GlobalGroupName
		/// for global parameters and the axis name otherwise.
		/// </summary>
		public void OnParameterChanged(object newValue, uint parameterNumber, string groupName, int parameterArrIndex)
		{
			if (_parameterChanged != null)
			{
				_parameterChanged(this,
				                  new GmasParameterChangedEventArgs
				                  	{NewValue = newValue, ParameterNumber = parameterNumber, GroupName = groupName, ParameterArrIndex = parameterArrIndex});
			}
		}


		public void OnAllParameterChanged()
		{
			if (_allParametersChanged != null)
			{
				_allParametersChanged(this, EventArgs.Empty);
			}
		}

		public void OnGroupParameterChanged(string groupName)
		{
			if (_groupParametersChanged != null)
			{
				_groupParametersChanged(this, new GmasGroupParameterChangedEventArgs {GroupName = groupName});
			}
		}

		#endregion

		#region v125

		/// <summary>
		/// AllParametersChanged is raised whatever LoadParameters returned, so listeners refresh
		/// even after a failed load.
		/// </summary>
		public COMMAND_RESULT LoadParametersBase(ref GMAS_ERROR gErr)
		{
			var result = LoadParameters(ref gErr);
			OnAllParameterChanged();
			return result;
		}

		/// <summary>
		/// Writes a single parameter to the controller
		/// </summary>
		public void WriteGlobalParameterBase(Double value, Int32 parameterArrIndex, Byte enable, UInt32 parameterNumber)
		{
			// If the write throws, the exception propagates before the logging and the change
			// event. ParameterChanged is therefore raised only for writes that returned.
			MMCConnection.WriteGlobalParameter(ConnectionHandle, value, parameterNumber, parameterArrIndex, enable);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(value, parameterNumber, GlobalGroupName, parameterArrIndex);
		}

		/// <summary>
		/// Writes a single parameter to the controller
		/// </summary>
		public void WriteGlobalParameterBase(Double Value, MMC_PARAMETER_LIST_ENUM eParameter, Int32 ParameterIndex,
		                                     Byte Enable)
		{
			MMCConnection.WriteGlobalParameter(ConnectionHandle, Value, eParameter, ParameterIndex, Enable);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(Value, (uint) eParameter, GlobalGroupName, ParameterIndex);
		}

		/// <summary>
		/// Writes a single boolean parameter to the controller
		/// </summary>
		public void WriteGlobalBoolParameterBase(UInt32 Value, MMC_BOOLEAN_PARAMETER_LIST_ENUM ParameterNum, Int32 ParameterIndex,
		                                         Byte Enable)
		{
			MMCConnection.WriteGlobalBoolParameter(ConnectionHandle, Value, ParameterNum, ParameterIndex, Enable);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(Value, (uint)ParameterNum, GlobalGroupName, ParameterIndex);
		}

		// cast to uint for compatibility
		public void WriteGlobalBoolParameterBase(UInt32 Value, UInt32 ParameterNum, Int32 ParameterIndex, Byte Enable)
		{
			MMCConnection.WriteGlobalBoolParameter(ConnectionHandle, Value, ParameterNum, ParameterIndex, Enable);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(Value, ParameterNum, GlobalGroupName, ParameterIndex);
		}

		/// <summary>
		/// Sets global parameters to default values
		/// </summary>
		public void SetDefaultParametersGlobalBase()
		{
			// A reset of all global parameters is reported as one group change for
			// GlobalGroupName, not as individual parameter changes.
			MMCConnection.SetDefaultParametersGlobal(ConnectionHandle);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnGroupParameterChanged(GlobalGroupName);
		}

		/// <summary>
		/// Write a single parameter to an Group object
		/// </summary>
		public void SetParameterBase(MMCGroupAxis connection, Double dbValue, UInt32 parameterNumber, Int32 iIndex)
		{
			connection.SetParameter(dbValue, parameterNumber, iIndex);
			// The last-command log is read through ConnectionHandle, and the notification carries
			// connection.AxisName as its group name.
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, parameterNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write a single parameter to an Group object
		/// </summary>
		public void SetParameterBase(MMCGroupAxis connection, Double dbValue, MMC_PARAMETER_LIST_ENUM parameterNumber,
		                             Int32 iIndex)
		{
			connection.SetParameter(dbValue, parameterNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, (uint) parameterNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write a single boolean parameter to an Group object
		/// </summary>
		public void SetBoolParameterBase(MMCGroupAxis connection, Int32 dbValue, MMC_BOOLEAN_PARAMETER_LIST_ENUM parameterNumber,
		                                 Int32 iIndex)
		{
			connection.SetBoolParameter(dbValue, parameterNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, (uint) parameterNumber, connection.AxisName, iIndex);
		}

		// cast to uint for compatibility
		public void SetBoolParameterBase(MMCGroupAxis connection, Int32 dbValue, UInt32 eNumber, Int32 iIndex)
		{
			connection.SetBoolParameter(dbValue, eNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, eNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Sets default parameters that had been issue on last loading of GM
		/// </summary>
		public void SetDefaultParametersBase(MMCGroupAxis connection)
		{
			// Reported as one GroupParametersChanged for this axis name rather than per parameter.
			connection.SetDefaultParameters();
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnGroupParameterChanged(connection.AxisName);
		}

		/// <summary>
		/// Write a single boolean parameter to an Node object
		/// </summary>
		public void SetBoolParameterBase(MMCNode connection, Int32 ulValue, MMC_BOOLEAN_PARAMETER_LIST_ENUM eNumber, Int32 iIndex)
		{
			connection.SetBoolParameter(ulValue, eNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(ulValue, (uint) eNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write a single parameter to an Node object
		/// </summary>
		public void SetParameterBase(MMCNode connection, Double dbValue, MMC_PARAMETER_LIST_ENUM eNumber, Int32 iIndex)
		{
			connection.SetParameter(dbValue, eNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, (uint) eNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write a single boolean parameter to an Node object
		/// </summary>
		public void SetBoolParameterBase(MMCNode connection, Int32 ulValue, UInt32 eNumber, Int32 iIndex)
		{
			connection.SetBoolParameter(ulValue, eNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(ulValue, eNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write a single parameter to an Node object
		/// </summary>
		public void SetParameterBase(MMCNode connection, Double dbValue, UInt32 parameterNumber, Int32 iIndex)
		{
			connection.SetParameter(dbValue, parameterNumber, iIndex);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnParameterChanged(dbValue, parameterNumber, connection.AxisName, iIndex);
		}

		/// <summary>
		/// Write several parameters to and Node object at once to assure identical timing of loading
		/// </summary>
		public void WriteGroupParametersBase(MMCSingleAxis connection, GroupParametersArgs[] paramArray, MC_EXECUTION_MODE execMode,
		                                 byte parametrNumber)
		{
			// After the batch write, one ParameterChanged is raised for each of the first
			// parametrNumber entries. All carry this connection's name, whatever the entry's
			// usAxisRef holds. Example: three entries with count 3 raise three events; count 2
			// raises two. Convert.ToUInt32 throws OverflowException for a negative parameter
			// number.
			connection.WriteGroupParameters(paramArray, execMode, parametrNumber);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			for (int i = 0; i < parametrNumber; i++)
			{
				OnParameterChanged(paramArray[i].dbValue, Convert.ToUInt32(paramArray[i].iParameterNumber),
				                   connection.AxisName, paramArray[i].iParameterIndex);
			}
		}

		/// <summary>
		/// Sets default parameters that had been issue on last loading of GM
		/// </summary>
		public void SetDefaultParametersBase(MMCNode connection)
		{
			// A null node returns without any call or event.
			if (connection == null)
			{
				return;
			}
			connection.SetDefaultParameters();
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			OnGroupParameterChanged(connection.AxisName);
		}

		/// <summary>
		/// Write several parameters to and Group object at once to assure identical timing of loading
		/// </summary>
		public void WriteGroupParametersBase(MMCGroupAxis connection, GroupParametersArgs[] paramArray, MC_EXECUTION_MODE execMode,
		                                 byte parametrNumber)
		{
			connection.WriteGroupParameters(paramArray, execMode, parametrNumber);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));
			for (int i = 0; i < parametrNumber; i++)
			{
				OnParameterChanged(paramArray[i].dbValue, Convert.ToUInt32(paramArray[i].iParameterNumber),
				                   connection.AxisName, paramArray[i].iParameterIndex);
			}
		}

		public override void WriteGroupParameters(Collection<IPropItem> propertyList, ScriptTargetModel target)
		{
			// ExecutionMode and NumberOfParameters are unboxed directly, so they must hold values
			// of those exact kinds.
			var execMode = (MC_EXECUTION_MODE) propertyList.FirstOrDefault(x => x.Name == "ExecutionMode").GetValue();
			var numOfParams = (int) propertyList.FirstOrDefault(x => x.Name == "NumberOfParameters").GetValue();
			var groupParameters = new GroupParametersArgs[numOfParams];
			ScriptTargetModel targetModelNodeOrGroup = null;

			// Properties are numbered from 1. Entry i reads AxisNamesParameter{i},
			// ParameterNumber{i}, ParameterIndex{i} and Value{i} and is stored at index i-1.
			// Example: NumberOfParameters 2 reads the ...1 and ...2 properties into slots 0 and 1.
			for (int i = 1; i <= numOfParams; i++)
			{
				var tempParamStruct = new GroupParametersArgs();
				var axisObj = propertyList.FirstOrDefault(x => x.Name == "AxisNamesParameter" + i);

				// An invalid axis property aborts the whole batch before anything is written, as
				// does a missing parameter number.
				if (axisObj.IsValid == false)
				{
					throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
				}

				targetModelNodeOrGroup = axisObj.GetValue() as ScriptTargetModel;
				// If the axis value is not a ScriptTargetModel, usAxisRef keeps its default.
				if (targetModelNodeOrGroup != null)
				{
					tempParamStruct.usAxisRef = GetGroupOrSingleAxisInstance(targetModelNodeOrGroup).AxisReference;
				}

				var param = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber" + i && x.IsPropertyVisible);

				if (param != null && param.GetValue() != null)
				{
					tempParamStruct.iParameterNumber = Convert.ToInt32((param.GetValue() as ScriptParameterModel).ParameterNumber);
				}
				else
				{
					throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
				}
				tempParamStruct.iParameterIndex = (int)
				                                  propertyList.FirstOrDefault(x => x.Name == "ParameterIndex" + i).GetValue();
				tempParamStruct.dbValue = (double) propertyList.FirstOrDefault(x => x.Name == "Value" + i).GetValue();

				groupParameters[i - 1] = tempParamStruct;
			}

			if (target.IsGroup)
			{
				// Convert.ToByte throws OverflowException for more than 255 entries, before the
				// write is attempted.
				WriteGroupParametersBase(GetGroupAxisInstance(target.Name), groupParameters, execMode,
				                         System.Convert.ToByte(numOfParams));
			}
			else
			{
				WriteGroupParametersBase(GetSingleAxisInstance(target.Name), groupParameters, execMode,
				                         System.Convert.ToByte(numOfParams));
			}
		}

		#endregion

		#region HOME

		public void HomeDS402_(ScriptTargetModel target, float acceleration, MC_BUFFERED_MODE_ENUM bufferedMode, float distanceLimit, int homingMethod, double homePosition, uint timeLimit, float torqueLimit, float speed)
		{
			// Each homing setting is written onto the cached axis object before HomeDS402. Because
			// the same instance is reused for this name, the object still holds these values
			// afterwards.
			var axis = GetSingleAxisInstance(target.Name);
			axis.HomeAcceleration = acceleration;
			axis.HomeBufferedMode = bufferedMode;
			axis.HomeDistanceLimit = distanceLimit;
			axis.HomingMethod = homingMethod;
			axis.HomePosition = homePosition;
			axis.HomeTimeLimit = timeLimit;
			axis.HomeTorqueLimit = torqueLimit;
			axis.HomeVelocity = speed;
			axis.HomeDS402();
			log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
		}	
		
		public void HomeDS402Ex_(ScriptTargetModel target, double position, double detectionVelocityLimit, float accelearation, float velocityHigh, float velocityLow,
		float distanceLimit, float torqueLimit, MC_BUFFERED_MODE_ENUM bufferedMode, int homingMethod, uint timeLimit, uint detectionTimeLimit, byte exec)
		{
			var axis = GetSingleAxisInstance(target.Name);
			// Here the settings go in as arguments rather than through the axis properties, and
			// the final argument is null.
			axis.HomeDS402Ex(position, detectionVelocityLimit, accelearation, velocityHigh, velocityLow, distanceLimit, torqueLimit, bufferedMode, homingMethod, timeLimit, detectionTimeLimit, exec, null);
			log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
		}

		#endregion

		/// <summary>
		/// Group targets use GroupReadStatus and single targets use ReadStatus. Library exceptions
		/// propagate to the caller.
		/// </summary>
		public override uint ReadStatus(ScriptTargetModel target)
		{
			uint statusReg;
			if (target.IsGroup)
			{
				var axis = GetGroupAxisInstance(target.Name);
				statusReg = axis.GroupReadStatus();
				log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
			}
			else
			{
				var axis = GetSingleAxisInstance(target.Name);
				statusReg = axis.ReadStatus();
				log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
			}

			return statusReg;
		}

		public override double GetParameter(UInt32 parameterNumber, Int32 parameterArrIndex, ScriptTargetModel target)
		{
			
			// Sends a one-entry ReadGroupParameters request. When target is null or its name does
			// not resolve, usAxisRef keeps its default value. The result is the first element of
			// parameterValues.
			var paramArgs = new ReadGroupParametersArgs
			                	{uiParameterNumber = parameterNumber, iParameterIndex = parameterArrIndex};
			if (target != null)
			{
				var axis = GetGroupOrSingleAxisInstance(target);
				if (axis != null)
				{
					paramArgs.usAxisRef = axis.AxisReference;
				}
			}

			var parameterValues = new double[1];
			Byte mmcError = 0;
			MMCConnection.ReadGroupParameters(ConnectionHandle, new[] {paramArgs}, 1, ref parameterValues, ref mmcError);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));

			return parameterValues[0];
		}

		public override double GetGlobalParameter(UInt32 parameterNumber, Int32 parameterArrIndex, Boolean isBoolParameter)
		{
			// Bool reads return an integer that is widened to double, so both kinds come back as
			// one type.
			Double result = isBoolParameter
			                	? MMCConnection.ReadGlobalBoolParameter(ConnectionHandle, parameterNumber, parameterArrIndex, 1)
			                	: MMCConnection.ReadGlobalParameter(ConnectionHandle, parameterNumber, parameterArrIndex,
			                	                                    1);
			log.Debug(MMCConnection.GetLastCommandLog(ConnectionHandle));

			return result;
		}

		/// <summary>
		/// Gets single axis instance by axis name defined in Startup Configuration. 
		/// </summary>
		/// <param name="axisName">The name by which axis is called inside the script.</param>
		/// <returns>Returns <value>MMC Single Axis instance</value >.</returns>
		public override MMCSingleAxis GetSingleAxisInstance(string axisName)
		{
			MMCAxis axis;
			// The error object is local and discarded, so callers learn of a failure only through
			// the null return.
			GMAS_ERROR err = new GMAS_ERROR();
			if (GetSingleAxis(axisName, out axis, ref err) != COMMAND_RESULT.COMMAND_OK)
			{
				return null;
			}

			return axis as MMCSingleAxis;
		}

		/// <summary>
		/// Gets group axis instance by axis name defined in Startup Configuration.
		/// </summary>
		/// <param name="axisName">The name by which axis is called inside the script.</param>
		/// <returns>Returns <value>MMC Group Axis instance</value >.</returns>
		public override MMCGroupAxis GetGroupAxisInstance(string axisName)
		{
			MMCAxis axis;
			GMAS_ERROR err = new GMAS_ERROR();
			if (GetGroupAxis(axisName, out axis, ref err) != COMMAND_RESULT.COMMAND_OK)
			{
				return null;
			}
			return axis as MMCGroupAxis;
		}

		/// <summary>
		/// Returns group or single axis by passes scriptTargetModel_
		/// </summary>
		private MMCAxis GetGroupOrSingleAxisInstance(ScriptTargetModel scriptTargetModel)
		{
			if (scriptTargetModel == null)
			{
				return null;
			}

			// IsGroup chooses the lookup, and a null from either lookup is returned as is.
			MMCAxis axis = !scriptTargetModel.IsGroup
			               	? (MMCAxis) GetSingleAxisInstance(scriptTargetModel.Name)
			               	: (MMCAxis) GetGroupAxisInstance(scriptTargetModel.Name);

			return axis;
		}

		/// <summary>
		/// Gets a <see cref="MMCSingleAxis"/> by its reference.
		/// </summary>
		private MMCSingleAxis GetSingleAxisByRef(UInt16 axisRef)
		{
			// A reference not yet cached gets a new nameless MMCSingleAxis bound to that
			// reference, which is stored in _axisByRef only and not in _axes.
			MMCSingleAxis result;

			if (!_axisByRef.ContainsKey(axisRef))
			{
				result = new MMCSingleAxis(string.Empty, ConnectionHandle, axisRef);
				_axisByRef.Add(axisRef, result);
			}
			else
			{
				// An entry stored under this reference by GetSingleOrGroupAxis is reused. The cast
				// gives null if that entry is a group.
				result = _axisByRef[axisRef] as MMCSingleAxis;
			}

			return result;
		}

		/// <summary>
		/// Configures driver for Bulk Read communication using PIs
		/// </summary>
		/// <param name="hndl">TCPIP connection handle</param>
		/// <param name="bufferNum">ID of one of the buffers: NC_BULKREAD_CONFIG_PI_A=1, NC_BULKREAD_CONFIG_PI_B=2</param>
		/// <param name="PIToRead">Array of requested to be returned with each Bulk read operation, in the order they are to be returned.</param>
		public override void ConfigPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, PI_BULKREAD_ENTRY[] PIToRead)
		{
			// Uses the handle passed in rather than ConnectionHandle.
			MMCConnection.ConfigPIBulkRead(hndl, bufferNum, PIToRead);
			log.Debug(MMCConnection.GetLastCommandLog(hndl));
		}

		/// <summary>
		/// Performs a Bulk Read operation using PIs, having previously been configured in ConfigPIBulkRead.
		/// </summary>
		/// <param name="hndl">TCPIP connection handle</param>
		/// <param name="bufferNum">ID of one of the buffers: NC_BULKREAD_CONFIG_PI_A=1, NC_BULKREAD_CONFIG_PI_B=2</param>
		/// <param name="outBuff">Array of bytes containing the bulk read data</param>
		public override void PerformPIBulkRead(int hndl, NC_BULKREAD_CONFIG_PI_ENUM bufferNum, out byte[] outBuff)
		{
			MMCConnection.PerformPIBulkRead(hndl, bufferNum, out outBuff);
			// Logged at trace level, unlike the debug logging used by the other commands.
			log.Trace(MMCConnection.GetLastCommandLog(hndl));
		}

		/// <summary>
		/// Fast resource download: blocks until the controller has taken the whole file, with no
		/// progress callbacks (the controller stops any motion meanwhile).
		/// </summary>
		public override bool DownloadResources(string resFile, ResourcesType resourcesType)
		{
			// resourcesType is only checked against NOT_DEFINED; every other value takes the same
			// path.
			if (resourcesType == ResourcesType.NOT_DEFINED)
			{
				return false;
			}

			Error result = Error.NoError;
			// The finish callback stores the library's error and sets the event, and Wait blocks
			// the calling thread until that callback has run. If the library refuses to start,
			// false is returned at once without waiting.
			var finished = new ManualResetEventSlim(false);
			if (!MMCConnection.DownloadResouceFile(ConnectionHandle, resFile, null, null, (handle, type, error) =>
			                                       {
			                                       	result = error;
			                                       	finished.Set();
			                                       }))
			{
				return false;
			}

			finished.Wait();
			// True only when the finish callback reported Error.NoError.
			return result == Error.NoError;
		}

		/// <summary>
		/// Sends one raw CAN frame through the controller to the node that its COB id names (the
		/// low 7 bits), and keeps that node's reply for VirtualReceive.
		/// </summary>
		public override bool VirtualTransmit(can_object_data cObj, out string errorText)
		{
			errorText = string.Empty;
			// The node id is the low 7 bits of the COB id. Example: COB id 0x605 gives 0x605 &
			// 0x7F = 5, so the frame goes to the axis whose CAN id is 5.
			var nodeId = (ushort) (cObj.cob_id & 0x7F);
			var gErr = new GMAS_ERROR();
			ushort axisRef;
			CAN_RAW_REC recData = null;

			// The || short-circuits, so when the reference lookup fails no frame is sent, and gErr
			// holds the lookup's error for the message.
			if (GetAxisRefByCanID(nodeId, out axisRef, ref gErr) != COMMAND_RESULT.COMMAND_OK ||
			    SendAndReceiveCANRawData(axisRef, cObj.cob_id, (byte) cObj.length, cObj.can_data, out recData, ref gErr) != COMMAND_RESULT.COMMAND_OK)
			{
				// errorText gives the COB id as three hex digits, the node id, and gErr.errorID.
				errorText = string.Format(CultureInfo.InvariantCulture, "CAN frame 0x{0:X3} to node {1} failed (error {2})", cObj.cob_id, nodeId, gErr.errorID);
				return false;
			}

			lock (_canReplies)
			{
				// Stored per node, so a newer reply replaces one that VirtualReceive has not yet
				// taken. The reply keeps the COB id that was sent.
				_canReplies[nodeId] = new can_object_data {cob_id = cObj.cob_id, length = recData.can_data_length, can_data = recData.CanData};
			}
			return true;
		}

		/// <summary>
		/// Takes the reply that the node named by cObj's COB id sent to the last VirtualTransmit;
		/// false when there is none waiting.
		/// </summary>
		public override bool VirtualReceive(ref can_object_data cObj)
		{
			// Uses the same low-7-bit node id as VirtualTransmit, so cObj must carry a COB id
			// addressed to that node.
			var nodeId = (ushort) (cObj.cob_id & 0x7F);
			can_object_data reply;
			lock (_canReplies)
			{
				if (!_canReplies.TryGetValue(nodeId, out reply))
				{
					return false;
				}
				// Removing the reply makes it one-shot: a second receive for the same node returns
				// false until another transmit.
				_canReplies.Remove(nodeId);
			}

			// Only length and data are copied; cObj.cob_id stays as the caller set it.
			cObj.length = reply.length;
			cObj.can_data = reply.can_data;
			return true;
		}

		/// <summary>
		/// Throws exception when object is null
		/// </summary>
		/// <param name="obj">Object to check if null</param>
		private void ThrowOnNull(object obj, string errorId)
		{
			// Throws a plain Exception whose message is errorId, as with the SCRIPT_EXCEPTION_*
			// strings.
			if (obj == null)
			{
				throw new Exception(errorId);
			}
		}
	}
}
