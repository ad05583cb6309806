// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the smaller service
// objects made on a connection handle (bulk reads, host command line, network, error correction
// and cam tables, IEC runtime, user programs), each working on the in-memory controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>Reads chosen parameters of many nodes in one exchange.</summary>
    public class MMCBulkRead
    {
        private readonly int _handle;
        private uint[] _parameters = new uint[0];
        private ushort[] _nodes = new ushort[0];
        private bool _preset5;
        private bool _configured;
        private MMCException _lastException;

        public MMCBulkRead(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
            ReadResult = new uint[0];
            FloatFactor = new float[0];
            Preset_5 = new NC_BULKREAD_PRESET_5[0];
        }

        public uint[] ReadResult { get; private set; }
        /// <summary>Scale of each value read; the stand-in reads values unscaled (factor 1).</summary>
        public float[] FloatFactor { get; private set; }
        public NC_BULKREAD_PRESET_5[] Preset_5 { get; private set; }
        public int nodeNum { get { return _nodes.Length; } }

        public bool Init(uint[] parameters, NC_BULKREAD_CONFIG_ENUM buffer, ushort[] nodes, ushort nodeCount)
        {
            _parameters = parameters ?? new uint[0];
            _nodes = (nodes ?? new ushort[0]).Take(nodeCount).ToArray();
            _preset5 = false;
            _configured = false;
            return true;
        }

        public bool Init(NC_BULKREAD_PRESET_ENUM preset, NC_BULKREAD_CONFIG_ENUM buffer, ushort[] nodes, ushort nodeCount)
        {
            _parameters = new uint[0];
            _nodes = (nodes ?? new ushort[0]).Take(nodeCount).ToArray();
            _preset5 = true;
            _configured = false;
            return true;
        }

        public bool Config()
        {
            if (!ControllerRegistry.IsOpen(_handle))
            {
                _lastException = new MMCException(LibraryErrors.InvalidConnection, MMCErrors.MMC_LIBRARY_ERROR, 0, "connection closed");
                return false;
            }
            _configured = true;
            return true;
        }

        public MMCException GetException()
        {
            return _lastException;
        }

        public bool Perform()
        {
            if (!_configured || !ControllerRegistry.IsOpen(_handle))
            {
                _lastException = new MMCException(LibraryErrors.InvalidConnection, MMCErrors.MMC_LIBRARY_ERROR, 0,
                    _configured ? "connection closed" : "bulk read not configured");
                return false;
            }
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                var axes = _nodes.Select(memory.GetAxis).ToArray();
                if (_preset5)
                {
                    Preset_5 = axes.Select(a => new NC_BULKREAD_PRESET_5(a)).ToArray();
                    FloatFactor = Enumerable.Repeat(1f, axes.Length * NC_BULKREAD_PRESET_5.DataSize).ToArray();
                }
                else
                {
                    var result = new List<uint>();
                    foreach (var axis in axes)
                    {
                        for (int i = 0; i < _parameters.Length; i++)
                        {
                            result.Add(BulkValues.Read(axis, _parameters[i], i > 0 ? _parameters[i - 1] : (uint?)null));
                        }
                    }
                    ReadResult = result.ToArray();
                    FloatFactor = Enumerable.Repeat(1f, Math.Max(result.Count, axes.Length * NC_BULKREAD_CUSTOM_MOTION_PRESET.DataSizeWithoutUserUnits)).ToArray();
                }
            }
            return true;
        }
    }

    /// <summary>How bulk read parameters are answered from an axis kept by the controller.</summary>
    internal static class BulkValues
    {
        public static double Quantity(AxisRecord axis, string name)
        {
            double value;
            return TryQuantity(axis, name, out value) ? value : 0;
        }

        /// <summary>False when the name names none of the quantities the in-memory axis keeps.</summary>
        public static bool TryQuantity(AxisRecord axis, string name, out double value)
        {
            string n = name.ToUpperInvariant();
            value = 0;
            if (n.Contains("FACTORINDEX")) return true;
            if (n.Contains("ACTPOS") || n.Contains("ACTUALPOSITION") || n.Contains("ACT_POSITION") || n.Contains("POSITION_FEEDBACK") || n.EndsWith("_PFB")) value = axis.ActualPosition;
            else if (n.Contains("COMMANDEDPOS") || n.Contains("POSITIONCOMMAND") || n.Contains("DES_POSITION") || n.Contains("TARGETPOSITION") || n.Contains("TARGET_POSITION") || n.Contains("POSITIONDEMAND")) value = axis.TargetPosition;
            else if (n.Contains("ACTVEL") || n.Contains("ACTUALVELOCITY") || n.Contains("ACT_VELOCITY") || n.Contains("VELOCITY_FEEDBACK") || n.EndsWith("_VFB") || n.Contains("SPEEDFEEDBACK")) value = axis.ActualVelocity;
            else if (n.Contains("VELOCITYCOMMAND") || n.Contains("DES_VELOCITY") || n.Contains("TARGETVELOCITY") || n.Contains("TARGET_VELOCITY") || n.Contains("VELOCITYDEMAND")) value = axis.TargetVelocity;
            else if (n.Contains("TORQUE") || n.Contains("ACTIVECURRENT") || n.Contains("ACTIVE_I") || n.Contains("IRFEEDBACK")) value = axis.ActualTorque;
            else if (n.Contains("OPMODE")) value = (int)axis.OpMode;
            else if (n.Contains("OUTPUT") || n.Contains("DIGITALOUT")) value = axis.DigitalOutputs;
            else if (n.Contains("ERROR") || n.Contains("EMCY")) value = axis.ErrorId;
            else if (n.Contains("STATUS")) value = axis.StatusRegister;
            else return false;
            return true;
        }

        public static uint Read(AxisRecord axis, uint parameter, uint? previous)
        {
            string name = Enum.GetName(typeof(NC_PARAM_NAMES_ENUM), (int)parameter) ?? string.Empty;
            string previousName = previous.HasValue ? Enum.GetName(typeof(NC_PARAM_NAMES_ENUM), (int)previous.Value) : null;
            if (name.EndsWith("_L"))
            {
                // Low half of a double; the high half follows as the same name without "_L".
                return (uint)(BitConverter.DoubleToInt64Bits(Quantity(axis, name.Substring(0, name.Length - 2))) & 0xFFFFFFFF);
            }
            if (previousName == name + "_L")
            {
                return (uint)((ulong)BitConverter.DoubleToInt64Bits(Quantity(axis, name)) >> 32);
            }
            return unchecked((uint)(int)Math.Round(Quantity(axis, name)));
        }
    }

    /// <summary>The controller's command line for host programs (Modbus server among others).</summary>
    public class MMCHostComm
    {
        private readonly int _handle;

        public MMCHostComm(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
        }

        public bool GMASModbusServerIsRunning()
        {
            return MMCConnection.Ctl(_handle).ModbusServerRunning;
        }

        public void GMASStartModbusServer(ushort slaveId)
        {
            MMCConnection.Ctl(_handle).ModbusServerRunning = true;
        }

        public void GMASStopModbusServer()
        {
            MMCConnection.Ctl(_handle).ModbusServerRunning = false;
        }
    }

    /// <summary>The fieldbus network behind the controller.</summary>
    public class MMCNetwork
    {
        /// <summary>Highest CAN id; EtherCAT slaves are numbered after it.</summary>
        public const int CAN_ID_MAX = 127;

        private int _handle;

        public MMCNetwork(int connectionHandle)
        {
            _handle = connectionHandle;
        }

        public void SetHandle(int connectionHandle)
        {
            _handle = connectionHandle;
        }

        /// <summary>Network statistics of the given slaves, from the nodes the controller knows.</summary>
        public int GetNetworkInfoEx(ushort[] slaves, byte count, ref MMCComStatisticsEx statistics)
        {
            if (!ControllerRegistry.IsOpen(_handle))
            {
                // A failed read reports its error in the result, where the callers look for it.
                if (statistics != null) statistics.usErrorID = (short)MMCErrors.MMC_LIBRARY_ERROR;
                return -1;
            }
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                statistics = MMCComStatisticsEx.From(memory, slaves, count);
            }
            return 0;
        }

        public int GetNetworkInfo(ref MmcNetworkInfo info)
        {
            if (!ControllerRegistry.IsOpen(_handle)) return -1;
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                info = MmcNetworkInfo.From(memory);
            }
            return 0;
        }

        public int GetCommDiagnostics(ref MmcCommdiagnostics diagnostics)
        {
            if (!ControllerRegistry.IsOpen(_handle))
            {
                if (diagnostics != null) diagnostics.usErrorID = (short)MMCErrors.MMC_LIBRARY_ERROR;
                return -1;
            }
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                diagnostics = MmcCommdiagnostics.From(memory);
            }
            return 0;
        }

        public int ResetCommStatistics(ref MmcResetNetworkStatistic parameters)
        {
            return ControllerRegistry.IsOpen(_handle) ? 0 : -1;
        }

        public int ResetCommDiagnostics(ref MmcResetNetworkDiagnostic parameters)
        {
            return ControllerRegistry.IsOpen(_handle) ? 0 : -1;
        }
    }

    /// <summary>An error correction table read from a file, before it goes to the controller.</summary>
    public class ErrorCorrTable
    {
        public NC_ERROR_TABLE_NUMBER TableNumber { get; private set; }
        public double MaxCorrectionDelta { get; private set; }
        public string FileName { get; private set; }
        internal List<double[]> Rows { get; private set; }

        public static ErrorCorrTable CreateErrorCorrTable(double maxCorrectionDelta, NC_ERROR_TABLE_NUMBER tableNumber, string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new MMCException(LibraryErrors.InvalidPathToTable, MMCErrors.MMC_LIBRARY_ERROR, 0, "error correction table file not found: " + path);
            }
            return new ErrorCorrTable
            {
                TableNumber = tableNumber,
                MaxCorrectionDelta = maxCorrectionDelta,
                FileName = Path.GetFileName(path),
                Rows = TableText.Parse(File.ReadAllText(path)),
            };
        }
    }

    public class MMCErrorCorr
    {
        private readonly int _handle;

        public MMCErrorCorr(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
        }

        private ControllerMemory Memory { get { return MMCConnection.Ctl(_handle); } }

        public void LoadErrorCorrTable(ErrorCorrTable table)
        {
            lock (Memory.Sync)
            {
                Memory.ErrorTables[table.TableNumber] = table;
                Memory.Log("LoadErrorCorrTable " + table.TableNumber);
            }
        }

        public void UnloadErrorCorrTable(NC_ERROR_TABLE_NUMBER number)
        {
            lock (Memory.Sync)
            {
                Memory.ErrorTables.Remove(number);
                Memory.EnabledErrorTables.Remove(number);
            }
        }

        public void EnableErrorCorrTable(NC_ERROR_TABLE_NUMBER number)
        {
            lock (Memory.Sync)
            {
                if (!Memory.ErrorTables.ContainsKey(number))
                {
                    throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "error table not loaded: " + number);
                }
                Memory.EnabledErrorTables.Add(number);
            }
        }

        public void DisableErrorCorrTable(NC_ERROR_TABLE_NUMBER number)
        {
            lock (Memory.Sync)
            {
                Memory.EnabledErrorTables.Remove(number);
            }
        }

        public int GetErrorTableStatus(NC_ERROR_TABLE_NUMBER number, out byte enabled, out byte loaded, out string fileName)
        {
            lock (Memory.Sync)
            {
                ErrorCorrTable table;
                bool isLoaded = Memory.ErrorTables.TryGetValue(number, out table);
                loaded = (byte)(isLoaded ? 1 : 0);
                enabled = (byte)(Memory.EnabledErrorTables.Contains(number) ? 1 : 0);
                fileName = isLoaded ? table.FileName : string.Empty;
                return 0;
            }
        }
    }

    /// <summary>Cam tables: files already on the controller loaded into its memory.</summary>
    public class MMCCamTable
    {
        private readonly int _handle;

        public MMCCamTable(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
        }

        /// <summary>Loads a table file kept on the controller; returns 0 and its handle, or -1 when the file is missing.</summary>
        public short SelectTable(int controllingGroup, string path, double gap, double offset, MC_COORD_SYSTEM_ENUM coordSystem, CAM_TABLE_MODE_ENUM mode,
            int startPoint, bool masterAbsolute, bool slaveAbsolute, out uint tableHandle)
        {
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                byte[] content;
                tableHandle = 0;
                if (!memory.Files.TryGetValue("user/" + Path.GetFileName(path ?? string.Empty), out content))
                {
                    return -1;
                }
                tableHandle = memory.NewTableHandle();
                memory.Tables[tableHandle] = TableText.Parse(System.Text.Encoding.ASCII.GetString(content));
                return 0;
            }
        }

        public short UnloadTable(uint tableHandle)
        {
            var memory = MMCConnection.Ctl(_handle);
            lock (memory.Sync)
            {
                return (short)(memory.Tables.Remove(tableHandle) ? 0 : -1);
            }
        }
    }

    /// <summary>The controller's IEC 61131 runtime.</summary>
    public class MMCIECRuntimeControl
    {
        private readonly int _handle;

        public MMCIECRuntimeControl(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
        }

        public bool IsRuntimeStarted { get { return MMCConnection.Ctl(_handle).IecRunning; } }
        public bool IsRuntimeStopped { get { return !MMCConnection.Ctl(_handle).IecRunning; } }

        /// <summary>Starts the IEC runtime; the arguments are its command line ("/wait" starts it suspended).</summary>
        public void StartRuntime(string arguments)
        {
            MMCConnection.Ctl(_handle).IecRunning = true;
        }

        public void StopRuntime()
        {
            MMCConnection.Ctl(_handle).IecRunning = false;
        }
    }

    /// <summary>User programs and files on the controller.</summary>
    public class MMCUserCommand
    {
        private readonly int _handle;

        public MMCUserCommand(int connectionHandle)
        {
            _handle = connectionHandle;
            MMCConnection.Ctl(connectionHandle);
        }

        private ControllerMemory Memory { get { return MMCConnection.Ctl(_handle); } }

        /// <summary>Name of a running user program, or an empty string.</summary>
        public string IsAnyGexeRunning()
        {
            lock (Memory.Sync)
            {
                return Memory.RunningPrograms.FirstOrDefault() ?? string.Empty;
            }
        }

        public short IsAnyGexeRunning(out string program, out bool running)
        {
            program = IsAnyGexeRunning();
            running = program.Length > 0;
            return 0;
        }

        public short StopProgram(string program)
        {
            lock (Memory.Sync)
            {
                return (short)(Memory.RunningPrograms.Remove(program) ? 0 : -1);
            }
        }

        public bool IsFileExist(string name)
        {
            lock (Memory.Sync)
            {
                return Memory.Files.ContainsKey("user/" + name);
            }
        }

        /// <summary>Removes a user file; -1 when the controller has no such file.</summary>
        public short RemoveFile(string name)
        {
            lock (Memory.Sync)
            {
                return (short)(Memory.Files.Remove("user/" + name) ? 0 : -1);
            }
        }

        /// <summary>Marks a user file executable; -1 when the controller has no such file.</summary>
        public int ChangeFilePermissions(string name)
        {
            lock (Memory.Sync)
            {
                if (!Memory.Files.ContainsKey("user/" + name)) return -1;
                Memory.ExecutableFiles.Add(name);
                return 0;
            }
        }
    }

    /// <summary>
    /// Runs on the host the motions given to its axes and records them cycle by cycle: each
    /// motion goes at its velocity (or the configured maximum) with trapezoidal acceleration.
    /// </summary>
    public class MMCProfilerSimulator
    {
        private readonly int _handle;
        private MMCProfilerSimulatorConfiguration _config;
        private List<double[]> _samples = new List<double[]>();
        private double[] _endPositions = new double[0];

        internal MMCProfilerSimulator(int connectionHandle)
        {
            _handle = connectionHandle;
        }

        private ControllerMemory Memory { get { return MMCConnection.Ctl(_handle); } }

        /// <summary>Starts a new run: the axes go back to the start positions and the motion queue is emptied.</summary>
        public int Init(MMCProfilerSimulatorConfiguration config)
        {
            if (config == null) return (int)MMCErrors.MMC_LIBRARY_ERROR;
            _config = config;
            lock (Memory.Sync)
            {
                Memory.SimulatedMoves.Clear();
                foreach (var axis in Memory.AxesByRef.Values)
                {
                    for (int i = 0; i < axis.Positions.Length && i < config.StartPos.Length; i++)
                    {
                        axis.Positions[i] = config.StartPos[i];
                    }
                    axis.ActualPosition = config.StartPos.Length > 0 ? config.StartPos[0] : 0;
                }
            }
            _samples = new List<double[]>();
            return 0;
        }

        /// <summary>Runs every queued motion (the cycle count is not limited by the stand-in).</summary>
        public int Run(int cycles, out bool done, out uint cycleTime)
        {
            done = true;
            cycleTime = _config == null ? 0 : _config.CycleTime;
            if (_config == null) return (int)MMCErrors.MMC_LIBRARY_ERROR;
            double dt = Math.Max(1, _config.CycleTime) * Math.Max(1u, _config.Gap) * 1e-6;
            List<Tuple<AxisRecord, double[], double>> moves;
            lock (Memory.Sync)
            {
                moves = Memory.SimulatedMoves.ToList();
                Memory.SimulatedMoves.Clear();
            }
            foreach (var move in moves)
            {
                var axis = move.Item1;
                var from = axis.IsGroup ? (double[])axis.Positions.Clone() : new[] { axis.ActualPosition };
                var to = move.Item2;
                int n = Math.Min(from.Length, to.Length);
                double distance = Math.Sqrt(Enumerable.Range(0, n).Sum(i => (to[i] - from[i]) * (to[i] - from[i])));
                double v = move.Item3 > 0 ? move.Item3 : _config.MaxVel;
                double a = _config.MaxAC > 0 ? _config.MaxAC : double.PositiveInfinity;
                var direction = Enumerable.Range(0, n).Select(i => distance > 0 ? (to[i] - from[i]) / distance : 0).ToArray();
                foreach (var s in Profile(distance, v, a, dt))
                {
                    double ratio = distance > 0 ? s[0] / distance : 1;
                    var position = Enumerable.Range(0, n).Select(i => from[i] + (to[i] - from[i]) * ratio).ToArray();
                    _samples.Add(new[] { position[0], s[1], s[2] }.Concat(position).Concat(direction).ToArray());
                }
                for (int i = 0; i < n; i++)
                {
                    if (axis.IsGroup) axis.Positions[i] = to[i]; else axis.ActualPosition = to[i];
                }
                _endPositions = axis.IsGroup ? axis.Positions.Take(Math.Max(1, (int)_config.NumAxesInGroup)).ToArray() : new[] { axis.ActualPosition };
            }
            return 0;
        }

        /// <summary>Distance, velocity and acceleration along a trapezoidal (or triangular) profile.</summary>
        private static IEnumerable<double[]> Profile(double distance, double v, double a, double dt)
        {
            if (distance <= 0 || v <= 0)
            {
                yield return new[] { distance, 0.0, 0.0 };
                yield break;
            }
            double ta = double.IsInfinity(a) ? 0 : v / a;
            if (!double.IsInfinity(a) && a * ta * ta > distance)
            {
                ta = Math.Sqrt(distance / a);
                v = a * ta;
            }
            double da = double.IsInfinity(a) ? 0 : 0.5 * a * ta * ta;
            double tc = (distance - 2 * da) / v;
            double total = 2 * ta + tc;
            for (double t = dt; t < total + dt; t += dt)
            {
                double time = Math.Min(t, total);
                if (time < ta) yield return new[] { 0.5 * a * time * time, a * time, a };
                else if (time < ta + tc) yield return new[] { da + v * (time - ta), v, 0.0 };
                else if (double.IsInfinity(a)) yield return new[] { distance, 0.0, 0.0 };
                else
                {
                    double td = time - ta - tc;
                    yield return new[] { da + v * tc + v * td - 0.5 * a * td * td, Math.Max(0, v - a * td), -a };
                }
            }
        }

        /// <summary>The recorded channels chosen in the configuration (RV), and where the axes ended.</summary>
        public int GetDataRecording(out double[][] data, out double[] endPositions)
        {
            endPositions = _endPositions;
            if (_config == null)
            {
                data = new double[0][];
                return (int)MMCErrors.MMC_LIBRARY_ERROR;
            }
            var samples = _samples;
            _samples = new List<double[]>();
            data = _config.RV.Select(rv => samples.Select(s => Channel(rv, s)).ToArray()).ToArray();
            return 0;
        }

        /// <summary>
        /// A sample holds the first axis's position, the path's velocity and acceleration, each
        /// axis's position and each axis's share of the path; a group axis's velocity and
        /// acceleration are the path's times its share, its jerk is 0 (the profile is trapezoidal).
        /// </summary>
        private static double Channel(PROF_SIM_RECORDER_VALS_ENUM value, double[] sample)
        {
            switch (value)
            {
                case PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_POS:
                    return sample[0];
                case PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_VEL:
                    return sample[1];
                case PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_ACC:
                    return sample[2];
                case PROF_SIM_RECORDER_VALS_ENUM.PROF_SIM_RECORDER_DESIRED_DEC:
                    return -sample[2];
            }
            int axes = (sample.Length - 3) / 2, axis = ((int)value - 4) / 4, kind = ((int)value - 4) % 4;
            if (axis >= axes)
                return 0;
            double share = sample[3 + axes + axis];
            return kind == 0 ? sample[3 + axis] : kind == 1 ? sample[1] * share : kind == 2 ? sample[2] * share : 0;
        }
    }

    public class MMCProfilerSimulatorConfiguration
    {
        public MMCProfilerSimulatorConfiguration()
        {
            RV = new PROF_SIM_RECORDER_VALS_ENUM[16];
            StartPos = new double[16];
        }

        public PROF_SIM_RECORDER_VALS_ENUM[] RV { get; set; }
        public double[] StartPos { get; set; }
        public NC_MC_COORD_AXES CoordAxes { get; set; }
        public NC_ROTATE_AXES RotateAxes { get; set; }
        public MC_COORD_SYSTEM_ENUM CoordSystem { get; set; }
        public NC_NODE_TYPE_ENUM NodeType { get; set; }
        public uint NumAxesInGroup { get; set; }
        public uint NumOfNAxes { get; set; }
        public uint NumOfFB { get; set; }
        public uint CycleTime { get; set; }
        public uint Gap { get; set; }
        public double MaxVel { get; set; }
        public double MaxAC { get; set; }
        public double MaxDC { get; set; }
    }
}
