// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.Recording): the
// controller's recorder. At each tick of its clock (sampling time times resolution) the in-memory
// controller takes one sample of every signal: the value its axis, process image or parameters hold
// at that moment.
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace DraleLix.GMAS.MMCLibDotNET.Recording
{
    /// <summary>Steps of a controller recording.</summary>
    public enum MaestroRecordStep
    {
        INIT_DELAY = 0,
        ON_TRIG = 1,
        RECORD_MODE = 2,
        FINISH_MODE = 3,
        ERR_MODE = 4,
        MAESTRO_RECORD_COMPLETED = 5,
        MAESTRO_RECORD_STOP_SUCCESSFULLY = 6,
        MAESTRO_RECORD_FAILED = 7,
        MAESTRO_RECORD_ERROR = 8,
        MAESTRO_RECORD_UPLOAD_IN_PROGRESS = 9,
        MAESTRO_RECORD_UPLOAD_COMPLETE = 10,
        RecordStart = 11,
        GettingMeasureData = 12,
        PrepareMeasuredData = 13,
        LoadingData = 14,
        LoadScope = 15,
        RecordingFinished = 16,
    }

    public enum InOutputTypeEnum
    {
        INPUT = 0,
        Input = 0,
        OUTPUT = 1,
        Output = 1,
        OutputInput = 2,
    }

    /// <summary>A process image variable a recording can read.</summary>
    [Serializable]
    public class VariableGallerexPI
    {
        public uint VarOffset { get; set; }
        public string BitOfsset { get; set; }
        public string DataType { get; set; }
        public InOutputTypeEnum InOutType { get; set; }
        public uint BitNumberInByte { get; set; }
    }

    /// <summary>One recorded signal: the axis and what to record of it.</summary>
    public class RecordingSignalSetup
    {
        public int AxisRef { get; set; }
        public SignalMetaDataEx SignalMetaData { get; set; }
        public bool IsPI { get; set; }
        public VariableGallerexPI PIData { get; set; }
    }

    public class TriggerSetup
    {
        public int AxisRef { get; set; }
        /// <summary>Samples kept from before the trigger.</summary>
        public double Delay { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public TriggerSetupType SetupType { get; set; }
        public TriggerSlope SlopeType { get; set; }
        public RecordingTriggerMode TriggerMode { get; set; }
        public RecordingSignalSetup TriggerSignal { get; set; }
    }

    public enum RecordingTriggerMode
    {
    }

    public class MaestroRecordingSetup
    {
        public MaestroRecordingSetup()
        {
            SignalData = new List<RecordingSignalSetup>();
        }

        public double RecordingDuration { get; set; }
        public int RecordingLength { get; set; }
        public double SamplingTime { get; set; }
        public double TimeResolution { get; set; }
        public List<RecordingSignalSetup> SignalData { get; private set; }
        public TriggerSetup TriggerSetup { get; set; }
    }

    /// <summary>Where a recording stands.</summary>
    public class RecordingStatus
    {
        public MaestroRecordStep RecordingPhase { get; set; }
        /// <summary>Recorded buffers not uploaded yet.</summary>
        public uint ReadyBuffers { get; set; }
        /// <summary>Samples still to record.</summary>
        public uint RecordignIndex { get; set; }
    }

    public interface IMaestroRecording
    {
        int ConnectionHandle { get; set; }
        event EventHandler AcceptResultEvent;
        void ConfigureRecording(MaestroRecordingSetup setup);
        bool StartRecording();
        RecordingStatus GetRecordingStatus();
        int[] UploadRecordingDataBuff(int? bufferIndex);
        RecordingData UploadRecordingData(int? bufferIndex);
        void FormDataArrayN(int signalNumber, int[] input, ref double[] values);
        void StopRecording();
    }

    public class MaestroRecording : IMaestroRecording
    {
        /// <summary>Trigger modes by number (the caller's own mode): Manual records one buffer, Automatic never stops.</summary>
        private const int Manual = 0, Automatic = 2;
        /// <summary>Finished buffers the controller keeps for upload; older ones are overwritten.</summary>
        private const int MaxReadyBuffers = 64;

        private readonly MaestroPersonality _personality;
        private readonly object _sync = new object();
        private MaestroRecordingSetup _setup;
        private ControllerMemory _memory;
        private RecordingStatus _status = new RecordingStatus { RecordingPhase = MaestroRecordStep.INIT_DELAY };
        private RecorderClock _clock;
        /// <summary>Which run of the clock is current; a tick of an older run does nothing.</summary>
        private int _run;
        private int _length;
        private bool _armed;
        private double? _previousTriggerValue;
        private List<double[]> _rows = new List<double[]>();
        private readonly Queue<double[]> _preTrigger = new Queue<double[]>();
        private readonly List<double[][]> _ready = new List<double[][]>();

        public MaestroRecording(int connectionHandle, MaestroPersonality personality)
        {
            ConnectionHandle = connectionHandle;
            _personality = personality;
        }

        public int ConnectionHandle { get; set; }
        public event EventHandler AcceptResultEvent;

        public void ConfigureRecording(MaestroRecordingSetup setup)
        {
            lock (_sync)
            {
                StopClock();
                _setup = setup;
                _ready.Clear();
                _status = new RecordingStatus { RecordingPhase = MaestroRecordStep.INIT_DELAY };
            }
        }

        public bool StartRecording()
        {
            if (_setup == null || !ControllerRegistry.IsOpen(ConnectionHandle))
            {
                return false;
            }
            lock (_sync)
            {
                _memory = MMCConnection.Ctl(ConnectionHandle);
                _length = Math.Max(1, _setup.RecordingLength);
                _ready.Clear();
                StartClock();
            }
            return true;
        }

        private int Mode
        {
            get { return _setup.TriggerSetup == null ? Manual : (int)_setup.TriggerSetup.TriggerMode; }
        }

        /// <summary>Starts a buffer: at once, or on the trigger when a trigger signal is set.</summary>
        private void StartClock()
        {
            StopClock();
            var trigger = _setup.TriggerSetup;
            _armed = trigger != null && trigger.TriggerSignal != null &&
                     trigger.SetupType != TriggerSetupType.NONE && trigger.SetupType != TriggerSetupType.RECTRG_IMMEDIATELY;
            _previousTriggerValue = null;
            _rows = new List<double[]>();
            _preTrigger.Clear();
            _status = new RecordingStatus
            {
                RecordingPhase = _armed ? MaestroRecordStep.ON_TRIG : MaestroRecordStep.RECORD_MODE,
                ReadyBuffers = (uint)_ready.Count,
                RecordignIndex = (uint)_length
            };
            int run = _run;
            var memory = _memory;
            _clock = new RecorderClock(_setup.SamplingTime * Math.Max(1, _setup.TimeResolution), () => Tick(memory, run));
        }

        private void StopClock()
        {
            _run++;
            if (_clock != null)
            {
                _clock.Stop();
                _clock = null;
            }
        }

        /// <summary>One tick: a sample of every signal; false when this run has ended.</summary>
        private bool Tick(ControllerMemory memory, int run)
        {
            double[] row;
            double triggerValue = 0;
            lock (memory.Sync)
            {
                row = _setup.SignalData.Select(signal => Sample(memory, signal)).ToArray();
                if (_armed)
                {
                    triggerValue = Sample(memory, _setup.TriggerSetup.TriggerSignal);
                }
            }
            lock (_sync)
            {
                if (run != _run)
                {
                    return false;
                }
                if (_armed)
                {
                    bool fires = Fires(triggerValue);
                    _previousTriggerValue = triggerValue;
                    if (!fires)
                    {
                        _preTrigger.Enqueue(row);
                        while (_preTrigger.Count > Math.Min(Math.Max(0, (int)_setup.TriggerSetup.Delay), _length - 1))
                        {
                            _preTrigger.Dequeue();
                        }
                        return true;
                    }
                    _armed = false;
                    _rows.AddRange(_preTrigger);
                    _preTrigger.Clear();
                    _status.RecordingPhase = MaestroRecordStep.RECORD_MODE;
                }
                _rows.Add(row);
                if (_rows.Count < _length)
                {
                    _status.RecordignIndex = (uint)(_length - _rows.Count);
                    return true;
                }
                _ready.Add(Enumerable.Range(0, row.Length).Select(s => _rows.Select(r => r[s]).ToArray()).ToArray());
                if (_ready.Count > MaxReadyBuffers)
                {
                    _ready.RemoveAt(0);
                }
                _status.ReadyBuffers = (uint)_ready.Count;
                _status.RecordignIndex = 0;
                if (Mode == Automatic)
                {
                    _rows = new List<double[]>();
                    return true;
                }
                // One buffer a trigger: the recorder holds it until it is uploaded.
                _status.RecordingPhase = MaestroRecordStep.FINISH_MODE;
                _clock = null;
                return false;
            }
        }

        /// <summary>The trigger condition on the trigger signal, by the controller's slope numbers.</summary>
        private bool Fires(double value)
        {
            var trigger = _setup.TriggerSetup;
            double previous = _previousTriggerValue ?? value;
            bool inWindow = value >= trigger.Low && value <= trigger.High;
            bool wasInWindow = previous >= trigger.Low && previous <= trigger.High;
            switch ((int)trigger.SlopeType)
            {
                case 0: return _previousTriggerValue.HasValue && previous < trigger.High && value >= trigger.High;
                case 1: return _previousTriggerValue.HasValue && previous > trigger.Low && value <= trigger.Low;
                case 2: return _previousTriggerValue.HasValue && !wasInWindow && inWindow;
                case 3: return _previousTriggerValue.HasValue && wasInWindow && !inWindow;
                case 4: return value > trigger.High;
                case 5: return value < trigger.Low;
                case 6: return inWindow;
                case 7: return !inWindow;
                default: return true;
            }
        }

        /// <summary>What the controller holds for a signal now: an axis quantity, a process image variable or a parameter.</summary>
        private static double Sample(ControllerMemory memory, RecordingSignalSetup signal)
        {
            if (signal.IsPI && signal.PIData != null)
            {
                return PiValue(memory, signal);
            }
            var metaData = signal.SignalMetaData;
            string name = metaData == null || metaData.Name == null ? string.Empty : metaData.Name.Replace(" ", string.Empty);
            uint number = metaData == null ? 0 : (uint)metaData.SignalIndex;
            AxisRecord axis;
            if (memory.AxesByRef.TryGetValue((ushort)signal.AxisRef, out axis))
            {
                double value;
                return BulkValues.TryQuantity(axis, name, out value) ? value : MMCAxis.ReadParameter(axis, number, 0);
            }
            double global;
            return memory.GlobalParameters.TryGetValue(AxisRecord.Key(number, 0), out global) ? global : 0;
        }

        private static double PiValue(ControllerMemory memory, RecordingSignalSetup signal)
        {
            byte[] raw;
            long key = ((long)signal.AxisRef << 32) | ((long)(signal.PIData.InOutType == InOutputTypeEnum.INPUT ? PIVarDirection.IN : PIVarDirection.OUT) << 16) | (ushort)signal.PIData.VarOffset;
            if (!memory.PIVariables.TryGetValue(key, out raw) || raw.Length == 0)
            {
                return 0;
            }
            var bytes = new byte[8];
            Array.Copy(raw, bytes, Math.Min(raw.Length, 8));
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>Ints a sample of the signal takes in a raw buffer: 64-bit types take two.</summary>
        private static int Width(RecordingSignalSetup signal)
        {
            if (signal.IsPI && signal.PIData != null)
            {
                return signal.PIData.DataType == "7" || signal.PIData.DataType == "8" || signal.PIData.DataType == "10" ? 2 : 1;
            }
            int type = signal.SignalMetaData == null ? 0 : signal.SignalMetaData.SignalType;
            return type == 1 ? 2 : (type == 0 || (type >= 2 && type <= 5) ? 1 : 0);
        }

        public RecordingStatus GetRecordingStatus()
        {
            lock (_sync)
            {
                return new RecordingStatus
                {
                    RecordingPhase = _status.RecordingPhase,
                    ReadyBuffers = (uint)_ready.Count,
                    RecordignIndex = _status.RecordignIndex
                };
            }
        }

        /// <summary>Takes a finished buffer (the oldest unless an index is given) off the controller.</summary>
        private double[][] TakeBuffer(int? bufferIndex)
        {
            double[][] buffer = null;
            lock (_sync)
            {
                int index = bufferIndex ?? 0;
                if (index >= 0 && index < _ready.Count)
                {
                    buffer = _ready[index];
                    _ready.RemoveAt(index);
                    _status.ReadyBuffers = (uint)_ready.Count;
                    // A triggered recording arms for its next trigger once its buffer is taken.
                    if (_clock == null && _status.RecordingPhase == MaestroRecordStep.FINISH_MODE && Mode != Manual)
                    {
                        StartClock();
                    }
                }
            }
            var handler = AcceptResultEvent;
            if (handler != null)
            {
                // The upload progress, in percent, is the sender.
                handler(100, EventArgs.Empty);
            }
            return buffer;
        }

        public int[] UploadRecordingDataBuff(int? bufferIndex)
        {
            var buffer = TakeBuffer(bufferIndex);
            if (buffer == null)
            {
                return new int[0];
            }
            var widths = _setup.SignalData.Select(Width).ToArray();
            int samples = buffer.Length == 0 ? 0 : buffer[0].Length;
            var raw = new List<int>();
            for (int i = 0; i < samples; i++)
            {
                for (int s = 0; s < buffer.Length; s++)
                {
                    if (widths[s] == 2)
                    {
                        long bits = BitConverter.DoubleToInt64Bits(buffer[s][i]);
                        raw.Add(unchecked((int)bits));
                        raw.Add((int)(bits >> 32));
                    }
                    else if (widths[s] == 1)
                    {
                        raw.Add((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, Math.Round(buffer[s][i]))));
                    }
                }
            }
            return raw.ToArray();
        }

        public RecordingData UploadRecordingData(int? bufferIndex)
        {
            var data = new RecordingData();
            var buffer = TakeBuffer(bufferIndex);
            for (int s = 0; buffer != null && s < buffer.Length; s++)
            {
                data.Data[s] = buffer[s];
            }
            return data;
        }

        /// <summary>The values of one signal (by its place in the setup) out of a raw buffer of interleaved samples.</summary>
        public void FormDataArrayN(int signalNumber, int[] input, ref double[] values)
        {
            if (_setup == null || input == null || signalNumber < 0 || signalNumber >= _setup.SignalData.Count)
            {
                return;
            }
            var widths = _setup.SignalData.Select(Width).ToArray();
            int stride = widths.Sum();
            int offset = widths.Take(signalNumber).Sum();
            if (stride == 0)
            {
                return;
            }
            int samples = input.Length / stride;
            if (values == null)
            {
                values = new double[samples];
            }
            for (int i = 0; i < samples && i < values.Length; i++)
            {
                int at = i * stride + offset;
                values[i] = widths[signalNumber] == 2
                    ? BitConverter.Int64BitsToDouble(((long)input[at + 1] << 32) | (uint)input[at])
                    : widths[signalNumber] == 1 ? input[at] : 0;
            }
        }

        public void StopRecording()
        {
            lock (_sync)
            {
                StopClock();
                _status.RecordingPhase = MaestroRecordStep.MAESTRO_RECORD_STOP_SUCCESSFULLY;
            }
        }
    }
}
