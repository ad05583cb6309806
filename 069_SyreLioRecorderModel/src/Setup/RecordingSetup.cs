using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Recorder.Model.Properties;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// This class holds the setup data for the recording items parameters
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SingleAxisTargetModel))]
    [XmlInclude(typeof(GMASNetworkTargetModel))]
    public class RecordingSetup : INotifyPropertyChanged
    {
        /// <summary>
        /// The Target of the project
        /// </summary>
        private TargetModel _target;

        /// <summary>
        /// Gets or sets the Target of the project
        /// </summary>
        [XmlIgnore]
        public TargetModel Target
        {
            get { return _target; }
            set
            {
                // Target is not serialized; TargetType and FirmwareVersion carry it to XML. A null
                // target leaves both unchanged.
                _target = value;
                if (_target != null)
                {
                    TargetType = _target.TargetType;
                    FirmwareVersion = _target.Version;
                }
            }
        }

        [XmlAttribute]
        public TargetType TargetType { get; set; }

        [XmlAttribute]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// holdes the trigger setup data
        /// </summary>
        private TriggerSetup _triggerSetup;

        /// <summary>
        /// Gets or sets the the trigger setup data
        /// </summary>
        [XmlElement]
        public TriggerSetup TriggerSetup
        {
            get { return _triggerSetup; }
            set
            {
                if (_triggerSetup != value)
                {
                    _triggerSetup = value;
                    NotifyPropertyChanged("TriggerSetup");
                }
            }
        }

        /// <summary>
        /// The Signal Data (Y-axis) of each chart index
        /// </summary>
        private SerializableDictionary<int, SerializableList<SignalSetup>> _signalData;

        /// <summary>
        /// Gets or sets the Signal Data (Y-axis) of each chart index
        /// </summary>
        [XmlElement]
        public SerializableDictionary<int, SerializableList<SignalSetup>> SignalData
        {
            get { return _signalData; }
            set
            {
                _signalData = value;
            }
        }

        /// <summary>
        /// The Sampling time of the recording in seconds
        /// </summary>
        private double _samplingTime;

        private SerializableDictionary<int, SerializableList<AnalysisSetupModel>> _analysisSetupModels;
        /// <summary>
        /// Gets or Sets the list of the Analysis which needs to be displayed in the chart index
        /// </summary>
        [XmlElement]
        public SerializableDictionary<int, SerializableList<AnalysisSetupModel>> AnalysisSetupModels
        {
            get { return _analysisSetupModels; }
            set { _analysisSetupModels = value; }
        }

        /// <summary>
        /// Saves the index of the recorder time gap option selected by the user.
        /// </summary>
        private int _recorderGapIndex;

        /// <summary>
        /// Gets or Sets the index of the recorder's time gap.
        /// </summary>
        [XmlAttribute]
        public int RecorderGapIndex
        {
            get { return _recorderGapIndex; }
            set
            {
                if (_recorderGapIndex != value)
                {
                    _recorderGapIndex = value;
                    // A negative index leaves TimeResolution unchanged; an index past the end of
                    // RecorderGAPsList throws. The display time is then re-clamped for the new
                    // step.
                    if (_recorderGapIndex > -1)
                    {
                        TimeResolution = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[_recorderGapIndex];
                        _recordingDuration = SamplingTime * TimeResolution * (_recordingLength - 1);
                        NotifyPropertyChanged("RecordingDuration");
                    }
                    NotifyPropertyChanged("RecorderGapIndex");
                    RefreshDisplayTime();
                }
            }
        }

        /// <summary>
        /// Gets or Sets The Sampling Time of the recording in seconds
        /// </summary>
        [XmlIgnore]
        public double SamplingTime
        {
            get
            {
                return _samplingTime;
            }
            set
            {
                _samplingTime = value;
                //After the sampling time changed, update the recording duration
                _recordingDuration = SamplingTime * TimeResolution * (_recordingLength - 1);
                NotifyPropertyChanged("RecordingDuration");
                RefreshDisplayTime();
            }
        }

        /// <summary>
        /// Gets or sets the bool tells whether or not to add the time signal
        /// </summary>
        private bool _addTimeSignal = true;

        /// <summary>
        /// Gets or Sets The Time resolution of the recording
        /// </summary>
        [XmlIgnore]
        public int TimeResolution { get; set; }

        /// <summary>
        /// The Recording_Length is the number of samples in the buffer
        /// </summary>
        private int _recordingLength;

        /// <summary>
        /// Gets or Sets The recording buffer length in number of samples
        /// </summary>
        [XmlIgnore]
        public int[] LengthBuffer { get; set; }

        /// <summary>
        /// The Recording duration in seconds
        /// </summary>
        private double _recordingDuration;

        /// <summary>
        /// Gets or sets the recording duration in seconds
        /// </summary>
        [XmlIgnore]
        public double RecordingDuration
        {
            get
            {
                return _recordingDuration;
            }
            set
            {
                // While LengthBuffer is null the requested duration is dropped entirely.
                if (LengthBuffer != null)
                {
                    var oldValue = _recordingDuration;
                    // A zero step would divide by zero; the old length is kept and still clamped.
                    if (SamplingTime * TimeResolution != 0)
                    {
                        // The decimal step keeps at most 15 significant digits, so a quotient a
                        // hair below a whole number, such as 999.9999999999999, becomes 1000
                        // before truncation instead of 999. Example: 0.2 s at a step of 0.0002 s
                        // gives 1000 + 1 = 1001 samples, because N samples span N - 1 intervals.
                        _recordingLength = (int)(decimal)(value / (SamplingTime * TimeResolution)) + 1;
                    }
                    CheckRecordingLength();
                    // Notifies even when the stored duration did not change but the requested
                    // value was clamped, so a bound view snaps back to the accepted duration.
                    if (value != _recordingDuration || oldValue != _recordingDuration)
                    {
                        NotifyPropertyChanged("RecordingDuration");
                    }
                }
            }
        }

        /// <summary>
        /// Clamps _recordingLength and rederives _recordingDuration from it. LengthBuffer must hold
        /// at least one entry, and TriggerSetup and Target must be set, or this throws. In Auto
        /// mode, or on the listed integrator and Nanommc targets, the whole LengthBuffer[0] is
        /// usable; otherwise only half. Example: LengthBuffer[0] = 10000 allows 5000 samples in
        /// Manual mode on other targets.
        /// </summary>
        public void CheckRecordingLength()
        {
            //if we are talking about Intaegrator we have A timebase timer only so
            int recordingLengthMax = (int)(LengthBuffer[0] * (TriggerSetup.TrigMode != TriggerMode.Automatic
                                                                 &&
                                                              _target.TargetType != TargetType.IntegratorIntegrator &&
                                                              _target.TargetType != TargetType.LocalIAIntegrator &&
                                                              _target.TargetType != TargetType.NanommcIntegrator &&
                                                              _target.TargetType != TargetType.NanommcGMAS
                                                                    ? 0.5
                                                                    : 1));
            // The maximum is checked first, so if half the buffer is under 20 samples the maximum
            // wins over the minimum of 20.
            if (_recordingLength > recordingLengthMax)
            {
                _recordingLength = recordingLengthMax;
            }
            else if (_recordingLength < 20)
            {
                _recordingLength = 20;
            }
            _recordingDuration = SamplingTime * TimeResolution * (_recordingLength - 1);
        }

        private BetterObservableCollection<Double> _availableDurationsList = new BetterObservableCollection<double>();

        /// <summary>
        /// Gets or sets the list of available recording durations
        /// </summary>
        [XmlIgnore]
        public BetterObservableCollection<Double> AvailableDurationsList
        {
            get { return _availableDurationsList; }
            set
            {
                if (_availableDurationsList != value)
                {
                    _availableDurationsList = value;
                    RefreshDisplayTime();
                    NotifyPropertyChanged("AvailableDurationsList");
                    // Self-assignment reruns the duration setter so the current duration is
                    // clamped again.
                    RecordingDuration = RecordingDuration;
                }
            }
        }

        /// <summary>
        /// Holds the index calculated when loading a file if no value is
        /// received in duration.
        /// </summary>
        [XmlIgnore]
        public int loadingFileRecordingDurationIndex { get; set; }

        /// <summary>
        /// Holds the recording length number
        /// </summary>
        [XmlAttribute]
        public int RecordingLength
        {
            get { return _recordingLength; }
            set
            {
                // Not clamped here, so a value loaded from XML is kept as stored. The duration
                // uses whatever SamplingTime and TimeResolution hold at that moment.
                if (_recordingLength != value)
                {
                    _recordingLength = value;
                    _recordingDuration = SamplingTime * TimeResolution * (_recordingLength - 1);
                    NotifyPropertyChanged("RecordingDuration");
                }
            }
        }

        private bool _refreshDisplayTime;

        /// <summary>
        /// Matches the 0.2 s floor in AdjustDisplayTime.
        /// </summary>
        private double _recordingDisplayTime = 0.2;

        public double RecordingDisplayTime
        {
            get { return _recordingDisplayTime; }
            set
            {
                // _refreshDisplayTime forces a rerun with an unchanged value after the step or
                // signal count changed. It is cleared only after the buffer update, so
                // RecordingBufferSize also runs its own forced pass.
                if (_recordingDisplayTime != value || _refreshDisplayTime)
                {
                    _recordingDisplayTime = AdjustDisplayTime(value);
                    NotifyPropertyChanged("RecordingDisplayTime");
                    if (_recordingDisplayTime > _recordingBufferSize)
                    {
                        RecordingBufferSize = _recordingDisplayTime;
                    }
                    else if (_refreshDisplayTime)
                    {
                        //refresh Buffer Size when display time goes lower and was divided because of a time limit
                        double recordingBufferSizeResolateTime = TimeResolution * SamplingTime;
                        // Re-snaps the buffer to the current step, since the step may have
                        // changed. Example: 1.0 at step 0.0003 gives 3333 * 0.0003 = 0.9999.
                        if (recordingBufferSizeResolateTime != 0)
                        {
                            RecordingBufferSize = (int)(_recordingBufferSize / recordingBufferSizeResolateTime) * recordingBufferSizeResolateTime;
                        }
                    }
                    _refreshDisplayTime = false;
                }
            }
        }

        public void RefreshDisplayTime()
        {
            _refreshDisplayTime = true;
            // Self-assignment re-clamps the display time and buffer against the current step and
            // signal count.
            RecordingDisplayTime = RecordingDisplayTime;
        }

        private double _recordingBufferSize;

        public double RecordingBufferSize
        {
            get { return _recordingBufferSize; }
            set
            {
                if (_recordingBufferSize != value || _refreshDisplayTime)
                {
                    double recordingBufferSizeResolateTime = TimeResolution * SamplingTime;
                    // Snaps the value down to a whole number of sample steps. A result of 0
                    // becomes one step, so the buffer is never empty unless the step itself is 0.
                    _recordingBufferSize = recordingBufferSizeResolateTime != 0
                                               ? (int)(value / recordingBufferSizeResolateTime) *
                                                 recordingBufferSizeResolateTime
                                               : value;
                    if (_recordingBufferSize == 0)
                    {
                        _recordingBufferSize = recordingBufferSizeResolateTime;
                    }
                    double recordingDisplayTimeResolateTime = recordingBufferSizeResolateTime != 0
                                                                  ? (int)(_recordingDisplayTime / recordingBufferSizeResolateTime) *
                                                                    recordingBufferSizeResolateTime
                                                                  : _recordingDisplayTime;
                    // The buffer must cover the display time. If the display time is off the step
                    // grid, the buffer becomes the next grid point above it. Example: step 0.01,
                    // display 0.205 gives (20 + 1) * 0.01 = 0.21.
                    if (_recordingBufferSize < _recordingDisplayTime)
                    {
                        if (recordingDisplayTimeResolateTime < _recordingDisplayTime && recordingBufferSizeResolateTime != 0)
                        {
                            _recordingBufferSize = (recordingDisplayTimeResolateTime / recordingBufferSizeResolateTime + 1) * recordingBufferSizeResolateTime;
                        }
                        else
                        {
                            _recordingBufferSize = (recordingDisplayTimeResolateTime);
                        }

                    }

                    NotifyPropertyChanged("RecordingBufferSize");
                }
            }
        }

        private bool _isSingleAutoRecording;

        public bool IsSingleAutoRecording
        {
            get { return _isSingleAutoRecording; }
            set
            {
                if (_isSingleAutoRecording != value)
                {
                    _isSingleAutoRecording = value;
                    NotifyPropertyChanged("IsSingleAutoRecording");
                }
            }
        }

        private Dictionary<int, string> _chartsNames;
        public Dictionary<int, string> ChartsNames
        {
            get { return _chartsNames; }
            set
            {
                _chartsNames = value;
            }
        }

        public bool AddTimeSignal
        {
            get { return _addTimeSignal; }
            set { _addTimeSignal = value; }
        }

        public bool ClearRequired { get; set; }

        private bool _uploadResults = true;
        public bool UploadResults
        {
            get { return _uploadResults; }
            set
            {
                if (_uploadResults != value)
                {
                    _uploadResults = value;
                    NotifyPropertyChanged("UploadResults");
                }
            }
        }

        [XmlElement]
        public SerializableDictionary<int, SignalSetupBase> XAxisSignals { get; set; }

        /// <summary>
        /// Constructs an instance of the class with the given target
        /// </summary>
        /// <param name="target">The target of the setup</param>
        public RecordingSetup(TargetModel target)
            : this()
        {
            // Runs after this() so TriggerSetup already exists.
            Target = target;
        }

        /// <summary>
        /// Constructs an instance of the class
        /// </summary>
        public RecordingSetup()
        {
            TriggerSetup = new TriggerSetup();
            SignalData = new SerializableDictionary<int, SerializableList<SignalSetup>>();
            AnalysisSetupModels = new SerializableDictionary<int, SerializableList<AnalysisSetupModel>>();

            // Uses gap index 0 and needs EASApplicationContext and its gap list ready.
            // XmlSerializer also builds instances through this constructor.
            TimeResolution = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[_recorderGapIndex];
        }

        /// <summary>
        /// Makes sure that display time value is agains our charts restrictions:
        /// 1. No more then the maximum continuous recorded samples in a chart.
        /// 2. No less then 20 samples or 0.2 seconds - whatever is larger
        /// </summary>
        /// <param name="val">Original Time</param>
        /// <returns>Adjusted time</returns>
        private double AdjustDisplayTime(double val)
        {
            double toReturn;

            //how many signals are on the longest chart?
            int signalsOnMostCrowdedChart = 1;
            int chartsCount = MainModel.GetInstance().SettingsModel.GeneralSettings.MaxChartNumber;
            for (int chartIndex = 0; chartIndex < chartsCount; chartIndex++)
            {
                int signalsOnChart = 0;
                if (SignalData != null && SignalData.ContainsKey(chartIndex)) signalsOnChart += SignalData[chartIndex].Count;
                if (AnalysisSetupModels != null && AnalysisSetupModels.ContainsKey(chartIndex)) signalsOnChart += AnalysisSetupModels[chartIndex].Count;
                if (signalsOnChart > signalsOnMostCrowdedChart) signalsOnMostCrowdedChart = signalsOnChart;
            }
            int minimumShownSamples = Math.Max(100, TimeResolution);   //A value too low will overtax CPU     

            //how many samples on every signal of a chart?
            int maxSamplestVisibleInChart =
                EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.MaxContinuousRecordedSamples / signalsOnMostCrowdedChart;
            maxSamplestVisibleInChart = (maxSamplestVisibleInChart / minimumShownSamples) * minimumShownSamples; //Normalize to minimumShownSamples intervals

            //what are not-to-exceed and not-to-be-exceeded boundaries on the display time
            double maxDisplayTime = maxSamplestVisibleInChart * SamplingTime * TimeResolution;
            // Larger of 20 samples or 0.2 s. Example: 0.001 s * 20 * 20 = 0.4 s.
            double minDisplayTime = TimeResolution * SamplingTime * 20 > 0.2
                ? TimeResolution * SamplingTime * 20
                : 0.2;

            //now adjust the display time to be as close as possible to user's request
            if ((val <= maxDisplayTime && val > minDisplayTime) || (SetDisplayTimeFromUtils))
            {   //User's request is good
                toReturn = val;
            }
            else if (val > maxDisplayTime) //User's request is too high
            {
                toReturn = maxDisplayTime;
            }
            else //User's request is too low
            {
                toReturn = minDisplayTime;
            }
            return toReturn;
        }

        public bool SetDisplayTimeFromUtils;

        /// <summary>
        /// Adding signal setup to the specific chart index
        /// </summary>
        /// <param name="chartIndex"></param>
        /// <param name="signalSetup"></param>
        public void AddSignalSetup(int chartIndex, SignalSetup signalSetup)
        {
            SerializableList<SignalSetup> chartList;
            if (SignalData.ContainsKey(chartIndex))
            {
                chartList = SignalData[chartIndex];
            }
            else
            {
                chartList = new SerializableList<SignalSetup>();
                SignalData.Add(chartIndex, chartList);
            }
            // Repeated developer signals get DeveloperID = number of matching signals already
            // present, counted before the add, so the first gets 0 and the next 1. SignalsAreEqual
            // then keeps them apart.
            if (signalSetup.MetaData != null && signalSetup.MetaData.NameUser == "Developer") //developer signal
            {
                //search for same signals and count
                signalSetup.DeveloperID = GetDeveloperSignalCount(signalSetup);
            }
            chartList.Add(signalSetup);
            // The signal count bounds the display time, so re-clamp it.
            RefreshDisplayTime();
        }

        /// <summary>
        /// Adding signal setup to the specific chart index
        /// </summary>
        /// <param name="chartIndex"></param>
        /// <param name="analysisSetup"></param>
        public void AddAnalysisSetup(int chartIndex, AnalysisSetupModel analysisSetup)
        {
            SerializableList<AnalysisSetupModel> chartList;
            if (AnalysisSetupModels.ContainsKey(chartIndex))
            {
                chartList = AnalysisSetupModels[chartIndex];
            }
            else
            {
                chartList = new SerializableList<AnalysisSetupModel>();
                AnalysisSetupModels.Add(chartIndex, chartList);
            }
            chartList.Add(analysisSetup);
        }

        /// <summary>
        /// Clears the Y-axis signals data list
        /// </summary>
        public void ClearSignalData()
        {
            // XAxisSignals are kept.
            SignalData.Clear();
            AnalysisSetupModels.Clear();
        }

        /// <summary>
        /// returns the total count of all displayed signals
        /// </summary>
        /// <returns></returns>
        public int GetSignalCount()
        {
            return GetSignalList().Count;
        }

        /// <summary>
        /// Gets all the recorded signals
        /// </summary>
        /// <returns>List of signals</returns>
        public List<SignalSetup> GetSignalList()
        {
            var signalMetaDatas = new List<SignalMetaData>();
            var toReturn = new List<SignalSetup>();
            foreach (int chartIdx in SignalData.Keys)
            {
                SerializableList<SignalSetup> list = SignalData[chartIdx];

                foreach (SignalSetup signalSetup in list)
                {
                    // Duplicates are dropped by SignalsAreEqual and the first kept. Y signals come
                    // first, in key order, then X-axis signals.
                    if (!toReturn.Exists(s => SignalsAreEqual(s, signalSetup)))
                    {
                        toReturn.Add(signalSetup);
                        signalMetaDatas.Add(signalSetup.MetaData);
                    }
                }
            }

            if (XAxisSignals != null)
            {
                foreach (int chartIndex in XAxisSignals.Keys)
                {
                    // An X-axis signal is listed only when its chart has Y signals or analyses and
                    // it is a SignalSetup.
                    if ((SignalData.ContainsKey(chartIndex)
                        || AnalysisSetupModels.ContainsKey(chartIndex))
                        && XAxisSignals[chartIndex] is SignalSetup)
                    {
                        SignalSetup signalSetup = XAxisSignals[chartIndex] as SignalSetup;
                        if (!toReturn.Exists(s => SignalsAreEqual(s, signalSetup)))
                        {
                            toReturn.Add(signalSetup);
                            signalMetaDatas.Add(signalSetup.MetaData);
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Returns a descriptor of this recording setup
        /// </summary>
        /// <returns></returns>
        public RecordingSetupDescriptor GetDescriptor()
        {
            return new RecordingSetupDescriptor
            {
                TimeResolution = TimeResolution,
                SamplingTime = SamplingTime,
                RecordingLength = RecordingLength
            };
        }

        /// <summary>
        /// Gets a signal's count of same type (same target & same pivar address)
        /// </summary>
        /// <param name="signalSetup"></param>
        /// <returns></returns>
        public int GetDeveloperSignalCount(SignalSetup signalSetup)
        {
            int count = 0;

            // Matches on Target with == and either the same PI variable or the same SignalIndex.
            // Unlike SignalsAreEqual, it ignores AxisOrSocketIndex and DeveloperID. Null entries
            // are skipped.
            foreach (var list in SignalData.Values)
                count += list.FindAll(s => s != null && s.Target == signalSetup.Target &&
                                              ((s.PIData != null && signalSetup.PIData != null
                                                && s.PIData.InOutType == signalSetup.PIData.InOutType
                                                && s.PIData.VarOffset == signalSetup.PIData.VarOffset) ||
                                               (s.MetaData != null && signalSetup.MetaData != null
                                                && s.MetaData.SignalIndex == signalSetup.MetaData.SignalIndex))).Count;

            if (XAxisSignals != null)
                foreach (var xd in XAxisSignals.Values)
                    if ((xd is SignalSetup)
                        && (xd as SignalSetup).Target == signalSetup.Target &&
                        (((xd as SignalSetup).PIData != null && signalSetup.PIData != null
                                                && (xd as SignalSetup).PIData.InOutType == signalSetup.PIData.InOutType
                                                && (xd as SignalSetup).PIData.VarOffset == signalSetup.PIData.VarOffset) ||
                                               (((xd as SignalSetup).MetaData != null && signalSetup.MetaData != null
                                                && (xd as SignalSetup).MetaData.SignalIndex == signalSetup.MetaData.SignalIndex))))
                        count++;

            return count;
        }

        /// <summary>
        /// Checks if both signal are equal
        /// </summary>
        /// <param name="signal1"></param>
        /// <param name="signal2"></param>
        /// <returns></returns>
        private static bool SignalsAreEqual(SignalSetup signal1, SignalSetup signal2)
        {
            // static Equals accepts a null Target on either side.
            if (Equals(signal1.Target, signal2.Target) //same target
                && signal1.AxisOrSocketIndex == signal2.AxisOrSocketIndex  //same index
                )
            {
                //old signal, both are PIVars, same offset
                return signal1.PIData != null && signal2.PIData != null &&
                       signal1.PIData.InOutType == signal2.PIData.InOutType &&
                       signal1.PIData.VarOffset == signal2.PIData.VarOffset
                       ||
                       //new signal, both MetadataObjects and same signal index
                       (signal1.MetaData != null && signal2.MetaData != null &&
                        signal1.MetaData.SignalIndex == signal2.MetaData.SignalIndex &&
                        signal1.DeveloperID == signal2.DeveloperID);
            }
            return false;
        }

        /// <summary>
        /// Making a copy of recording setup without its target and chart setup
        /// </summary>
        /// <returns>a RecordingSetup wihout Target, TriggerSetup, TimeResolution, elements</returns>
        public RecordingSetup CloneSignalsSetup()
        {
            // The clone comes from the parameterless constructor: no Target, a default trigger,
            // gap index 0 and no analyses. XAxisSignals is always non-null in the clone.
            RecordingSetup clonedSetup = new RecordingSetup();
            clonedSetup.XAxisSignals = new SerializableDictionary<int, SignalSetupBase>();
            if (XAxisSignals != null)
                foreach (KeyValuePair<int, SignalSetupBase> pair in XAxisSignals)
                    clonedSetup.XAxisSignals.Add(pair.Key, CloneSignalSetup(pair.Value));

            foreach (var key in SignalData.Keys)
            {
                SerializableList<SignalSetup> list = new SerializableList<SignalSetup>();
                foreach (SignalSetup signalSetup in SignalData[key])
                    list.Add(CloneSignalSetup(signalSetup));
                clonedSetup.SignalData.Add(key, list);
            }

            return clonedSetup;
        }

        /// <summary>
        /// Making a copy of a SignalSetupBase into a SignalSetup
        /// </summary>
        /// <param name="signalSetupBase"></param>
        /// <returns></returns>
        private SignalSetup CloneSignalSetup(SignalSetupBase signalSetupBase)
        {
            // Every entry becomes a SignalSetup even when the source is only a SignalSetupBase.
            // MetaData, PIData and Target are assigned directly, not rebuilt.
            SignalSetup clonedSignalSetup = new SignalSetup
            {
                Name = signalSetupBase.Name,
                HtmlColor = signalSetupBase.HtmlColor
            };
            var signalSetup = signalSetupBase as SignalSetup;
            if (signalSetup != null)
            {
                clonedSignalSetup.MetaData = signalSetup.MetaData;
                clonedSignalSetup.PIData = signalSetup.PIData;
                clonedSignalSetup.Target = signalSetup.Target;
                clonedSignalSetup.DeveloperID = signalSetup.DeveloperID;
            }
            return clonedSignalSetup;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the invocation list of the PropertyChanged event
        /// </summary>
        public Delegate[] GetPropertyChangedInvokationList()
        {
            // Never returns null; an empty array when there are no subscribers.
            return PropertyChanged == null ? new Delegate[0] : PropertyChanged.GetInvocationList();
        }


        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}
