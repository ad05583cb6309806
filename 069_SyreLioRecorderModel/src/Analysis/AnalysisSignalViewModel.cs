using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model.Analysis
{
    /// <summary>
    /// The analysis panel of the signals dialog and of the chart editor: the signals offered as
    /// inputs, the two input collections, factor and offset, and the settings the initialize
    /// actions fill per analysis type. In the signals dialog it edits an AnalysisSetupModel, in the
    /// chart editor the AnalysisModel of a displayed analysis signal.
    /// </summary>
    public class AnalysisSignalViewModel : StatisticSignalViewModel
    {
        /// <summary>
        /// Signals that only analyses use are kept under this chart index in the signals dialog.
        /// </summary>
        private const int UnshownSignalsChartIndex = -1;

        private readonly AnalysisSetupModel _analysisSetupModel;
        private SignalDisplayDescriptor _analysisSignalDescriptor;
        private string _factorText;
        private string _offsetText;

        /// <summary>
        /// Signals dialog: the inputs of the analysis setup are loaded into the two collections.
        /// </summary>
        public AnalysisSignalViewModel(object dataModel, AnalysisType type, AnalysisSetupModel analysisSetupModel, IList signalMetaDataList)
            : base(dataModel, type)
        {
            _analysisSetupModel = analysisSetupModel;
            SignalMetaDataList = signalMetaDataList;
            Init();
            Name = analysisSetupModel.Name;
            LoadCollection(CollectionOne, analysisSetupModel.CollectionOne, analysisSetupModel.IncludeAxisXIntoCollectionOne);
            LoadCollection(CollectionTwo, analysisSetupModel.CollectionTwo, analysisSetupModel.IncludeAxisXIntoCollectionTwo);
            Activate();
            SetIsValid();
        }

        /// <summary>
        /// Chart editor: the inputs of the displayed analysis are loaded into the two collections.
        /// </summary>
        public AnalysisSignalViewModel(object dataModel, AnalysisType type, SignalDisplayDescriptor analysisSignalDescriptor)
            : base(dataModel, type)
        {
            Init();
            AnalysisSignalDescriptor = analysisSignalDescriptor;
            Name = analysisSignalDescriptor.Name;
            AnalysisModel analysisModel = analysisSignalDescriptor.AnalysisModel;
            LoadCollection(CollectionOne, analysisModel.CollectionOne, analysisModel.IncludeAxisXIntoCollectionOne);
            LoadCollection(CollectionTwo, analysisModel.CollectionTwo, analysisModel.IncludeAxisXIntoCollectionTwo);
            Activate();
            SetIsValid();
        }

        /// <summary>
        /// Raised when a signal setup enters one of the input collections in the signals dialog.
        /// </summary>
        public event EventHandler<SignalOnListEventArgs> SignalAddedEvent;

        /// <summary>
        /// Raised when a signal setup leaves one of the input collections in the signals dialog.
        /// </summary>
        public event EventHandler<SignalOnListEventArgs> SignalRemovedEvent;

        /// <summary>
        /// Raised whenever an input collection changes, so the panel can update its buttons.
        /// </summary>
        public event EventHandler SelectedSignalSetUpChanged;

        /// <summary>
        /// The signal tree of the signals dialog, to pick inputs that are on no chart.
        /// </summary>
        public IList SignalMetaDataList { get; private set; }

        /// <summary>
        /// The displayed analysis signal in the chart editor. Its validity and result length follow
        /// this analysis, and a new name given to it becomes the analysis name.
        /// </summary>
        public SignalDisplayDescriptor AnalysisSignalDescriptor
        {
            get { return _analysisSignalDescriptor; }
            set
            {
                if (_analysisSignalDescriptor != null)
                {
                    _analysisSignalDescriptor.PropertyChanged -= AnalysisSignalDescriptor_PropertyChanged;
                }
                _analysisSignalDescriptor = value;
                if (_analysisSignalDescriptor != null)
                {
                    _analysisSignalDescriptor.PropertyChanged += AnalysisSignalDescriptor_PropertyChanged;
                }
            }
        }

        public ObservableCollection<AnalyzedSignalDescriptor> AvailableSignals { get; set; }

        public ObservableCollection<AnalyzedSignalDescriptor> CollectionOne { get; private set; }

        public ObservableCollection<AnalyzedSignalDescriptor> CollectionTwo { get; private set; }

        /// <summary>
        /// Names taken by signals and analyses, so a new analysis gets a free one.
        /// </summary>
        public List<string> UsedNames { get; private set; }

        public Dictionary<int, string> AvailableChartIndicies { get; set; }

        public Dictionary<int, int> ChartVectorLength { get; set; }

        public int ChartIndex { get; set; }

        public int ResultVectorLength { get; private set; }

        public string CollectionOneName { get; set; }

        public string CollectionTwoName { get; set; }

        public bool ShowCollectionTwo { get; set; }

        public bool RequiredValuesInEachCollection { get; set; }

        public bool SingleSignalAllowedOnly { get; set; }

        public bool ShowAllSignals { get; set; }

        public double Factor { get; set; }

        /// <summary>
        /// The factor as entered; a numeric text also sets Factor.
        /// </summary>
        public string FactorText
        {
            get { return _factorText; }
            set
            {
                _factorText = value;
                double factor;
                if (double.TryParse(value, out factor))
                {
                    Factor = factor;
                }
            }
        }

        public FactorFormat FactorFormat { get; set; }

        public bool ShowFactor { get; set; }

        public string FactorName { get; set; }

        public double Offset { get; set; }

        /// <summary>
        /// The offset as entered; a numeric text also sets Offset.
        /// </summary>
        public string OffsetText
        {
            get { return _offsetText; }
            set
            {
                _offsetText = value;
                double offset;
                if (double.TryParse(value, out offset))
                {
                    Offset = offset;
                }
            }
        }

        public bool ShowOffset { get; set; }

        public bool ShowChartIndex { get; set; }

        public bool ShowScope { get; set; }

        public bool FullSignal { get; set; }

        public bool BetweenCursors { get; set; }

        public bool BetweenCursorsEnabled { get; set; }

        /// <summary>
        /// The analysis is valid when its first collection has an input and, where each collection
        /// needs one, the second too. The result is as long as its first recorded input. Both are
        /// passed to the analysis setup or the displayed analysis signal.
        /// </summary>
        public void SetIsValid()
        {
            bool isValid = CollectionOne.Count > 0 && (!RequiredValuesInEachCollection || CollectionTwo.Count > 0);

            SignalData firstSignal = CollectionOne.Concat(CollectionTwo).Select(d => d.Signal as SignalData).FirstOrDefault(s => s != null && s.DataCollection != null);
            ResultVectorLength = firstSignal != null ? firstSignal.DataCollection.Count : 0;

            if (_analysisSetupModel != null)
            {
                _analysisSetupModel.IsValid = isValid;
            }

            if (AnalysisSignalDescriptor != null)
            {
                AnalysisSignalDescriptor.IsValid = isValid;
                AnalysisSignalDescriptor.ResultVectorLength = ResultVectorLength;
            }
        }

        /// <summary>
        /// Stops following the input collections and the displayed analysis signal.
        /// </summary>
        public void Deactivate()
        {
            CollectionOne.CollectionChanged -= Collection_CollectionChanged;
            CollectionTwo.CollectionChanged -= Collection_CollectionChanged;
            AnalysisSignalDescriptor = null;
        }

        private void Init()
        {
            AvailableSignals = new ObservableCollection<AnalyzedSignalDescriptor>();
            CollectionOne = new ObservableCollection<AnalyzedSignalDescriptor>();
            CollectionTwo = new ObservableCollection<AnalyzedSignalDescriptor>();
            UsedNames = new List<string>();
        }

        private void Activate()
        {
            CollectionOne.CollectionChanged += Collection_CollectionChanged;
            CollectionTwo.CollectionChanged += Collection_CollectionChanged;
        }

        /// <summary>
        /// Each input becomes a Y descriptor; the chart's horizontal axis, when included, becomes
        /// one descriptor without a signal.
        /// </summary>
        private static void LoadCollection<T>(ObservableCollection<AnalyzedSignalDescriptor> collection, IEnumerable<T> signals, bool includeAxisX)
        {
            if (includeAxisX)
            {
                collection.Add(new AnalyzedSignalDescriptor { Name = Properties.Resources.XAXIS_NAME_TIME, IsYAxis = false });
            }

            if (signals == null)
            {
                return;
            }

            foreach (T signal in signals)
            {
                string name = signal is SignalSetupBase ? (signal as SignalSetupBase).Name : (signal as SignalData)?.Name;
                collection.Add(new AnalyzedSignalDescriptor { Name = name, IsYAxis = true, Signal = signal });
            }
        }

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && SignalRemovedEvent != null)
            {
                foreach (AnalyzedSignalDescriptor descriptor in e.OldItems)
                {
                    if (descriptor.Signal is SignalSetupBase)
                    {
                        SignalRemovedEvent(this, new SignalOnListEventArgs(UnshownSignalsChartIndex, (SignalSetupBase)descriptor.Signal));
                    }
                }
            }

            if (e.NewItems != null && SignalAddedEvent != null)
            {
                foreach (AnalyzedSignalDescriptor descriptor in e.NewItems)
                {
                    if (descriptor.Signal is SignalSetupBase)
                    {
                        SignalAddedEvent(this, new SignalOnListEventArgs(UnshownSignalsChartIndex, (SignalSetupBase)descriptor.Signal));
                    }
                }
            }

            SetIsValid();

            if (SelectedSignalSetUpChanged != null)
            {
                SelectedSignalSetUpChanged(this, EventArgs.Empty);
            }
        }

        private void AnalysisSignalDescriptor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                Name = AnalysisSignalDescriptor.Name;
            }
        }
    }
}
