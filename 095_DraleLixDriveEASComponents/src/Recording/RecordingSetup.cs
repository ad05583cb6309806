using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;

namespace DraleLix.Drive.EASComponents.Recording
{
    /// <summary>
    /// The drive recorder: configure, start, poll the status, upload the data.
    /// </summary>
    public interface IDriveRecording
    {
        event EventHandler AcceptResultEvent;
        bool ConfigureRecording(RecordingSetup setup);
        bool StartRecording();
        RecordingStatus GetRecordingStatus();
        RecordingData UploadRecordingData();
        void StopRecorder();
    }

    /// <summary>
    /// State of the drive recorder (bits 16 and 17 of SR). The other names are those the
    /// recorder screens use: a recorder that is off after a start has failed or stopped.
    /// </summary>
    public enum RecordingStatus
    {
        ROff = 0,
        None = ROff,
        Stopped = ROff,
        FAILED = ROff,
        RWait = 1,
        NOT_STARTED = RWait,
        RProgress = 2,
        RECORDING = RProgress,
        REnd = 3,
        DONE = REnd
    }

    /// <summary>
    /// What one recording of the drive holds: the signals, how often and how long they are
    /// sampled, and what triggers the recording.
    /// </summary>
    public class RecordingSetup
    {
        public RecordingSetup()
        {
            SignalData = new List<RecorderSignalSetup>();
        }

        /// <summary>The signals, in RV order.</summary>
        public List<RecorderSignalSetup> SignalData { get; private set; }

        /// <summary>Sampling gap in drive cycles (sent as RG).</summary>
        public int TimeResolution { get; set; }

        /// <summary>Samples per signal (sent as RL).</summary>
        public int RecordingLength { get; set; }

        public double RecordingDuration { get; set; }

        public double SamplingTime { get; set; }

        /// <summary>No trigger when null: the recording starts at once.</summary>
        public TriggerSetup TriggerSetup { get; set; }
    }

    /// <summary>
    /// One recorded signal and, for axis or socket signals, the axis or socket it belongs to.
    /// </summary>
    public class RecorderSignalSetup
    {
        public int? AxisId { get; set; }

        public int? SocketId { get; set; }

        public SignalMetaData SignalMetaData { get; set; }
    }

    /// <summary>
    /// Mirrors the numbers of the recorder setup's trigger mode.
    /// </summary>
    public enum TriggerMode
    {
        Manual,
        Normal,
        Automatic
    }

    public class TriggerSetup
    {
        public TriggerSetupType SetupType { get; set; }

        public TriggerSlope SlopeType { get; set; }

        public TriggerMode TriggerMode { get; set; }

        public RecorderSignalSetup TriggerSignal { get; set; }

        /// <summary>Samples recorded before the trigger (sent as RP[2]).</summary>
        public int Delay { get; set; }

        public double High { get; set; }

        public double Low { get; set; }
    }

    /// <summary>
    /// A recorder command the drive refused.
    /// </summary>
    public class RecorderAPIException : Exception
    {
        public RecorderAPIException(string command, string errorMessage, IDriveErrorObject errorObject)
            : base(errorMessage)
        {
            Command = command;
            ErrorMessage = errorMessage;
            ErrorObject = errorObject;
        }

        public string Command { get; private set; }

        public string ErrorMessage { get; private set; }

        public IDriveErrorObject ErrorObject { get; private set; }
    }

    /// <summary>
    /// Header of a binary (BH) reply. itemSize is bytes per item in binary replies and hex digits
    /// per item in text replies; represent, the bytes per item of a CAN record, shares its storage.
    /// </summary>
    public struct BH_HEAD
    {
        public int varType;
        public int itemSize;
        public int dataLength;
        public int timeMultiplier;
        public float fFactor;

        public int represent
        {
            get { return itemSize; }
            set { itemSize = value; }
        }
    }

    /// <summary>
    /// One recorded sample seen as each of the types it can hold.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct UnD
    {
        [FieldOffset(0)] public ulong ulData;
        [FieldOffset(0)] public long lData;
        [FieldOffset(0)] public short sData;
        [FieldOffset(0)] public float fData;
        [FieldOffset(0)] public double dData;
    }
}
