// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET.Recording): the
// controller's recorder. The in-memory controller records at once: every sample of a signal holds
// the value the signal's axis has when the recording starts.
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
        public ushort AxisRef { get; set; }
        public SignalMetaDataEx SignalMetaData { get; set; }
        public bool IsPI { get; set; }
        public VariableGallerexPI PIData { get; set; }
    }

    public class TriggerSetup
    {
        public ushort AxisRef { get; set; }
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
        public uint RecordingLength { get; set; }
        public double SamplingTime { get; set; }
        public double TimeResolution { get; set; }
        public List<RecordingSignalSetup> SignalData { get; private set; }
        public TriggerSetup TriggerSetup { get; set; }
    }

    /// <summary>Where a recording stands.</summary>
    public class RecordingStatus
    {
        public MaestroRecordStep RecordingPhase { get; set; }
        public int ReadyBuffers { get; set; }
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
        private readonly MaestroPersonality _personality;
        private MaestroRecordingSetup _setup;
        private RecordingStatus _status = new RecordingStatus { RecordingPhase = MaestroRecordStep.INIT_DELAY };
        private double[][] _samples = new double[0][];

        public MaestroRecording(int connectionHandle, MaestroPersonality personality)
        {
            ConnectionHandle = connectionHandle;
            _personality = personality;
        }

        public int ConnectionHandle { get; set; }
        public event EventHandler AcceptResultEvent;

        public void ConfigureRecording(MaestroRecordingSetup setup)
        {
            _setup = setup;
            _status = new RecordingStatus { RecordingPhase = MaestroRecordStep.INIT_DELAY };
        }

        public bool StartRecording()
        {
            if (_setup == null || !ControllerRegistry.IsOpen(ConnectionHandle))
            {
                return false;
            }
            var memory = MMCConnection.Ctl(ConnectionHandle);
            int length = (int)Math.Max(1, _setup.RecordingLength);
            lock (memory.Sync)
            {
                _samples = _setup.SignalData.Select(signal =>
                {
                    var axis = memory.GetAxis(signal.AxisRef);
                    double value = signal.IsPI ? PiValue(memory, signal) : BulkValues.Quantity(axis, signal.SignalMetaData == null ? string.Empty : signal.SignalMetaData.Name ?? string.Empty);
                    return Enumerable.Repeat(value, length).ToArray();
                }).ToArray();
            }
            _status = new RecordingStatus { RecordingPhase = MaestroRecordStep.FINISH_MODE, ReadyBuffers = _samples.Length, RecordignIndex = 0 };
            return true;
        }

        private static double PiValue(ControllerMemory memory, RecordingSignalSetup signal)
        {
            byte[] raw;
            long key = ((long)signal.AxisRef << 32) | ((long)(signal.PIData.InOutType == InOutputTypeEnum.INPUT ? PIVarDirection.IN : PIVarDirection.OUT) << 16) | (ushort)signal.PIData.VarOffset;
            return memory.PIVariables.TryGetValue(key, out raw) && raw.Length > 0 ? raw[0] : 0;
        }

        public RecordingStatus GetRecordingStatus()
        {
            return _status;
        }

        public int[] UploadRecordingDataBuff(int? bufferIndex)
        {
            var rows = bufferIndex.HasValue ? _samples.Skip(bufferIndex.Value).Take(1) : _samples;
            return rows.SelectMany(s => s.Select(v => (int)Math.Round(v))).ToArray();
        }

        public RecordingData UploadRecordingData(int? bufferIndex)
        {
            var data = new RecordingData();
            for (int i = 0; i < _samples.Length; i++)
            {
                if (!bufferIndex.HasValue || bufferIndex.Value == i)
                {
                    data.Data[i] = (double[])_samples[i].Clone();
                }
            }
            _status.RecordingPhase = MaestroRecordStep.MAESTRO_RECORD_UPLOAD_COMPLETE;
            var handler = AcceptResultEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            return data;
        }

        /// <summary>Splits interleaved samples of signalNumber signals; values get the samples of the first.</summary>
        public void FormDataArrayN(int signalNumber, int[] input, ref double[] values)
        {
            if (signalNumber <= 0 || input == null) return;
            values = input.Where((v, i) => i % signalNumber == 0).Select(v => (double)v).ToArray();
        }

        public void StopRecording()
        {
            _status.RecordingPhase = MaestroRecordStep.MAESTRO_RECORD_STOP_SUCCESSFULLY;
        }
    }
}
