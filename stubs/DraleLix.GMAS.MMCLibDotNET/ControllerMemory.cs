// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the in-memory controller
// that every stand-in call reads from and writes to, in place of the real device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>
    /// Where the stand-in "controller" lives: a setting naming this machine, never an address the
    /// calling code names. Set GMAS_STANDIN_HOST to move it; the default is the loopback address.
    /// </summary>
    internal static class StandInSettings
    {
        public static IPAddress Host
        {
            get
            {
                IPAddress address;
                var value = Environment.GetEnvironmentVariable("GMAS_STANDIN_HOST");
                return !string.IsNullOrEmpty(value) && IPAddress.TryParse(value, out address) ? address : IPAddress.Loopback;
            }
        }
    }

    /// <summary>One axis (single or group) kept by the in-memory controller.</summary>
    internal sealed class AxisRecord
    {
        public string Name;
        public ushort Reference;
        public bool IsGroup;
        public readonly Dictionary<long, double> Parameters = new Dictionary<long, double>();
        public readonly Dictionary<long, int> BoolParameters = new Dictionary<long, int>();
        public double ActualPosition;
        public double TargetPosition;
        public double ActualVelocity;
        public double TargetVelocity;
        public double ActualTorque;
        /// <summary>Positions of the axes of a group, by their place in it.</summary>
        public readonly double[] Positions = new double[16];
        public bool PoweredOn;
        public bool Faulted;
        public bool EndMotionEvent = true;
        /// <summary>Set once the last move has ended (a move is done at once), cleared by a velocity move.</summary>
        public bool MoveEnded;
        public bool Repetitive;
        public bool StopEvent;
        public bool VirtualEncoder;
        public uint CamTable;
        public ushort CamMaster;
        public ushort TrackedMaster;
        public string Kinematics = string.Empty;
        public OPM402 OpMode = OPM402.PROFILE_POSITION;
        public uint DigitalOutputs;
        public ushort ErrorId;

        /// <summary>PLCopen status word: a state bit plus the "status valid" bit 30.</summary>
        public uint StatusRegister
        {
            get
            {
                uint status = (uint)MC_AXIS_STATUS_WORD_BITS.MC_STATUS_VALID_SW;
                if (Faulted) status |= (uint)MC_STATE_SINGLE.MC_STATE_ERROR;
                else if (!PoweredOn) status |= (uint)MC_STATE_SINGLE.MC_STATE_DISABLED;
                else if (Math.Abs(ActualVelocity) > double.Epsilon) status |= (uint)MC_STATE_SINGLE.MC_MOVING;
                else status |= (uint)MC_STATE_SINGLE.MC_STATE_STAND_STILL;
                return status;
            }
        }

        public static long Key(uint number, int index)
        {
            return ((long)number << 32) | (uint)index;
        }
    }

    /// <summary>The whole in-memory controller: what was written to it is what it answers.</summary>
    internal sealed class ControllerMemory
    {
        public readonly object Sync = new object();
        public readonly IPAddress Address;
        public readonly Dictionary<long, double> GlobalParameters = new Dictionary<long, double>();
        public readonly Dictionary<long, uint> GlobalBoolParameters = new Dictionary<long, uint>();
        public readonly Dictionary<string, AxisRecord> AxesByName = new Dictionary<string, AxisRecord>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<ushort, AxisRecord> AxesByRef = new Dictionary<ushort, AxisRecord>();
        /// <summary>Files kept on the controller, by kind ("user", "resource", "ecat", ...) and name.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>When each file was last written to the controller, by the same key.</summary>
        public readonly Dictionary<string, DateTime> FileTimes = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> ErrorLog = new List<string>();
        public readonly Dictionary<uint, List<double[]>> Tables = new Dictionary<uint, List<double[]>>();
        public readonly Dictionary<NC_ERROR_TABLE_NUMBER, ErrorCorrTable> ErrorTables = new Dictionary<NC_ERROR_TABLE_NUMBER, ErrorCorrTable>();
        public readonly HashSet<NC_ERROR_TABLE_NUMBER> EnabledErrorTables = new HashSet<NC_ERROR_TABLE_NUMBER>();
        public readonly Dictionary<NC_BULKREAD_CONFIG_PI_ENUM, PI_BULKREAD_ENTRY[]> PIBulkReads = new Dictionary<NC_BULKREAD_CONFIG_PI_ENUM, PI_BULKREAD_ENTRY[]>();
        /// <summary>Process image variables, by axis reference (high half) and offset (low half).</summary>
        public readonly Dictionary<long, uint> ProcessImage = new Dictionary<long, uint>();
        /// <summary>Values set through the drives' command line (SDO commands), by node and command.</summary>
        public readonly Dictionary<string, double> DriveCommands = new Dictionary<string, double>();
        /// <summary>Process image variables of the nodes, as raw bytes, by node, direction and index.</summary>
        public readonly Dictionary<long, byte[]> PIVariables = new Dictionary<long, byte[]>();
        /// <summary>CANopen object dictionaries of the nodes, by node, index and sub-index.</summary>
        public readonly Dictionary<long, long> ObjectDictionary = new Dictionary<long, long>();
        /// <summary>The drives on the controller's CAN bus that raw CAN frames reached, by node.</summary>
        public readonly Dictionary<ushort, CanDrive> CanDrives = new Dictionary<ushort, CanDrive>();
        public readonly List<string> RunningPrograms = new List<string>();
        public readonly HashSet<string> ExecutableFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Set on the memory of a profiler simulator: motion is recorded, not made at once.</summary>
        public bool IsSimulator;
        /// <summary>Motions queued on a simulator: the axis, its target positions and velocity.</summary>
        public readonly List<Tuple<AxisRecord, double[], double>> SimulatedMoves = new List<Tuple<AxisRecord, double[], double>>();
        public bool ModbusServerRunning;
        public bool ConfigMode;
        public byte OperationMode = 1;
        public bool IecRunning;
        public string Version = "2.0.0.0";
        /// <summary>Its firmware's extension to the version and its build date and time, which the extended version tells.</summary>
        public string VersionExtension = "standin";
        public string BuildDate = "Mar 12 2012";
        public string BuildTime = "09:41:27";
        public uint HardwareVersion = 1;
        public uint[] RecordingSignals = new uint[0];
        public uint RecordingGap = 1;
        public uint RecordingLength;
        public bool Recording;
        /// <summary>Which recording is current; the clock of an older one stops.</summary>
        public int RecordingRun;
        public int[] RecordedData = new int[0];
        public string LastCommand = string.Empty;
        public string LastTftpError = string.Empty;
        public uint EventMask;
        private uint _nextTable = 1;

        public ControllerMemory(IPAddress address)
        {
            Address = address;
            // The stand-in controller is an EtherCAT one (connection type 1).
            GlobalBoolParameters[AxisRecord.Key((uint)MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_CONNECTION_TYPE_PARAM, 0)] = 1;
            // Its firmware's personality (Personality/Personality.xml), which the program uploads.
            using (var stream = typeof(ControllerMemory).Assembly.GetManifestResourceStream("DraleLix.GMAS.MMCLibDotNET.Personality.xml"))
            {
                var personality = new byte[stream.Length];
                stream.Read(personality, 0, personality.Length);
                Files["personality"] = personality;
            }
        }

        /// <summary>The parameters its personality lists (the Parameter elements of Personality.xml).</summary>
        public IEnumerable<XElement> PersonalityParameters
        {
            get { return XDocument.Load(new MemoryStream(Files["personality"])).Root.Elements("Parameter"); }
        }

        /// <summary>
        /// Gives the parameters of a scope ("Axis" or "Global") that its personality numbers the
        /// defaults it lists: those of ValueType 0 as whole numbers, the others as numbers.
        /// </summary>
        public void SetDefaults(string scope, Action<long, double> number, Action<long, double> whole)
        {
            foreach (var parameter in PersonalityParameters)
            {
                if (!((string)parameter.Attribute("Scope") ?? "Global").Contains(scope) || parameter.Attribute("Number") == null)
                {
                    continue;
                }
                ((string)parameter.Attribute("ValueType") == "0" ? whole : number)(AxisRecord.Key((uint)parameter.Attribute("Number"), 0), (double?)parameter.Attribute("Default") ?? 0);
            }
        }

        /// <summary>Clears its fatal error: the fatal flag and the master's error flag.</summary>
        public void ClearFatalError()
        {
            GlobalBoolParameters.Remove(AxisRecord.Key((uint)MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_BOOLEAN_PARAMETER_IS_FATAL_ERROR, 0));
            GlobalBoolParameters.Remove(AxisRecord.Key((uint)MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_PARAM_MASTER_ERROR, 0));
        }

        public uint NewTableHandle()
        {
            return _nextTable++;
        }

        public AxisRecord GetAxis(string name, bool isGroup)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "axis name is empty");
            }

            lock (Sync)
            {
                AxisRecord axis;
                if (!AxesByName.TryGetValue(name, out axis))
                {
                    // Axes are defined on first use; references follow the order they were named.
                    axis = new AxisRecord { Name = name, IsGroup = isGroup, Reference = (ushort)(AxesByRef.Count + 1) };
                    AxesByName.Add(name, axis);
                    AxesByRef.Add(axis.Reference, axis);
                }
                return axis;
            }
        }

        public AxisRecord GetAxis(ushort reference)
        {
            lock (Sync)
            {
                AxisRecord axis;
                if (!AxesByRef.TryGetValue(reference, out axis))
                {
                    axis = new AxisRecord { Name = string.Empty, Reference = reference };
                    AxesByRef.Add(reference, axis);
                }
                return axis;
            }
        }

        public void Log(string command)
        {
            LastCommand = command;
        }

        private Dictionary<long, double> _flashGlobals;
        private Dictionary<long, uint> _flashGlobalBools;
        private Dictionary<string, AxisRecord> _flashAxes;

        /// <summary>Keeps the parameters as they are now, as the controller's flash does.</summary>
        public void SaveToFlash()
        {
            lock (Sync)
            {
                _flashGlobals = new Dictionary<long, double>(GlobalParameters);
                _flashGlobalBools = new Dictionary<long, uint>(GlobalBoolParameters);
                _flashAxes = new Dictionary<string, AxisRecord>(StringComparer.OrdinalIgnoreCase);
                foreach (var axis in AxesByName.Values)
                {
                    var saved = new AxisRecord { Name = axis.Name };
                    Replace(saved.Parameters, axis.Parameters);
                    Replace(saved.BoolParameters, axis.BoolParameters);
                    _flashAxes.Add(axis.Name, saved);
                }
            }
        }

        /// <summary>
        /// Puts back the parameters last saved to flash; an axis that had none saved loses its
        /// own. With nothing saved yet, the parameters stay as they are.
        /// </summary>
        public void LoadFromFlash()
        {
            lock (Sync)
            {
                if (_flashGlobals == null)
                {
                    return;
                }
                Replace(GlobalParameters, _flashGlobals);
                Replace(GlobalBoolParameters, _flashGlobalBools);
                foreach (var axis in AxesByName.Values)
                {
                    AxisRecord saved;
                    _flashAxes.TryGetValue(axis.Name, out saved);
                    Replace(axis.Parameters, saved != null ? saved.Parameters : new Dictionary<long, double>());
                    Replace(axis.BoolParameters, saved != null ? saved.BoolParameters : new Dictionary<long, int>());
                }
            }
        }

        private static void Replace<T>(Dictionary<long, T> target, Dictionary<long, T> source)
        {
            target.Clear();
            foreach (var pair in source)
            {
                target.Add(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>Open connections: a handle stands for one in-memory controller.</summary>
    internal static class ControllerRegistry
    {
        private static readonly Dictionary<int, ControllerMemory> ByHandle = new Dictionary<int, ControllerMemory>();
        private static readonly Dictionary<string, ControllerMemory> ByHost = new Dictionary<string, ControllerMemory>();
        private static int _nextHandle;

        public static int Open(IPAddress host)
        {
            lock (ByHandle)
            {
                ControllerMemory controller;
                if (!ByHost.TryGetValue(host.ToString(), out controller))
                {
                    controller = new ControllerMemory(host);
                    ByHost.Add(host.ToString(), controller);
                }
                int handle = Interlocked.Increment(ref _nextHandle);
                ByHandle.Add(handle, controller);
                TelnetShell.Serve(controller);
                return handle;
            }
        }

        /// <summary>A profiler simulator gets its own memory, apart from the controller's.</summary>
        public static int OpenSimulator()
        {
            lock (ByHandle)
            {
                int handle = Interlocked.Increment(ref _nextHandle);
                ByHandle.Add(handle, new ControllerMemory(IPAddress.None) { IsSimulator = true });
                return handle;
            }
        }

        /// <summary>A restarting controller drops every connection to it; new ones open as before.</summary>
        public static void Drop(ControllerMemory controller)
        {
            lock (ByHandle)
            {
                foreach (var handle in ByHandle.Where(pair => pair.Value == controller).Select(pair => pair.Key).ToList())
                {
                    ByHandle.Remove(handle);
                }
            }
        }

        public static void Close(int handle)
        {
            lock (ByHandle)
            {
                ControllerMemory controller;
                if (ByHandle.TryGetValue(handle, out controller) && ByHandle.Remove(handle) && !ByHandle.ContainsValue(controller))
                {
                    // Its telnet session is served while a connection to it is open.
                    TelnetShell.Stop(controller);
                }
            }
        }

        public static bool IsOpen(int handle)
        {
            lock (ByHandle)
            {
                return ByHandle.ContainsKey(handle);
            }
        }

        public static ControllerMemory Get(int handle)
        {
            lock (ByHandle)
            {
                ControllerMemory controller;
                if (!ByHandle.TryGetValue(handle, out controller))
                {
                    throw new MMCException(LibraryErrors.InvalidConnection, MMCErrors.MMC_LIBRARY_ERROR, 0, "no open connection for handle " + handle);
                }
                return controller;
            }
        }
    }
}

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>Reads tables of numbers: one point a line, values separated by white space, commas or semicolons.</summary>
    internal static class TableText
    {
        public static System.Collections.Generic.List<double[]> Parse(string text)
        {
            var rows = new System.Collections.Generic.List<double[]>();
            foreach (var line in text.Split('\n'))
            {
                var cells = line.Split(new[] { ' ', '\t', ',', ';', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
                var values = new System.Collections.Generic.List<double>();
                foreach (var cell in cells)
                {
                    double value;
                    if (double.TryParse(cell, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    {
                        values.Add(value);
                    }
                }
                if (values.Count > 0)
                {
                    rows.Add(values.ToArray());
                }
            }
            return rows;
        }
    }
}
