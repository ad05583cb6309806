// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the connection calls.
// A connection opens the in-memory controller named by the stand-in setting (this machine), not
// the address the caller passes; every read answers from what was written to that controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DraleLix.GMAS.MMCLibDotNET
{
    public class MMCConnection
    {
        private static readonly Dictionary<int, MMCConnection> Connections = new Dictionary<int, MMCConnection>();
        private readonly Dictionary<Type, Delegate> _callbacks = new Dictionary<Type, Delegate>();

        private MMCConnection(int handle)
        {
            Handle = handle;
        }

        internal int Handle { get; private set; }
        public bool IsBigEndian { get { return !BitConverter.IsLittleEndian; } }
        /// <summary>True while a firmware download runs on this connection.</summary>
        public bool FWInProcess { get; private set; }
        /// <summary>True while a resource file download runs on this connection.</summary>
        public bool DlResFileInProcess { get; private set; }

        internal static ControllerMemory Ctl(int handle)
        {
            return ControllerRegistry.Get(handle);
        }

        internal T Callback<T>() where T : class
        {
            lock (_callbacks)
            {
                Delegate d;
                return _callbacks.TryGetValue(typeof(T), out d) ? d as T : null;
            }
        }

        private static void Register<T>(int handle, T callback) where T : class
        {
            var connection = GetConnection(handle);
            if (connection == null)
            {
                throw new MMCException(LibraryErrors.InvalidConnection, MMCErrors.MMC_LIBRARY_ERROR, 0, "no open connection for handle " + handle);
            }
            lock (connection._callbacks)
            {
                connection._callbacks[typeof(T)] = callback as Delegate;
            }
        }

        #region Connect and close

        private static int Open(IPAddress requested, out int handle)
        {
            handle = ControllerRegistry.Open(StandInSettings.Host);
            lock (Connections)
            {
                Connections[handle] = new MMCConnection(handle);
            }
            Ctl(handle).Log("ConnectRPC " + requested);
            return 0;
        }

        public static int ConnectRPC(IPAddress address, int port, IPAddress hostAddress, int rpcPort, AsyncReplyCallback asyncReply, uint eventMask, out int handle)
        {
            int result = Open(address, out handle);
            Register(handle, asyncReply);
            Ctl(handle).EventMask = eventMask;
            return result;
        }

        public static int ConnectRPC(IPAddress address, IPAddress hostAddress, int port, out int handle)
        {
            return Open(address, out handle);
        }

        public static MMCProfilerSimulator ConnectProfilerSimulator(out int handle, bool showWindow)
        {
            handle = ControllerRegistry.OpenSimulator();
            lock (Connections)
            {
                Connections[handle] = new MMCConnection(handle);
            }
            return new MMCProfilerSimulator(handle);
        }

        public static void CloseConnection(int handle)
        {
            lock (Connections)
            {
                Connections.Remove(handle);
            }
            ControllerRegistry.Close(handle);
        }

        public static MMCConnection GetConnection(int handle)
        {
            lock (Connections)
            {
                MMCConnection connection;
                return Connections.TryGetValue(handle, out connection) ? connection : null;
            }
        }

        public static bool IsOnline(int handle)
        {
            return ControllerRegistry.IsOpen(handle);
        }

        public static bool PingHost(int handle)
        {
            return ControllerRegistry.IsOpen(handle);
        }

        /// <summary>The stand-in controller keeps host byte order.</summary>
        public static bool IsLittleEndianConnetion(int handle)
        {
            Ctl(handle);
            return BitConverter.IsLittleEndian;
        }

        public static bool IsBigEndianConnetion(int handle)
        {
            return !IsLittleEndianConnetion(handle);
        }

        public static string GetLastCommandLog(int handle)
        {
            return ControllerRegistry.IsOpen(handle) ? Ctl(handle).LastCommand : string.Empty;
        }

        public static string GetLastTftpError(int handle)
        {
            return ControllerRegistry.IsOpen(handle) ? Ctl(handle).LastTftpError : string.Empty;
        }

        public static bool SetEventMask(int handle, uint mask)
        {
            Ctl(handle).EventMask = mask;
            return true;
        }

        #endregion

        #region Callbacks

        public static void RegisterCommunicationFailCallback(int handle, CommunicationFailCallback callback) { Register(handle, callback); }
        public static void RegisterErrorStateCallback(int handle, ErrorStateCallback callback) { Register(handle, callback); }
        public static void RegisterUDPDataErrorCallback(int handle, UDPDataErrorCallback callback) { Register(handle, callback); }
        public static void RegisterGlobalAsyncReplayCallback(int handle, GlobalAsyncReplyCallback callback) { Register(handle, callback); }
        public static void RegisterEndMotionEventCallback(int handle, EndMotionCallback callback) { Register(handle, callback); }
        public static void RegisterEndHomingEventCallback(int handle, EndHomingCallback callback) { Register(handle, callback); }
        public static void RegisterHBeatEventCallback(int handle, HBeatCallback callback) { Register(handle, callback); }
        public static void RegisterPdoRcvEventCallback(int handle, PdoReceiveCallback callback) { Register(handle, callback); }
        public static void RegisterEmergencyEventCallback(int handle, EmergencyCallback callback) { Register(handle, callback); }
        public static void RegisterTouchProbeEndCallback(int handle, TouchProbeEndCallback callback) { Register(handle, callback); }
        public static void RegisterModbusWriteCallback(int handle, ModbusWriteCallback callback) { Register(handle, callback); }
        public static void RegisterUserProgramCallback(int handle, UserProgramCallback callback) { Register(handle, callback); }
        public static void RegisterTableUnderflowCallback(int handle, TableUnderflowCallback callback) { Register(handle, callback); }
        public static void RegisterPolicyEndedCallback(int handle, PolicyEndedCallback callback) { Register(handle, callback); }
        public static void RegisterStopOnLimitCallback(int handle, StopOnLimitCallback callback) { Register(handle, callback); }
        public static void RegisterNodeConnectedCallback(int handle, NodeConnectedCallback callback) { Register(handle, callback); }
        public static void RegisterNodeInitFinishedCallback(int handle, NodeInitFinishedCallback callback) { Register(handle, callback); }
        public static void RegisterFBNotificationCallback(int handle, FBNotificationCallback callback) { Register(handle, callback); }

        /// <summary>The controller sends an event only while its bit (the event's function id) is set in the connection's event mask.</summary>
        private static bool Masked(int handle, MC_FUNC_IDS eventId)
        {
            return (Ctl(handle).EventMask & (1u << (int)eventId)) == 0;
        }

        /// <summary>Tells the registered end-of-motion listener of a connection that an axis stopped.</summary>
        internal static void RaiseEndMotion(int handle, ushort axisRef)
        {
            var connection = GetConnection(handle);
            var callback = connection == null || Masked(handle, MC_FUNC_IDS.MC_MOTION_ENDED_FUNC_ID) ? null : connection.Callback<EndMotionCallback>();
            if (callback != null)
            {
                callback(axisRef, true);
            }
        }

        internal static void RaiseEndHoming(int handle, ushort axisRef)
        {
            var connection = GetConnection(handle);
            var callback = connection == null || Masked(handle, MC_FUNC_IDS.MC_HOME_ENDED_FUNC_ID) ? null : connection.Callback<EndHomingCallback>();
            if (callback != null)
            {
                callback(axisRef, 0);
            }
        }

        #endregion

        #region Global parameters

        private static long Key(uint number, int index)
        {
            return AxisRecord.Key(number, Math.Max(index, 0));
        }

        public static double ReadGlobalParameter(int handle, uint parameterNumber, int index, byte enable)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                double value;
                c.Log("ReadGlobalParameter " + parameterNumber + "[" + index + "]");
                return c.GlobalParameters.TryGetValue(Key(parameterNumber, index), out value) ? value : 0;
            }
        }

        public static double ReadGlobalParameter(int handle, MMC_PARAMETER_LIST_ENUM parameter, int index, byte enable)
        {
            return ReadGlobalParameter(handle, (uint)parameter, index, enable);
        }

        public static uint ReadGlobalBoolParameter(int handle, uint parameterNumber, int index, byte enable)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                uint value;
                c.Log("ReadGlobalBoolParameter " + parameterNumber + "[" + index + "]");
                return c.GlobalBoolParameters.TryGetValue(Key(parameterNumber, index), out value) ? value : 0;
            }
        }

        public static uint ReadGlobalBoolParameter(int handle, MMC_BOOLEAN_PARAMETER_LIST_ENUM parameter, int index, byte enable)
        {
            return ReadGlobalBoolParameter(handle, (uint)parameter, index, enable);
        }

        /// <summary>The controller's code for a parameter value out of the limits its personality gives.</summary>
        private const MMCErrors ValueOutOfRange = (MMCErrors)(-4);

        /// <summary>A global parameter that its personality lists takes only a value within the limits it gives.</summary>
        private static void CheckGlobalValue(ControllerMemory c, uint parameterNumber, double value)
        {
            var parameter = c.PersonalityParameters.FirstOrDefault(p => ((string)p.Attribute("Scope") ?? "Global").Contains("Global") && (uint?)p.Attribute("Number") == parameterNumber);
            if (parameter != null && (value < ((double?)parameter.Attribute("Min") ?? double.MinValue) || value > ((double?)parameter.Attribute("Max") ?? double.MaxValue)))
            {
                throw new MMCException(LibraryErrors.Errors_OK, ValueOutOfRange, 1, "value " + value + " out of the range of global parameter " + parameterNumber);
            }
        }

        public static void WriteGlobalParameter(int handle, double value, uint parameterNumber, int index, byte enable)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                CheckGlobalValue(c, parameterNumber, value);
                c.GlobalParameters[Key(parameterNumber, index)] = value;
                c.Log("WriteGlobalParameter " + parameterNumber + "[" + index + "] = " + value);
            }
        }

        public static void WriteGlobalParameter(int handle, double value, MMC_PARAMETER_LIST_ENUM parameter, int index, byte enable)
        {
            WriteGlobalParameter(handle, value, (uint)parameter, index, enable);
        }

        public static void WriteGlobalBoolParameter(int handle, uint value, uint parameterNumber, int index, byte enable)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                CheckGlobalValue(c, parameterNumber, value);
                c.GlobalBoolParameters[Key(parameterNumber, index)] = value;
                c.Log("WriteGlobalBoolParameter " + parameterNumber + "[" + index + "] = " + value);
            }
        }

        public static void WriteGlobalBoolParameter(int handle, uint value, MMC_BOOLEAN_PARAMETER_LIST_ENUM parameter, int index, byte enable)
        {
            WriteGlobalBoolParameter(handle, value, (uint)parameter, index, enable);
        }

        public static void SetDefaultParametersGlobal(int handle)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                c.GlobalParameters.Clear();
                c.GlobalBoolParameters.Clear();
                // Its connection type (EtherCAT) is its hardware's, which no reset changes.
                c.GlobalBoolParameters[Key((uint)MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_CONNECTION_TYPE_PARAM, 0)] = 1;
                c.SetDefaults("Global", (key, value) => c.GlobalParameters[key] = value, (key, value) => c.GlobalBoolParameters[key] = (uint)value);
                c.Log("SetDefaultParametersGlobal");
            }
        }

        /// <summary>Reads axis parameters; failed entries are counted in numFailed and read as 0.</summary>
        public static void ReadGroupParameters(int handle, ReadGroupParametersArgs[] parameters, byte count, ref double[] values, ref byte numFailed)
        {
            var c = Ctl(handle);
            numFailed = 0;
            if (values == null || values.Length < count)
            {
                values = new double[count];
            }
            for (int i = 0; i < count && i < parameters.Length; i++)
            {
                AxisRecord axis;
                lock (c.Sync)
                {
                    c.AxesByRef.TryGetValue(parameters[i].usAxisRef, out axis);
                }
                if (axis == null)
                {
                    numFailed++;
                    values[i] = 0;
                    continue;
                }
                values[i] = MMCAxis.ReadParameter(axis, parameters[i].uiParameterNumber, parameters[i].iParameterIndex);
            }
            c.Log("ReadGroupParameters " + count);
        }

        public static void LoadParams(int handle)
        {
            var c = Ctl(handle);
            c.Log("LoadParams");
            c.LoadFromFlash();
        }

        public static void SaveParams(int handle)
        {
            var c = Ctl(handle);
            c.Log("SaveParams");
            c.SaveToFlash();
        }

        #endregion

        #region ControllerMemory state

        public static void GetVersion(int handle, out uint hardwareVersion, out string version)
        {
            var c = Ctl(handle);
            hardwareVersion = c.HardwareVersion;
            version = c.Version;
        }

        /// <summary>
        /// The extended version: its version's four digits with its extension, then its build date
        /// and time.
        /// </summary>
        public static void GetVersionEx(int handle, out string version)
        {
            var c = Ctl(handle);
            version = string.Format("version: {0}{1}, creation date: {2}, creation time: {3}, built for the stand-in",
                c.Version.Replace(".", string.Empty), c.VersionExtension, c.BuildDate, c.BuildTime);
        }

        public static void GetAxisReferenceByCanID(int handle, byte canId, out ushort reference)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                // In the stand-in the CAN id of a node is its axis reference.
                if (!c.AxesByRef.ContainsKey(canId))
                {
                    throw new MMCException(LibraryErrors.AxisReferenceIsInvalid, MMCErrors.MMC_LIBRARY_ERROR, 0, "no node with CAN id " + canId);
                }
                reference = canId;
            }
        }

        public static void EnableConfigMode(int handle) { Ctl(handle).ConfigMode = true; }
        public static void DisableConfigMode(int handle) { Ctl(handle).ConfigMode = false; }

        public static void IsEthercatConfigMode(int handle, out byte enabled)
        {
            enabled = (byte)(Ctl(handle).ConfigMode ? 1 : 0);
        }

        /// <summary>Operation mode: 1 pre-operational, 2 operational.</summary>
        public static void EnablePreOPMode(int handle) { Ctl(handle).OperationMode = 1; }
        public static void EnableOPMode(int handle) { Ctl(handle).OperationMode = 0; }

        public static void GetOperationMode(int handle, out byte mode)
        {
            mode = Ctl(handle).OperationMode;
        }

        public static void ResetControl(int handle)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                foreach (var axis in c.AxesByRef.Values)
                {
                    axis.PoweredOn = false;
                    axis.ActualVelocity = 0;
                }
                // A restart: it comes back into operation with its EtherCAT network, out of configuration mode,
                // without its fatal error, and drops its connections.
                c.OperationMode = 0;
                c.ConfigMode = false;
                c.ClearFatalError();
                c.Log("ResetControl");
            }
            ControllerRegistry.Drop(c);
        }

        public static void ResetSystemErrors(int handle)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                c.ErrorLog.Clear();
                c.ClearFatalError();
                foreach (var axis in c.AxesByRef.Values)
                {
                    axis.Faulted = false;
                    axis.ErrorId = 0;
                }
            }
        }

        public static void ResetFBList(int handle, ushort axisRef)
        {
            Ctl(handle).Log("ResetFBList " + axisRef);
        }

        /// <summary>Problem bits of the last firmware download: none once it is through, the TFTP bit while it runs.</summary>
        public static void ReadDownloadVersionStatus(int handle, out uint status)
        {
            var connection = GetConnection(handle);
            status = connection != null && connection.FWInProcess ? 1u << ((int)DOWNLOAD_VERSION_STATUS_CODE.STATUS_FLAG_TFTP - 1) : 0u;
        }

        #endregion

        #region Recording

        /// <summary>Records on the controller's clock (a 1 ms cycle times the gap): at each tick the value every signal's parameter has then.</summary>
        public static void BeginRecording(int handle, uint gap, uint length, uint signalMask, uint[] parameters, uint[] signals)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                c.RecordingGap = Math.Max(gap, 1);
                c.RecordingLength = length;
                c.RecordingSignals = signals ?? new uint[0];
                c.RecordedData = new int[0];
                c.Recording = true;
                int run = ++c.RecordingRun;
                var samples = new List<int>();
                new Recording.RecorderClock(1e-3 * c.RecordingGap, () => RecordingTick(c, run, samples));
            }
        }

        public static void BeginRecordingEx(int handle, uint gap, uint length, uint signalMask, uint[] parameters, uint[] signals)
        {
            BeginRecording(handle, gap, length, signalMask, parameters, signals);
        }

        /// <summary>One sample of each signal (axis reference in the high half, parameter number in the low half), interleaved.</summary>
        private static bool RecordingTick(ControllerMemory c, int run, List<int> samples)
        {
            lock (c.Sync)
            {
                if (run != c.RecordingRun || !c.Recording)
                {
                    return false;
                }
                foreach (var signal in c.RecordingSignals)
                {
                    AxisRecord axis;
                    c.AxesByRef.TryGetValue((ushort)(signal >> 16), out axis);
                    samples.Add(axis == null ? 0 : (int)Math.Round(MMCAxis.ReadParameter(axis, signal & 0xFFFF, 0)));
                }
                c.RecordedData = samples.ToArray();
                if (samples.Count >= c.RecordingSignals.Length * (long)c.RecordingLength)
                {
                    c.Recording = false;
                    return false;
                }
                return true;
            }
        }

        public static void GetRecordingStatus(int handle, out uint status, out uint srStatus)
        {
            var c = Ctl(handle);
            status = (uint)(c.Recording ? 1 : 0);
            srStatus = (uint)c.RecordedData.Length;
        }

        public static void GetRecordingDataHeader(int handle, out UploadRecorderHeaderParam header)
        {
            var c = Ctl(handle);
            header = new UploadRecorderHeaderParam();
        }

        public static void GetRecordingData(int handle, uint from, uint to, uint bufferIndex, out int[] data)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                int start = (int)Math.Min(from, (uint)c.RecordedData.Length);
                int end = (int)Math.Min(to, (uint)c.RecordedData.Length);
                data = c.RecordedData.Skip(start).Take(Math.Max(0, end - start)).ToArray();
            }
        }

        #endregion

        #region Bulk read of process image variables

        public static void ConfigPIBulkRead(int handle, NC_BULKREAD_CONFIG_PI_ENUM buffer, PI_BULKREAD_ENTRY[] entries)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                c.PIBulkReads[buffer] = entries ?? new PI_BULKREAD_ENTRY[0];
            }
        }

        /// <summary>Each configured variable reads as 4 bytes, from the axis' stored process image.</summary>
        public static void PerformPIBulkRead(int handle, NC_BULKREAD_CONFIG_PI_ENUM buffer, out byte[] data)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                PI_BULKREAD_ENTRY[] entries;
                if (!c.PIBulkReads.TryGetValue(buffer, out entries))
                {
                    throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "bulk read buffer not configured");
                }
                var result = new List<byte>();
                foreach (var entry in entries)
                {
                    uint value;
                    c.ProcessImage.TryGetValue(((long)entry.usAxisRef << 32) | entry.usIndex, out value);
                    result.AddRange(BitConverter.GetBytes(value));
                }
                data = result.ToArray();
            }
        }

        #endregion

        #region Files

        private static bool Transfer(int handle, LoadType type, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress,
            GMASFinishOperationCallback onFinish, Func<ControllerMemory, Error> work, bool firmware = false, bool resource = false)
        {
            if (!ControllerRegistry.IsOpen(handle))
            {
                return false;
            }
            var c = Ctl(handle);
            var connection = GetConnection(handle);
            if (connection != null)
            {
                connection.FWInProcess = firmware;
                connection.DlResFileInProcess = resource;
            }
            Task.Run(() =>
            {
                Error error;
                if (onStart != null) onStart(handle, type);
                try
                {
                    lock (c.Sync)
                    {
                        error = work(c);
                    }
                }
                catch (IOException ex)
                {
                    c.LastTftpError = ex.Message;
                    error = Error.SYSTEM_ErrorWritingToFile;
                }
                catch (UnauthorizedAccessException ex)
                {
                    c.LastTftpError = ex.Message;
                    error = Error.SYSTEM_ErrorWritingToFile;
                }
                if (onProgress != null) onProgress(handle, type, 100, Stage.Finish);
                if (connection != null)
                {
                    connection.FWInProcess = false;
                    connection.DlResFileInProcess = false;
                }
                if (onFinish != null) onFinish(handle, type, error);
            });
            return true;
        }

        private static Error Store(ControllerMemory c, string kind, string localFile)
        {
            if (!File.Exists(localFile))
            {
                c.LastTftpError = "file not found: " + localFile;
                return Error.FileNotFound;
            }
            c.Files[kind + "/" + Path.GetFileName(localFile)] = File.ReadAllBytes(localFile);
            c.FileTimes[kind + "/" + Path.GetFileName(localFile)] = DateTime.Now;
            c.Files[kind] = File.ReadAllBytes(localFile);
            return Error.NoError;
        }

        private static Error Fetch(ControllerMemory c, string key, string localFolder, string localName)
        {
            byte[] content;
            if (!c.Files.TryGetValue(key, out content))
            {
                c.LastTftpError = "no such file on the controller: " + key;
                return Error.FileNotFound;
            }
            if (!string.IsNullOrEmpty(localFolder))
            {
                Directory.CreateDirectory(localFolder);
            }
            File.WriteAllBytes(Path.Combine(localFolder ?? string.Empty, localName), content);
            return Error.NoError;
        }

        public static bool DownloadFirmwareFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.FIRMWARE, onStart, onProgress, onFinish, c => Store(c, "firmware", file), firmware: true);
        }

        public static bool DownloadUserFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.USER_FILE, onStart, onProgress, onFinish, c => Store(c, "user", file));
        }

        public static bool DownloadUserFiles(int handle, string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.USER_FILE, onStart, onProgress, onFinish, c =>
            {
                foreach (var name in files.Keys)
                {
                    var error = Store(c, "user", Path.Combine(folder, name));
                    if (error != Error.NoError) return error;
                }
                return Error.NoError;
            });
        }

        public static bool DownloadResouceFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.RESOURCE, onStart, onProgress, onFinish, c => Store(c, "resource", file), resource: true);
        }

        public static bool DownloadResouceAndConfigFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.CONFIGURATION, onStart, onProgress, onFinish, c => Store(c, "resource", file), resource: true);
        }

        public static bool DownloadParametersFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.PARAMETERS, onStart, onProgress, onFinish, c => Store(c, "parameters", file));
        }

        public static bool DownloadECATConfigFile(int handle, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.ECAT_CONFIG, onStart, onProgress, onFinish, c => Store(c, "ecat", file));
        }

        public static bool DownloadFOEFile(int handle, string file, byte nodeCount, ushort[] nodes, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress,
            GMASFinishOperationCallback onFinish, GetFOEStatus onFoeStatus, LoadType type)
        {
            return Transfer(handle, type, onStart, onProgress, onFinish, c =>
            {
                var error = Store(c, "foe", file);
                if (error == Error.NoError)
                {
                    TakePal(c, file, nodeCount, nodes);
                }
                if (error == Error.NoError && onFoeStatus != null)
                {
                    // One report when the transfer is through: every node done (what is left
                    // counts down to 0), no node error.
                    var status = new FOEStatus { ucProgress = 0, ucNumOfSlaves = nodeCount };
                    for (int i = 0; i < nodeCount && nodes != null && i < nodes.Length; i++)
                    {
                        status.pstSlavesErrorID[i].usSlaveID = nodes[i];
                    }
                    onFoeStatus(ref status);
                }
                return error;
            });
        }

        /// <summary>
        /// A PAL file (its line naming FoEPalDownload__CommServer tells its version, the five
        /// characters after "PAL Ver") becomes each node's PAL: its VP command answers that version.
        /// Slave n is the n-th single axis by reference, as the network statistics number them.
        /// </summary>
        private static void TakePal(ControllerMemory c, string file, byte nodeCount, ushort[] nodes)
        {
            var line = File.ReadLines(file).LastOrDefault(l => l.Contains("FoEPalDownload__CommServer"));
            int at = line == null ? -1 : line.IndexOf("PAL Ver", StringComparison.Ordinal);
            double version;
            if (at < 0 || line.Length < at + 12 || !double.TryParse(line.Substring(at + 7, 5).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out version))
            {
                return;
            }
            var slaves = c.AxesByRef.Values.Where(a => !a.IsGroup).OrderBy(a => a.Reference).ToList();
            for (int i = 0; i < nodeCount && nodes != null && i < nodes.Length; i++)
            {
                if (nodes[i] < slaves.Count)
                {
                    c.DriveCommands[slaves[nodes[i]].Reference + ":VP"] = version;
                }
            }
        }

        public static bool UploadResourceFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.RESOURCE, onStart, onProgress, onFinish, c => Fetch(c, "resource", folder, file));
        }

        public static bool UploadPersonalityFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.PERSONALITY, onStart, onProgress, onFinish, c => Fetch(c, "personality", folder, file));
        }

        public static bool UploadECATConfigFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.ECAT_CONFIG, onStart, onProgress, onFinish, c => Fetch(c, "ecat", folder, file));
        }

        public static bool UploadParametersFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.PARAMETERS, onStart, onProgress, onFinish, c => Fetch(c, "parameters", folder, file));
        }

        public static bool UploadParametersSnapshotFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.PARAMETERS_SNAPSHOT, onStart, onProgress, onFinish, c =>
            {
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                Snapshot(c, handle).Save(Path.Combine(folder ?? string.Empty, file));
                return Error.NoError;
            });
        }

        /// <summary>
        /// The parameter snapshot: the global and axis parameters its personality lists, each with
        /// its current value, in the form of the program's parameter files. Under root, a
        /// FILE_DESCRIPTION whose version is its version's four digits with its extension and build
        /// date, and an MMC_PARAMETERS_FILE of RESOURCES (the global ones of type MMC, each axis one
        /// of type 4), each holding MMC_PARAMETERS/REG_PARAMETERS with an element a parameter and
        /// its value in VAL. A parameter of ValueType 0 is a whole number (of the boolean lists).
        /// </summary>
        private static XDocument Snapshot(ControllerMemory c, int handle)
        {
            var parameters = c.PersonalityParameters.ToList();
            var file = new XElement("MMC_PARAMETERS_FILE", Resources("Global", "MMC", parameters, "Global",
                (number, whole) => whole ? (c.GlobalBoolParameters.TryGetValue(Key(number, 0), out var flag) ? flag : 0)
                    : (c.GlobalParameters.TryGetValue(Key(number, 0), out var value) ? value : 0)));
            foreach (var axis in c.AxesByName.Values.Where(a => !a.IsGroup))
            {
                file.Add(Resources(axis.Name, "4", parameters, "Axis",
                    (number, whole) => whole ? new MMCSingleAxis(axis.Name, handle).GetBoolParameter(number) : MMCAxis.ReadParameter(axis, number, 0)));
            }
            var description = new XElement("FILE_DESCRIPTION", new XAttribute("name", "parameters"),
                new XAttribute("version", c.Version.Replace(".", string.Empty) + c.VersionExtension + " " + c.BuildDate));
            return new XDocument(new XElement("root", description, file));
        }

        private static XElement Resources(string name, string type, List<XElement> parameters, string scope, Func<uint, bool, double> read)
        {
            var values = new XElement("REG_PARAMETERS");
            foreach (var parameter in parameters.Where(p => ((string)p.Attribute("Scope") ?? "Global").Contains(scope)))
            {
                double value = read((uint?)parameter.Attribute("Number") ?? 0, (string)parameter.Attribute("ValueType") == "0");
                values.Add(new XElement((string)parameter.Attribute("Name"), new XAttribute("VAL", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
            }
            return new XElement("RESOURCES", new XAttribute("NAME", name), new XAttribute("TYPE", type),
                new XElement("MMC_PARAMETERS", values, new XElement("ARR_PARAMETERS")));
        }

        public static bool UploadUserFile(int handle, string folder, string file, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.USER_FILE, onStart, onProgress, onFinish, c => Fetch(c, "user/" + file, folder, file));
        }

        public static bool UploadUserFiles(int handle, string folder, UserFileTransferDictionary files, GMASStartOperationCallback onStart, GMASProgressOperationCallback onProgress, GMASFinishOperationCallback onFinish)
        {
            return Transfer(handle, LoadType.USER_FILE, onStart, onProgress, onFinish, c =>
            {
                foreach (var name in files.Keys)
                {
                    var error = Fetch(c, "user/" + name, folder, name);
                    if (error != Error.NoError) return error;
                }
                return Error.NoError;
            });
        }

        #endregion

        #region Motion tables

        /// <summary>Loads a table of points from a text file (numbers separated by white space or commas, one point a line).</summary>
        public static uint LoadTableFromFile(int handle, float[] points, NC_TRANSITION_MODE_ENUM mode, MC_BUFFERED_MODE_ENUM bufferMode,
            NC_MOTION_TABLE_TYPE_ENUM tableType, MC_COORD_SYSTEM_ENUM coordSystem, ushort axisRef, string path)
        {
            var c = Ctl(handle);
            if (!File.Exists(path))
            {
                throw new MMCException(LibraryErrors.InvalidPathToTable, MMCErrors.MMC_LIBRARY_ERROR, 0, "table file not found: " + path);
            }
            var rows = TableText.Parse(File.ReadAllText(path));
            lock (c.Sync)
            {
                uint tableHandle = c.NewTableHandle();
                c.Tables[tableHandle] = rows;
                c.Log("LoadTableFromFile " + path);
                return tableHandle;
            }
        }

        public static void UnloadTable(int handle, uint tableHandle)
        {
            var c = Ctl(handle);
            lock (c.Sync)
            {
                if (!c.Tables.Remove(tableHandle))
                {
                    throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "no table " + tableHandle);
                }
            }
        }

        #endregion
    }

    public static class MMCConnectionExtensions
    {
        /// <summary>The last command the controller of this connection handle ran, as text.</summary>
        public static string GetLastCommandLog(this int connectionHandle)
        {
            return MMCConnection.GetLastCommandLog(connectionHandle);
        }
    }
}
