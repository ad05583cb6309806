/*
 * Backs a chart editor dialog. The user picks source signals (raw recorded data and analysis
 * results) from one list and places them on charts, each with a horizontal axis item and a list of
 * vertical-axis signal descriptors. Each descriptor added or loaded gets
 * `signalDescriptor_PropertyChanged` attached, so renames, validity and result lengths spread to
 * every descriptor sharing the same analysis or data. One `AnalysisSignalViewModel` is kept per
 * `AnalysisModel` to edit analysis settings. Each chart is revalidated so all its signals have
 * matching lengths. Save writes the analysis view models back and runs an update action; Cancel
 * restores the names captured when the list was built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.ViewModel.Properties;
using DraleLix.Common.EASComponents.Recording;
using GalaSoft.MvvmLight.Command;
using SyreLio.Recorder.Action.AnalysisActions;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// Exposes its help key through `IHelpService` and raises `PropertyChanged` through explicit
    /// event accessors over a private delegate field.
    /// </summary>
    public class ChartEditorViewModel : INotifyPropertyChanged, IHelpService
    {
        #region Private Members

        /// <summary>
        /// Backing delegate for the `PropertyChanged` event; the accessors near the end add and
        /// remove handlers on it, and `NotifyPropertyChanged` invokes it.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// height for details window
        /// </summary>
        ///<value>Interger</value>
        private int heighDialog;
        /// <summary>
        /// get or sets the heigh for details dialog
        /// </summary>
        public int HeighDialog
        {
            // Plain getter; the setter below raises a change notification on every assignment,
            // even when the value is the same.
            get { return heighDialog; }
            set { heighDialog = value; NotifyPropertyChanged("HeighDialog"); }
        }
        /// <summary>
        /// width for details window
        /// </summary>
        ///<value>Interger</value>
        private int widthDialog;
        /// <summary>
        /// get or sets the width for details dialog
        /// </summary>
        public int WidthDialog
        {
            // Same pattern as `HeighDialog`: every set raises `WidthDialog` change.
            get { return widthDialog; }
            set { widthDialog = value; NotifyPropertyChanged("WidthDialog"); }
        }

        /// <summary>
        /// Written only by the `AnalysisModelDescriptor` setter: 0 while no analysis is being
        /// edited, 180 while one is.
        /// </summary>
        private int minHeightSecondRow;
        /// <summary>
        /// get or sets the minimal height of the analysis definition row
        /// </summary>
        public int MinHeightSecondRow
        {
            get { return minHeightSecondRow; }
            set { minHeightSecondRow = value; NotifyPropertyChanged("MinHeightSecondRow"); }
        }

        /// <summary>
        /// The setter raises no notification and does not rebuild `Charts` or the source list,
        /// which are filled from the model only during construction.
        /// </summary>
        private ChartEditorModel _model;
        public ChartEditorModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// Three states: null while the dialog is open, true after Save, false after Cancel;
        /// `CancelExecute` only acts while it is still null.
        /// </summary>
        private bool? _isCloseDialog;
        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            set { _isCloseDialog = value; NotifyPropertyChanged("IsCloseDialog"); }
        }

        /// <summary>
        /// Built by `InitSignalsList`: raw signals first, then analysis results, with a raw entry
        /// dropped when an analysis has the same name.
        /// </summary>
        private List<SignalOriginDescriptor> _sourceSignalDescriptorsList;
        /// <summary>
        /// Whatever the left-hand list has selected; `AddSignalToChartExecute` only acts on it when
        /// it is a `SignalOriginDescriptor`.
        /// </summary>
        private object _sourceSignalDescriptorSelected;
        /// <summary>
        /// Starts as an empty list so the loops over `Charts` do nothing when the model has no
        /// charts; otherwise replaced by the model's own list.
        /// </summary>
        private List<SignalDescriptorsListByChart> _charts = new List<SignalDescriptorsListByChart>();
        /// <summary>
        /// True when the charts show their axis tree (horizontal and vertical axes) instead of the
        /// flat vertical signal list.
        /// </summary>
        private bool _showXAxis;
        /// <summary>
        /// Can hold a chart node, an axis descriptor or a signal descriptor; commands cast it and
        /// act on the matching kind.
        /// </summary>
        private object _chartSelected;
        /// <summary>
        /// One editor view model per analysis, shared by every descriptor that displays that
        /// analysis on any chart; keyed by the `AnalysisModel` instance.
        /// </summary>
        private readonly Dictionary<AnalysisModel, AnalysisSignalViewModel> _analysesViewModels = new Dictionary<AnalysisModel, AnalysisSignalViewModel>();
        #endregion

        public ICommand AddSignalToChartCommand { get; set; }
        public ICommand ColorCommand { get; set; }
        public ICommand ClearAllSignalsCommand { get; set; }
        public ICommand ClearAllSignalsByAxisCommand { get; set; }
        public ICommand ClearSignalCommand { get; set; }
        public ICommand SaveSignalsCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand StyleNoneCommand { get; set; }
        public ICommand StyleSolidCommand { get; set; }
        public ICommand StyleDotCommand { get; set; }
        public ICommand StyleDashCommand { get; set; }
        public ICommand StyleDashDotCommand { get; set; }
        public ICommand StyleDashDotDotCommand { get; set; }
        public ICommand Width1Command { get; set; }
        public ICommand Width2Command { get; set; }
        public ICommand Width3Command { get; set; }
        public ICommand Width4Command { get; set; }
        public ICommand Width5Command { get; set; }
        public ICommand ChangeScaleCommand { get; set; }

        /// <summary>
        /// Builds commands, the source list and the chart list from the model; the dialog size
        /// stays 0 until set.
        /// </summary>
        public ChartEditorViewModel(ChartEditorModel model)
        {
            InitChartEditorViewModel(model);
        }

        /// <summary>
        /// Same as the single-argument constructor, then sets the dialog size, which raises change
        /// notifications for both values.
        /// </summary>
        public ChartEditorViewModel(ChartEditorModel model, int heigh, int width)
        {
            InitChartEditorViewModel(model);
            HeighDialog = heigh;
            WidthDialog = width;
        }

        /// <summary>
        /// The model must be stored first because `InitSignalsList` and
        /// `InitSignalsSetupListByChart` both read it through `Model`.
        /// </summary>
        private void InitChartEditorViewModel(ChartEditorModel model)
        {
            _model = model;
            _showXAxis = false;
            AddSignalToChartCommand = new RelayCommand(AddSignalToChartExecute, AddSignalToChartCanExecute);
            ColorCommand = new RelayCommand<object>(ColorCommandExecute);
            ClearSignalCommand = new RelayCommand<object>(ClearSignalExecute);
            ClearAllSignalsCommand = new RelayCommand<object>(ClearAllSignalsExecute);
            ClearAllSignalsByAxisCommand = new RelayCommand<object>(ClearAllSignalsByAxisExecute);
            StyleNoneCommand = new RelayCommand<object>(StyleNoneCommandExecute);
            StyleSolidCommand = new RelayCommand<object>(StyleSolidCommandExecute);
            StyleDotCommand = new RelayCommand<object>(StyleDotCommandExecute);
            StyleDashCommand = new RelayCommand<object>(StyleDashCommandExecute);
            StyleDashDotCommand = new RelayCommand<object>(StyleDashDotCommandExecute);
            StyleDashDotDotCommand = new RelayCommand<object>(StyleDashDotDotCommandExecute);
            Width1Command = new RelayCommand<object>(Width1CommandExecute);
            Width2Command = new RelayCommand<object>(Width2CommandExecute);
            Width3Command = new RelayCommand<object>(Width3CommandExecute);
            Width4Command = new RelayCommand<object>(Width4CommandExecute);
            Width5Command = new RelayCommand<object>(Width5CommandExecute);
            ChangeScaleCommand = new RelayCommand<object>(ChangeScaleCommandExecute);
            SaveSignalsCommand  = new RelayCommand(SaveSignalsExecute);
            CancelCommand = new RelayCommand(CancelExecute);

            // Captures each signal's and analysis's current name as `OldName` before any editing,
            // so Cancel can restore it.
            InitSignalsList();
            InitSignalsSetupListByChart();
        }

        /// <summary>
        /// The add command is always enabled; `AddSignalToChartExecute` returns quietly when the
        /// selection does not fit.
        /// </summary>
        private bool AddSignalToChartCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Gets the first signal color that is not used yet in the list.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        private static Color GetFirstAvailableColor(IList list)
        {
            // Starts from the first configured signal color and keeps it unless some signal in the
            // list already uses a color close to it.
            Color color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[0];

            List<System.Windows.Media.Color> usedColors = new List<System.Windows.Media.Color>();

            // Converts every color already used in the list to a WPF color so the comparison with
            // `Color.AreClose` works in one color space.
            foreach (SignalDisplayDescriptor signal in list)
            {
                uint colorValue;
                System.Windows.Media.Color colorWPF;

                // A hex string such as "#FF8000" parses to 0xFF8000 and gives R=0xFF, G=0x80,
                // B=0x00 with alpha forced to 0xFF. An 8-digit ARGB string keeps only its low 24
                // bits.
                if (uint.TryParse(signal.HtmlColor.TrimStart('#'), System.Globalization.NumberStyles.HexNumber,  null, out colorValue))
                {
                    colorWPF = System.Windows.Media.Color.FromArgb(0xff, (byte)((colorValue & 0xFF0000) >> 16),
                        (byte)((colorValue & 0xFF00) >> 8),
                        (byte)(colorValue & 0xFF));
                }
                else
                {
                    // Strings that are not hex are treated as known color names; `Color.FromName`
                    // returns a color with all components zero for an unknown name.
                    Color clr = Color.FromName(signal.HtmlColor);
                    colorWPF = System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
                }
                usedColors.Add(colorWPF);
            }

            // If the first color is taken, the first configured color not close to any used one is
            // chosen. If all are taken, the choice cycles by list size: with 8 colors and 3
            // signals it picks index 3.
            if (usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))))
            {
                //Get the first color from EASnet colours, which doesn't exist in usedColors.
                if (EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Any(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B)))))
                    color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.First(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B))));
                else
                    color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[list.Count%EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count];                
            }
            return color;
        }

        /// <summary>
        /// Adds the selected source signal to the chart, vertical axis or horizontal axis that is
        /// currently selected.
        /// </summary>
        private void AddSignalToChartExecute()
        {
            IList list = null;
            bool bIsHorizontalAxis = false;
            // A chart node targets its vertical signal list. An axis node targets that axis's
            // items, and the axis named "Horizontal" switches to X-signal handling.
            if (ChartSelected is SignalDescriptorsListByChart)
            {
                list = (ChartSelected as SignalDescriptorsListByChart).SignalDescriptorsList;
            }
            else if (ChartSelected is AxisDisplayDescriptor)
            {
                list = (ChartSelected as AxisDisplayDescriptor).Items;
                bIsHorizontalAxis = ((ChartSelected as AxisDisplayDescriptor)).Name == "Horizontal";
            }
            if (list == null)
                return;

            SignalOriginDescriptor signalTarget = SourceSignalDescriptorSelected as SignalOriginDescriptor;

            // `ContainsFFTAnalysis` is true when the new signal would mix FFT and non-FFT content
            // in the target; in that case nothing is added and no message is shown.
            if (signalTarget != null && ContainsFFTAnalysis(list, signalTarget.AnalysisModel))
            {
                return;
            }
            if (signalTarget != null)
            {
                // The same analysis instance or equal signal data is allowed only once per list; a
                // repeat raises a warning with the signal's name.
                if (!CanAddSignal(signalTarget, list))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, false, "SignalAlreadyExists", new[] { signalTarget.Name });
                    return;
                }
                if (bIsHorizontalAxis)
                {
                    // `First` needs a chart whose horizontal axis items are this very list and
                    // throws if none matches. A chart already showing an FFT result keeps its X
                    // axis unchanged.
                    SignalDescriptorsListByChart signalDescr = Model.SignalsByChart.First(x => x.AxisDescriptorsList[0].Items.Equals(list));
                    if (signalDescr.SignalDescriptorsList.Any(x => (x as SignalDisplayDescriptor).AnalysisModel != null && (x as SignalDisplayDescriptor).AnalysisModel.Type == AnalysisType.FFT))
                    {
                        return;
                    }
                    // The X-axis descriptor is drawn black and copies only the signal data; the
                    // source's analysis model is not carried over.
                    SignalDisplayDescriptor signal = new SignalDisplayDescriptor(signalTarget.Name, "black", LineStyleGallerex.Solid, LineWidth.Width2);
                    signal.SignalData = signalTarget.SignalData;
                    UpdateSignalName(signal);
                    InsertXSignalToChart(list, signal);
                }
                else
                {
                    // Vertical signals get the first free configured color and keep the source's
                    // analysis model, if any.
                    Color color = GetFirstAvailableColor(list);
                    SignalDisplayDescriptor signal = new SignalDisplayDescriptor(signalTarget.Name, color.Name,LineStyleGallerex.Solid, LineWidth.Width2);
                    signal.SignalData = signalTarget.SignalData;
                    signal.AnalysisModel = signalTarget.AnalysisModel;
                    UpdateSignalName(signal);
                    InsertYSignalToChart(list, signal);
                    // `InsertYSignalToChart` has already registered a view model for a new
                    // analysis, so when the key exists here only `SetIsValid` is called on it.
                    if (signal.AnalysisModel != null)
                    {
                        if (!(_analysesViewModels.ContainsKey(signal.AnalysisModel)))
                        {
                            AddAnalysisViewModel(signal);
                            return;
                        }
                        _analysesViewModels[signal.AnalysisModel].SetIsValid();
                    }
                }
            }

        }
        /// <summary>
        /// Revalidates the chart that owned the list and detaches the change handler so the removed
        /// descriptor no longer spreads changes.
        /// </summary>
        public void OnSignalDescriptorRemoved(SignalDisplayDescriptor signalDescriptor, IList fromList)
        {
            CheckMatchAxesScale(fromList);
            signalDescriptor.PropertyChanged -= signalDescriptor_PropertyChanged;
        }

        /// <summary>
        /// The horizontal axis holds a single item, so it is emptied one element at a time before
        /// the new X signal is added and lengths are rechecked.
        /// </summary>
        public void InsertXSignalToChart(IList list, SignalDisplayDescriptor signalDescriptor)
        {
            signalDescriptor.PropertyChanged += signalDescriptor_PropertyChanged;
            // Removing from the front until empty raises one removal per item on observable
            // collections, unlike replacing the list.
            while (list.Count > 0)
                list.RemoveAt(0);
            list.Add(signalDescriptor);
            CheckMatchAxesScale(list);
        }

        /// <summary>
        /// Adds a vertical signal and wires it into the analysis bookkeeping; the chart's lengths
        /// are revalidated last, after the result length is known.
        /// </summary>
        public void InsertYSignalToChart(IList collection, SignalDisplayDescriptor signalDescriptor)
        {
            signalDescriptor.PropertyChanged += signalDescriptor_PropertyChanged;
            collection.Add(signalDescriptor);
            ChartsHasSignals = true;
            if (signalDescriptor.AnalysisModel != null)
            {
                // An FFT result switches the owning chart (found by its first or second axis list)
                // to a logarithmic scale.
                if (signalDescriptor.AnalysisModel.Type == AnalysisType.FFT)
                {
                    SignalDescriptorsListByChart item =
                        Model.SignalsByChart.FirstOrDefault(
                            x =>
                                x.AxisDescriptorsList[0].Items.Equals(collection) ||
                                x.AxisDescriptorsList[1].Items.Equals(collection));
                    if (item != null) item.ChartScale = ScaleTypeGallerex.Log;
                }
                // The first descriptor for an analysis creates its view model. Later descriptors
                // reuse it, take over as its displayed descriptor and copy its result length.
                if (!_analysesViewModels.ContainsKey(signalDescriptor.AnalysisModel))
                {
                    AddAnalysisViewModel(signalDescriptor);
                }
                else
                {
                    _analysesViewModels[signalDescriptor.AnalysisModel].AnalysisSignalDescriptor = signalDescriptor;
                    _analysesViewModels[signalDescriptor.AnalysisModel].SetIsValid();
                    signalDescriptor.ResultVectorLength =
                        _analysesViewModels[signalDescriptor.AnalysisModel].ResultVectorLength;
                }
            }
            CheckMatchAxesScale(collection);
        }

        /// <summary>
        /// Finds the chart whose first or second axis item list is this collection; if none
        /// matches, `ValidateChart` receives null and does nothing.
        /// </summary>
        private void CheckMatchAxesScale(IList collection)
        {
            SignalDescriptorsListByChart chart = Model.SignalsByChart.FirstOrDefault(x => x.AxisDescriptorsList[0].Items.Equals(collection) || x.AxisDescriptorsList[1].Items.Equals(collection));

            ValidateChart(chart);
        }

        /// <summary>
        /// Sets `IsValid` on a chart: every vertical signal, and a horizontal signal carrying data,
        /// must have the same number of points.
        /// </summary>
        private void ValidateChart(SignalDescriptorsListByChart chart)
        {
            if (chart != null)
            {
                SignalDisplayDescriptor firstValidSignal = null;

                if (chart.SignalDescriptorsList.Count > 0)
                {
                    int currentLength = 0;
                    firstValidSignal = chart.SignalDescriptorsList.FirstOrDefault(s => (s is SignalDisplayDescriptor && (s as SignalDisplayDescriptor).IsValid)) as SignalDisplayDescriptor;
                    // The reference length comes from the first valid signal: its analysis result
                    // length if it is an analysis, otherwise its raw sample count. If there is
                    // none it stays 0.
                    if (firstValidSignal != null) currentLength = firstValidSignal.AnalysisModel != null ? firstValidSignal.ResultVectorLength : firstValidSignal.SignalData.DataCollection.Count;
                    // The time placeholder on the X axis has no signal data and is skipped; a real
                    // X signal must match the reference length.
                    if (chart.AxisDescriptorsList[0].Items.Count > 0 && (chart.AxisDescriptorsList[0].Items[0] as SignalDisplayDescriptor).SignalData != null)
                    {
                        // With an X signal present but no valid vertical signal, the method
                        // returns and leaves the chart's previous `IsValid` value in place.
                        if (firstValidSignal == null) return;
                        if ((chart.AxisDescriptorsList[0].Items[0] as SignalDisplayDescriptor).SignalData.DataCollection.Count != currentLength)
                        {
                            chart.IsValid = false;
                            return;
                        }
                    }

                    // Starts at index 1 and compares each later signal. An analysis counts only if
                    // it is valid and has a nonzero result length. With lengths 1000 and 500 the
                    // chart becomes invalid.
                    for (int i = 1; i < chart.SignalDescriptorsList.Count; i++)
                    {
                        SignalDisplayDescriptor currentSignal = chart.SignalDescriptorsList[i] as SignalDisplayDescriptor;
                        if ((currentSignal.AnalysisModel != null && currentSignal.IsValid && currentSignal.ResultVectorLength != 0 && currentSignal.ResultVectorLength != currentLength)
                            || currentSignal.AnalysisModel == null && currentSignal.SignalData.DataCollection.Count != currentLength)
                        {
                            chart.IsValid = false;
                            return;
                        }
                    }
                }
                // Reached when every check passes, and also for a chart with no vertical signals.
                chart.IsValid = true;
            }
        }

        /// <summary>
        /// Keeps descriptors in sync. Validity and result length spread to descriptors sharing the
        /// same analysis; a name spreads to all descriptors, source entries and analysis inputs
        /// that use the same analysis or data.
        /// </summary>
        private void signalDescriptor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // In each other chart only the first descriptor with the same analysis is updated.
            // Setting its `IsValid` raises this handler again for that descriptor.
            if (e.PropertyName == "IsValid")
            {
                SignalDisplayDescriptor changedSignal = sender as SignalDisplayDescriptor;
                //Changed the IsValid property of all analyzed signals, that have the same analysis as changed signal. Code executed many times, when duplicate it. 
                List<SignalDescriptorsListByChart> containingCharts = Model.SignalsByChart.FindAll(s => s.SignalDescriptorsList.Any((sd => (sd as SignalDisplayDescriptor).AnalysisModel != null && (sd as SignalDisplayDescriptor).AnalysisModel.Equals(changedSignal.AnalysisModel) && !changedSignal.Equals(sd))));
                foreach (SignalDescriptorsListByChart p in containingCharts)
                {
                    SignalDisplayDescriptor signalDescriptorWithAnalysis = p.SignalDescriptorsList.FirstOrDefault(sd => (sd as SignalDisplayDescriptor).AnalysisModel != null && (sd as SignalDisplayDescriptor).AnalysisModel.Equals(changedSignal.AnalysisModel)) as SignalDisplayDescriptor;
                    if (signalDescriptorWithAnalysis != null) signalDescriptorWithAnalysis.IsValid = changedSignal.IsValid;
                }
            }
            else if (e.PropertyName == "ResultVectorLength")
            {
                // First revalidates the chart holding the changed descriptor, then copies the new
                // length to the first matching descriptor in every other chart holding the same
                // analysis.
                SignalDisplayDescriptor changedSignal = sender as SignalDisplayDescriptor;
                ValidateChart(Charts.FirstOrDefault(x => x.SignalDescriptorsList.Any(s => s.Equals(changedSignal))));
                List<SignalDescriptorsListByChart> containingCharts = Model.SignalsByChart.FindAll(s => s.SignalDescriptorsList.Any((sd => (sd as SignalDisplayDescriptor).AnalysisModel != null && (sd as SignalDisplayDescriptor).AnalysisModel.Equals(changedSignal.AnalysisModel) && !changedSignal.Equals(sd))));
                foreach (SignalDescriptorsListByChart p in containingCharts)
                {
                    SignalDisplayDescriptor signalDescriptorWithAnalysis = p.SignalDescriptorsList.FirstOrDefault(sd => (sd as SignalDisplayDescriptor).AnalysisModel != null && ((sd as SignalDisplayDescriptor).AnalysisModel).Equals(changedSignal.AnalysisModel)) as SignalDisplayDescriptor;
                    if (signalDescriptorWithAnalysis != null) signalDescriptorWithAnalysis.ResultVectorLength = changedSignal.ResultVectorLength;
                }
            }
            else if (e.PropertyName == "Name")
            {
                // The handler is detached while a matching descriptor is renamed, so the rename
                // does not raise this handler again for each copy. Each copy's signal data name is
                // updated too.
                SignalDisplayDescriptor changedSignal = sender as SignalDisplayDescriptor;
                if (changedSignal.AnalysisModel != null)
                {
                    // Analysis descriptors are matched by reference on vertical lists only; the
                    // source entry for the analysis must exist because `First` throws otherwise.
                    foreach (SignalDescriptorsListByChart p in Charts)
                    {
                        //1.update all SignalDisplayDescriptor(with analysis)
                        foreach (SignalDisplayDescriptor rst1 in p.SignalDescriptorsList)
                        {
                            if (rst1.AnalysisModel != null && rst1.AnalysisModel == changedSignal.AnalysisModel)
                            {
                                rst1.PropertyChanged -= signalDescriptor_PropertyChanged;
                                rst1.Name = changedSignal.Name;
                                rst1.SignalData.Name = rst1.Name;
                                rst1.PropertyChanged += signalDescriptor_PropertyChanged;
                            }
                        }
                    }
                    //2.update all names of sources before analysis
                    SourceSignalDescriptorsList.First(x => x.AnalysisModel != null && x.AnalysisModel.Equals(changedSignal.AnalysisModel)).Name = changedSignal.Name;
                }
                else if (changedSignal.SignalData != null)
                {
                    // Raw signals are matched by the same `SignalData` reference across every axis
                    // item, so horizontal-axis copies are renamed as well.
                    foreach (SignalDescriptorsListByChart p in Charts)
                    {
                        foreach (IHierarchicalItem axisDescriptor in p.AxisDescriptorsList)
                        {
                            foreach (IHierarchicalItem rst1 in axisDescriptor.Items)
                            {
                                SignalDisplayDescriptor rst2 = rst1 as SignalDisplayDescriptor;
                                if (rst2 != null && rst2.SignalData != null && rst2.SignalData == changedSignal.SignalData)
                                {
                                    rst2.PropertyChanged -= signalDescriptor_PropertyChanged;
                                    rst2.Name = changedSignal.Name;
                                    rst2.SignalData.Name = rst2.Name;
                                    rst2.PropertyChanged += signalDescriptor_PropertyChanged;
                                }
                            }
                        }
                    }
                    //update all names of sources before analysis
                    SourceSignalDescriptorsList.First(x => x.SignalData != null && x.SignalData.Equals(changedSignal.SignalData)).Name = changedSignal.Name;
                }
                // Renames the matching entry in each analysis editor's available inputs and in
                // both of its input collections, so editors show the new name.
                foreach (AnalysisSignalViewModel p in _analysesViewModels.Values)
                {
                    AnalyzedSignalDescriptor asd = p.AvailableSignals.FirstOrDefault(x => x.Signal != null && x.Signal.Equals(changedSignal.SignalData));
                    if (asd != null)
                    {
                        asd.Name = changedSignal.Name;
                        AnalyzedSignalDescriptor rst = p.CollectionOne.Where(x => x.Signal == asd.Signal).FirstOrDefault();
                        if (rst != null)
                        {
                            rst.Name = changedSignal.Name;
                        }
                        rst = p.CollectionTwo.Where(x => x.Signal == asd.Signal).FirstOrDefault();
                        if (rst != null)
                        {
                            rst.Name = changedSignal.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when adding a signal with this analysis to the list would mix FFT and
        /// non-FFT content. A null or empty list gives false for any analysis signal.
        /// </summary>
        public bool ContainsFFTAnalysis(IList list, AnalysisModel analysisModel)
        {
            if (list != null)
            {
                if (analysisModel != null)
                {
                    // An FFT analysis is blocked when the list already starts with a non-FFT
                    // signal. Any other analysis is blocked when the first item is an FFT result.
                    if (analysisModel.Type == AnalysisType.FFT) return list != null && list.Count > 0 && ((list[0] as SignalDisplayDescriptor).AnalysisModel == null || (list[0] as SignalDisplayDescriptor).AnalysisModel.Type != AnalysisType.FFT);
                    else return list != null && list.Count > 0 && (list[0] as SignalDisplayDescriptor).AnalysisModel != null && (list[0] as SignalDisplayDescriptor).AnalysisModel.Type == AnalysisType.FFT;
                }
                // For a raw signal, a list that is some chart's horizontal axis is blocked when
                // that chart shows any FFT result.
                SignalDescriptorsListByChart chart = Model.SignalsByChart.FirstOrDefault(x => x.AxisDescriptorsList[0].Items.Equals(list));
                if (chart != null)
                {
                    if (chart.SignalDescriptorsList.Any(x => (x as SignalDisplayDescriptor).AnalysisModel != null && ((x as SignalDisplayDescriptor)).AnalysisModel.Type == AnalysisType.FFT)) return true;
                }
                // Otherwise a raw signal is blocked when the list's first item is an FFT result.
                return list != null && list.Count > 0 && (list[0] as SignalDisplayDescriptor).AnalysisModel != null && (list[0] as SignalDisplayDescriptor).AnalysisModel.Type == AnalysisType.FFT;
            }
            return false;
        }

        /// <summary>
        /// Removes the selected signal descriptor and moves the selection to a neighbor, then
        /// revalidates the affected chart and refreshes `ChartsHasSignals`.
        /// </summary>
        private void ClearSignalExecute(object parameters)
        {
            //list removing...
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            if (signal != null)
            {
                // Detached before removal so the descriptor no longer takes part in name, validity
                // or length propagation.
                signal.PropertyChanged -= signalDescriptor_PropertyChanged;
                bool bIsFound = false;
                int chartNum = 0;
                for (int i = 0; i < Charts.Count; i++)
                {
                    for (int j = 0; j < Charts[i].SignalDescriptorsList.Count; j++)
                    {
                        if (Charts[i].SignalDescriptorsList[j].Equals(signal))
                        {
                            Charts[i].SignalDescriptorsList.Remove(signal);
                            chartNum = i;
                            // The next item slides into index j, so it becomes the selection when
                            // one exists.
                            if (j < Charts[i].SignalDescriptorsList.Count)
                            {
                                ChartSelected = Charts[i].SignalDescriptorsList[j];
                            }
                            else
                            {
                                // Otherwise the first item of the next non-empty chart is
                                // selected. With charts holding 2, 0 and 1 items, removing the
                                // last item of the first chart selects the third chart's item.
                                i++;
                                bool bIsFoundInOtherChart = false;
                                j = 0;
                                for (; i < Charts.Count; i++)
                                {
                                    if (Charts[i].SignalDescriptorsList.Count > 0)
                                    {
                                        ChartSelected = Charts[i].SignalDescriptorsList[j];
                                        bIsFoundInOtherChart = true;
                                        break;
                                    }
                                }
                                if (!bIsFoundInOtherChart)
                                {
                                    // If no later chart has signals, the search goes backward from
                                    // the last chart and selects the last item of the nearest
                                    // non-empty one.
                                    i--;
                                    for (; i > -1; i--)
                                    {
                                        j = Charts[i].SignalDescriptorsList.Count - 1;
                                        if (j > -1)
                                        {
                                            ChartSelected = Charts[i].SignalDescriptorsList[j];
                                            bIsFoundInOtherChart = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            bIsFound = true;
                            break;
                        }
                    }
                    if (bIsFound)
                        break;

                    // When the descriptor is not among this chart's vertical signals, its
                    // horizontal axis is checked; only the first item there is compared.
                    AxisDisplayDescriptor axisDescriptor = Charts[i].AxisDescriptorsList[0] as AxisDisplayDescriptor;
                    if (axisDescriptor.Items != null && axisDescriptor.Items.Count > 0)
                    {
                        if (axisDescriptor.Items[0].Equals(signal))
                        {
                            chartNum = i;
                            while (axisDescriptor.Items.Count > 0)
                                axisDescriptor.Items.RemoveAt(0);
                            // A removed X signal is replaced by a time placeholder, renamed to the
                            // FFT name if the chart shows an FFT result, and the axis becomes the
                            // selection.
                            SignalDisplayDescriptor signalDescriptor = new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Solid, LineWidth.Width2);
                            if (Charts[i].SignalDescriptorsList.Any(s => (s as SignalDisplayDescriptor).AnalysisModel != null && (s as SignalDisplayDescriptor).AnalysisModel.Type == AnalysisType.FFT))
                            {
                                signalDescriptor.Name = Resources.XAXIS_NAME_FFT;
                            }
                            axisDescriptor.Items.Add(signalDescriptor);
                            ChartSelected = axisDescriptor;

                            break;
                        }
                    }
                }
                // `chartNum` stays 0 when the descriptor was found nowhere, so the first chart is
                // revalidated in that case.
                ValidateChart(Charts[chartNum]);
            }
            // Runs even without a selected descriptor so the flag always reflects the current
            // charts.
            checkChartsHasSignals();
        }

        /// <summary>
        /// Clears the selected axis. The horizontal axis is reset to a time placeholder; any other
        /// axis is emptied.
        /// </summary>
        private void ClearAllSignalsByAxisExecute(object parameters)
        {
            AxisDisplayDescriptor axisDescriptor = ChartSelected as AxisDisplayDescriptor;

            if (axisDescriptor != null)
            {
                //Detect if this is horizontal axis
                if (axisDescriptor.Name == "Horizontal")
                {
                    if (axisDescriptor.Items != null && axisDescriptor.Items.Count > 0 && axisDescriptor.Items[0] is SignalDisplayDescriptor)
                    {
                        SignalDisplayDescriptor signal = axisDescriptor.Items[0] as SignalDisplayDescriptor;
                        // An axis already showing the time placeholder is left alone; any other
                        // single X item, including an FFT-named one, is replaced by time.
                        if (signal.Name != Resources.XAXIS_NAME_TIME)
                        {
                            while (axisDescriptor.Items.Count > 0)
                                axisDescriptor.Items.RemoveAt(0);
                            SignalDisplayDescriptor signalDescriptor = new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Solid, LineWidth.Width2);
                            axisDescriptor.Items.Add(signalDescriptor);
                            CheckMatchAxesScale(axisDescriptor.Items);
                        }
                    }
                    return;
                }

                // Removes from a copy so the axis collection is not changed while it is being
                // enumerated.
                IList collection = axisDescriptor.Items.ToList();
                foreach (SignalDisplayDescriptor signal in collection)
                {
                    axisDescriptor.Items.Remove(signal);
                }
            }
        }

        /// <summary>
        /// Empties every chart's vertical signals and resets each horizontal axis to time, then
        /// marks the charts as having no signals.
        /// </summary>
        private void ClearAllSignalsExecute(object parameters)
        {
            foreach (SignalDescriptorsListByChart chart in _charts)
            {
                // Iterates a copy so items can be removed from the live list.
                foreach (SignalDisplayDescriptor signalItem in chart.SignalDescriptorsList.ToList())
                {
                    chart.SignalDescriptorsList.Remove(signalItem);
                }

                foreach (SignalDisplayDescriptor signalItem in chart.AxisDescriptorsList[0].Items.ToList())
                {
                    // Adding the placeholder inside this loop is allowed because the loop walks a
                    // copy; an item already named time is kept.
                    if (signalItem.Name != Resources.XAXIS_NAME_TIME)
                    {
                        chart.AxisDescriptorsList[0].Items.Remove(signalItem);
                        chart.AxisDescriptorsList[0].Items.Add(new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Solid, LineWidth.Width2));
                    }
                }
                // Raises "Signals" on the chart so views bound to its display list refresh, then
                // revalidates it, which leaves an empty chart valid.
                chart.NotifyPropertyChanged("Signals");
                ValidateChart(chart);
            }
            ChartsHasSignals = false;
        }

        /// <summary>
        /// Opens a modal Windows Forms color picker and stores the chosen color's `Name`. Known
        /// colors give a name; others give a hex string, and `GetFirstAvailableColor` reads both
        /// forms.
        /// </summary>
        private void ColorCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            ColorDialog colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                signal.HtmlColor = colorDialog.Color.Name;
            }
        }

        /// <summary>
        /// These line-style commands ignore their parameter and apply one fixed style to the
        /// selected signal descriptor.
        /// </summary>
        private void StyleNoneCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.None;
        }

        private void StyleSolidCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.Solid;
        }

        private void StyleDotCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.Dot;
        }

        private void StyleDashCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.Dash;
        }

        private void StyleDashDotCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.DashDot;
        }

        private void StyleDashDotDotCommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineStyle = LineStyleGallerex.DashDotDot;
        }
        /// <summary>
        /// These width commands ignore their parameter and apply one fixed width to the selected
        /// signal descriptor.
        /// </summary>
        private void Width1CommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineWidth = LineWidth.Width1;
        }

        private void Width2CommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineWidth = LineWidth.Width2;
        }

        private void Width3CommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineWidth = LineWidth.Width3;
        }

        private void Width4CommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineWidth = LineWidth.Width4;
        }

        private void Width5CommandExecute(object parameters)
        {
            SignalDisplayDescriptor signal = ChartSelected as SignalDisplayDescriptor;
            signal.LineWidth = LineWidth.Width5;
        }

        /// <summary>
        /// Toggles a selected chart between linear and logarithmic scale; any other scale value, or
        /// a non-chart selection, is left unchanged.
        /// </summary>
        private void ChangeScaleCommandExecute(object parameters)
        {
            SignalDescriptorsListByChart _signalDescriptorsListByChart = ChartSelected as SignalDescriptorsListByChart;
            if (_signalDescriptorsListByChart != null)
            {
                if (_signalDescriptorsListByChart.ChartScale == ScaleTypeGallerex.Linear)
                    _signalDescriptorsListByChart.ChartScale = ScaleTypeGallerex.Log;
                else if (_signalDescriptorsListByChart.ChartScale == ScaleTypeGallerex.Log)
                    _signalDescriptorsListByChart.ChartScale = ScaleTypeGallerex.Linear;
            }
        }

        /// <summary>
        /// Writes every analysis editor's settings back into its model, then pushes the edited
        /// chart model to the recorder through the registered update action.
        /// </summary>
        private void SaveSignalsExecute()
        {
            foreach (KeyValuePair<AnalysisModel, AnalysisSignalViewModel> pair in _analysesViewModels)
            {
                SetAnalysisByViewModel(pair.Key);
            }
            //强制更新当前视图在Charts的绘制
            if (_chartSelected is SignalDisplayDescriptor && (_chartSelected as SignalDisplayDescriptor).AnalysisModel != null)
            {
                (_chartSelected as SignalDisplayDescriptor).IsDirty = true;
            }            
            // The action is looked up in the repository by type; if it is not registered, the
            // model is not pushed but the dialog still closes.
            IActionBaseExt<ChartEditorModel> updateSignalAction = ActionsRepository.Instance.GetIAction(typeof(UpdateSignalInChartsFromEditorAction)) as IActionBaseExt<ChartEditorModel>;
            if (updateSignalAction != null)
                updateSignalAction.Execute(Model);
            // Setting true also makes any later Cancel a no-op.
            IsCloseDialog = true;
        }

        /// <summary>
        /// Undoes renames made in the editor by restoring the names saved in `InitSignalsList`,
        /// then closes the dialog with a false result.
        /// </summary>
        private void CancelExecute()
        {
            // Guards against running after Save or a previous Cancel has already set a result.
            if (IsCloseDialog==null)
            {
                // Clearing the analysis editor also collapses its row to "0*" through the
                // `AnalysisModelDescriptor` setter.
                AnalysisModelDescriptor = null;
                foreach (SignalData data in Model.ToolModel.DispData.RecordingData.SignalDataList)
                {
                    if (!string.IsNullOrEmpty(data.OldName))
                        data.Name = data.OldName;
                }
                // Analysis result names are restored without checking `OldName` for empty, unlike
                // raw signals.
                foreach (AnalysisModel analysisModel in Model.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList)
                {
                    analysisModel.ResultSignal.Name = analysisModel.ResultSignal.OldName;
                }
                
                IsCloseDialog = false;
            }
        }

        /// <summary>
        /// Only vertical signal lists count; charts whose only content is an X-axis item leave the
        /// flag false.
        /// </summary>
        private void checkChartsHasSignals()
        {
            foreach (SignalDescriptorsListByChart signalDescriptorsListByChart in Charts)
            {
                if (signalDescriptorsListByChart.SignalDescriptorsList.Count > 0)
                {
                    ChartsHasSignals = true;
                    return;
                }

            }

            ChartsHasSignals = false;
        }

        /// <summary>
        /// Binds to the model's chart list and subscribes to every descriptor already on it,
        /// creating analysis editors and validating each chart.
        /// </summary>
        private void InitSignalsSetupListByChart()
        {
            if (Model.SignalsByChart == null)
                return;
            // `Charts` is the model's own list object, so changes made here show up in the model
            // that Save later hands to the update action.
            Charts = Model.SignalsByChart;

            //check if x-axis isn't time and initialization is accept them for signal in list
            _showXAxis = Charts.Any(s => ((s.AxisDescriptorsList[0].Items.Count > 0) &&
                ((s.AxisDescriptorsList[0].Items[0].Name != Resources.XAXIS_NAME_TIME) && (s.AxisDescriptorsList[0].Items[0].Name != Resources.XAXIS_NAME_FFT))));
            // The axis view is chosen when any chart's X item is neither the time nor the FFT
            // placeholder. Then each chart displays its axis tree, and items on both axes are
            // subscribed.
            if (_showXAxis)
            {
                foreach (SignalDescriptorsListByChart chartDisplayDescriptor in Charts)
                {
                    // The backing field was set directly, so the `ShowXAxis` setter and its
                    // notification did not run; the display lists are switched here instead.
                    chartDisplayDescriptor.Signals = chartDisplayDescriptor.AxisDescriptorsList;
                    foreach (IHierarchicalItem axis in chartDisplayDescriptor.AxisDescriptorsList)
                    {
                        foreach (IHierarchicalItem sddItem in axis.Items)
                        {
                            SignalDisplayDescriptor sddd = sddItem as SignalDisplayDescriptor;
                            // Placeholder items carry neither analysis nor data and are not
                            // subscribed.
                            if (sddd != null && (sddd.AnalysisModel != null || sddd.SignalData != null))
                            {
                                sddd.PropertyChanged += signalDescriptor_PropertyChanged;
                                if (sddd.AnalysisModel != null && !_analysesViewModels.ContainsKey(sddd.AnalysisModel))
                                {
                                    AddAnalysisViewModel(sddd);
                                }
                            }
                        }
                    }
                    ValidateChart(chartDisplayDescriptor);
                }
            }
            else
            {
                // In the flat view only vertical descriptors are subscribed; each analysis gets
                // one editor however many charts show it.
                foreach (SignalDescriptorsListByChart chartDisplayDescriptor in Charts)
                {
                    foreach (SignalDisplayDescriptor sdd in chartDisplayDescriptor.SignalDescriptorsList)
                    {
                        sdd.PropertyChanged += signalDescriptor_PropertyChanged;
                        if (sdd.AnalysisModel != null && !_analysesViewModels.ContainsKey(sdd.AnalysisModel))
                        {
                            AddAnalysisViewModel(sdd);
                        }
                    }
                    ValidateChart(chartDisplayDescriptor);
                }
            }
            
            // Sets the initial state of the controls that depend on charts having signals.
            checkChartsHasSignals();
        }

        /// <summary>
        /// List of signal before addition in chart
        /// </summary>
        private void InitSignalsList()
        {
            // The source list stays null when `SignalDisplayDataList` is null, even though the
            // loops below read `ToolModel` data.
            if (Model.SignalDisplayDataList != null)
            {
                SourceSignalDescriptorsList = new List<SignalOriginDescriptor>();
                List<string> signalNames = new List<string>();

                // Each raw signal becomes a source entry, and its name is recorded so analyses
                // with the same name can replace it.
                foreach (SignalData signal in Model.ToolModel.DispData.RecordingData.SignalDataList)
                {
                    signal.OldName = signal.Name;//保留旧名称，以便用户在编辑器里操作取消的时候进行名称还原
                    SourceSignalDescriptorsList.Add(new SignalOriginDescriptor(signal));
                    signalNames.Add(signal.Name);
                }
                // The analysis signal add last
                foreach (AnalysisModel analysisModel in Model.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList)
                {
                    analysisModel.ResultSignal.OldName = analysisModel.ResultSignal.Name;//保留旧名称，以便用户在编辑器里操作取消的时候进行名称还原
                    // An analysis named like a raw signal replaces that raw entry. With raw "A",
                    // "B" and an analysis "B", the list becomes "A" and the analysis "B".
                    if (signalNames.Contains(analysisModel.Name))
                    {
                        SignalOriginDescriptor descriptor = SourceSignalDescriptorsList.FirstOrDefault(x => x.Name == analysisModel.Name);
                        SourceSignalDescriptorsList.Remove(descriptor);
                    }
                    SourceSignalDescriptorsList.Add(new SignalOriginDescriptor(analysisModel));
                }
            }
        }

        /// <summary>
        /// Arranges the colors of a said list of signal descriptors. This for cases where a desired signal set contains some colored signals while others are "black".
        /// </summary>
        /// <param name="signals">The list of signals to arrange their colors.</param>
        public void ArrangeColors(IList signals)
        {
            // Colors are assigned by position and ignore current colors. With 8 configured colors
            // and 10 signals, the 9th and 10th get colors 0 and 1.
            int i = 0;
            foreach (SignalDisplayDescriptor curr in signals)
            {
                Color clr = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[i++ % EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count];
                curr.HtmlColor = clr.Name;
            }
        }

        /// <summary>
        /// Analysis signals are duplicates when the same analysis instance is present. Raw signals
        /// are duplicates when the same data is present by `Equals`. A descriptor with neither is
        /// always accepted.
        /// </summary>
        public bool CanAddSignal(ISignalDescriptor signalDiscriptor, IList signals)
        {
            if (signalDiscriptor.AnalysisModel != null)
            {
                foreach (SignalDisplayDescriptor curr in signals)
                {
                    if (curr.AnalysisModel != null && curr.AnalysisModel == signalDiscriptor.AnalysisModel)
                        return false;
                }
            }
            else if (signalDiscriptor.SignalData != null)
            {
                foreach (SignalDisplayDescriptor curr in signals)
                {
                    if (curr.SignalData != null && curr.SignalData.Equals(signalDiscriptor.SignalData))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets or Sets the collection that originates the possiblilities for the user choice.
        /// </summary>
        /// <value>The source signal descriptors list.</value>
        public List<SignalOriginDescriptor> SourceSignalDescriptorsList
        {
            get { return _sourceSignalDescriptorsList; }
            set { _sourceSignalDescriptorsList = value; }
        }

        /// <summary>
        /// Gets or Sets the selected item on the left signal collection of the chart editor.
        /// </summary>
        /// <value>The source signal descriptor selected.</value>
        public object SourceSignalDescriptorSelected
        {
            get { return _sourceSignalDescriptorSelected; }
            set { _sourceSignalDescriptorSelected = value; }
        }

        /// <summary>
        /// Gets or Sets the collection of Signal descriptors lists by chart
        /// </summary>
        /// <value>The Signal descriptors lists by chart.</value>
        public List<SignalDescriptorsListByChart> Charts
        {
            // The setter does not resubscribe descriptors or revalidate;
            // `InitSignalsSetupListByChart` does that when it assigns the model's list.
            get { return _charts; }
            set { _charts = value; }
        }

        /// <summary>
        /// True if axis X has been selected
        /// </summary>
        public bool ShowXAxis
        {
            get { return _showXAxis; }
            set
            {
                // Only a real change switches each chart's displayed collection between the axis
                // tree and the flat vertical list and raises the notification.
                if (_showXAxis != value)
                {
                    _showXAxis = value;
                    if (_showXAxis)
                    {
                        foreach (SignalDescriptorsListByChart chartDisplayDescriptor in Charts)
                        {
                            chartDisplayDescriptor.Signals = chartDisplayDescriptor.AxisDescriptorsList;
                        }
                    }
                    else
                    {
                        foreach (SignalDescriptorsListByChart chartDisplayDescriptor in Charts)
                        {
                            chartDisplayDescriptor.Signals = chartDisplayDescriptor.SignalDescriptorsList;
                        }
                    }
                    NotifyPropertyChanged("ShowXAxis");
                }
            }
        }

        /// <summary>
        /// Gets or Sets the selected item of the chart.
        /// </summary>
        /// <value>The chart selected.</value>
        public object ChartSelected
        {
            get { return _chartSelected; }
            set
            {
                // The previous value is kept to mark a deselected analysis descriptor dirty and to
                // decide whether to notify.
                object old = _chartSelected;
                _chartSelected = value;

                // Leaving an analysis descriptor sets `IsDirty` on it.
                if (old is SignalDisplayDescriptor && (old as SignalDisplayDescriptor).AnalysisModel != null)
                {
                    (old as SignalDisplayDescriptor).IsDirty = true;
                }

                // Selecting an analysis descriptor shows its editor, creating the view model on
                // first use.
                if ((_chartSelected is SignalDisplayDescriptor && (_chartSelected as SignalDisplayDescriptor).AnalysisModel != null))
                {
                    if (!_analysesViewModels.ContainsKey((_chartSelected as SignalDisplayDescriptor).AnalysisModel))
                    {
                        AddAnalysisViewModel(_chartSelected as SignalDisplayDescriptor);
                    }
                    AnalysisModelDescriptor = _analysesViewModels[(_chartSelected as SignalDisplayDescriptor).AnalysisModel];
                    // `First` requires the descriptor to be on some chart's vertical list and
                    // throws otherwise; the chart's `Index` tells the editor which chart it
                    // belongs to.
                    AnalysisModelDescriptor.ChartIndex = Charts.First(c => c.SignalDescriptorsList.Any(s => s.Equals(_chartSelected))).Index;
                }
                else
                {
                    AnalysisModelDescriptor = null;
                }
                // Compared by reference, so selecting the same object again raises no
                // `ChartSelected` notification.
                if (old != _chartSelected)
                {
                    NotifyPropertyChanged("ChartSelected");
                }
            }
        }

        #region Binding

        #region Properties

        private AnalysisSignalViewModel _analysisModelDescriptor;

        /// <summary>
        /// Grid star sizes: "100*" gives the chart area the full height while no analysis editor is
        /// shown.
        /// </summary>
        private string heighFirstRow = "100*";
        private string heighSecondRow;
        private bool _chartshasSignals;

        /// <summary>
        /// Gets or Sets the height row in Analysis info.
        /// </summary>
        /// <value>The height first row.</value>
        public string HeighFirstRow
        {
            get { return heighFirstRow; }
            set
            {
                heighFirstRow = value;
                NotifyPropertyChanged("HeighFirstRow");
            }
        }

        /// <summary>
        /// Gets or Sets the height row in Analysis definition.
        /// </summary>
        /// <value>The height second row.</value>
        public string HeighSecondRow
        {
            get { return heighSecondRow; }
            set
            {
                heighSecondRow = value;
                NotifyPropertyChanged("HeighSecondRow");
            }
        }

        public AnalysisSignalViewModel AnalysisModelDescriptor
        {
            get { return _analysisModelDescriptor; }
            set
            {
                _analysisModelDescriptor = value;
                // No analysis gives the chart row all space and hides the editor row. An analysis
                // splits them 50/50, with the editor row at least 180 high.
                if (AnalysisModelDescriptor == null)
                {
                    HeighFirstRow = "100*";
                    HeighSecondRow = "0*";
                    MinHeightSecondRow = 0;
                }
                else
                {
                    HeighFirstRow = "50*";
                    HeighSecondRow = "50*";
                    MinHeightSecondRow = 180;
                }
                NotifyPropertyChanged("AnalysisModelDescriptor");
            }
        }

        /// <summary>
        /// Every assignment notifies, even with an unchanged value.
        /// </summary>
        public bool ChartsHasSignals
        {
            get { return _chartshasSignals; }
            set { _chartshasSignals = value; NotifyPropertyChanged("ChartsHasSignals"); }
        }

        #endregion

        #endregion
        #region IHelpService Members
        /// <summary>
        /// Gets the help service key
        /// </summary>
        /// <value>The help service key.</value>
        public string HelpKey
        {
            get
            {
                // Fixed key identifying this dialog to the help service.
                return "ChartEditorView";
            }
        }

        #endregion
        /// <summary>
        /// Gives a newly added descriptor the name already used by another descriptor on the charts
        /// showing the same analysis or data, so copies stay consistent.
        /// </summary>
        public void UpdateSignalName(SignalDisplayDescriptor signal)
        {
            SignalData signalData;
            if (signal.AnalysisModel != null)
            {
                  foreach (SignalDescriptorsListByChart p in Charts)
                  {
                      foreach (SignalDisplayDescriptor rst in p.SignalDescriptorsList)
                      {
                          if (rst.AnalysisModel != null && rst.AnalysisModel == signal.AnalysisModel)
                          {
                              // The handler is detached around the rename so it does not spread
                              // across the charts; it is attached afterwards, and only the first
                              // match is used.
                              signal.PropertyChanged -= signalDescriptor_PropertyChanged;
                              signal.Name = rst.Name;
                              signal.PropertyChanged += signalDescriptor_PropertyChanged;
                              return;
                          }
                     }
                  }
            }
            else
            {
                signalData = signal.SignalData;
                if (signalData != null)
                {
                    foreach (SignalDescriptorsListByChart p in Charts)
                    {
                        foreach (SignalDisplayDescriptor rst in p.SignalDescriptorsList)
                        {
                            if (rst.SignalData != null && rst.SignalData == signal.SignalData)
                            {
                                signal.PropertyChanged -= signalDescriptor_PropertyChanged;
                                signal.Name = rst.Name;
                                signal.PropertyChanged += signalDescriptor_PropertyChanged;
                                return;
                            }
                        }
                    }
                    // With no existing copy of a raw signal, the descriptor's name is written into
                    // the signal data instead.
                    signalData.Name = signal.Name;
                }
            }
        }

        /// <summary>
        /// True only when the signal's metadata user name is exactly "Developer"; a missing signal
        /// or missing metadata gives false.
        /// </summary>
        private bool IsDeveloperSignal(SignalData signalData)
        {
            return signalData != null && signalData.SignalMetaData != null && signalData.SignalMetaData.NameUser == "Developer";  
        }

        /// <summary>
        /// Raises `PropertyChanged` through the backing delegate only when at least one handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {

            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Explicit accessors store handlers in `_PropertyChanged`, which `NotifyPropertyChanged`
        /// invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }


        #endregion

        /// <summary>
        /// Creates the editor view model for a descriptor's analysis, initializes it through the
        /// registered action, registers it and loads the analysis's offset and factor into it.
        /// </summary>
        private void AddAnalysisViewModel(SignalDisplayDescriptor analysisSignalDescriptor)
        {
            AnalysisSignalViewModel _analysisSignalViewModel = new AnalysisSignalViewModel(_model,
                analysisSignalDescriptor.AnalysisModel.Type, analysisSignalDescriptor);
            // The initialize action is optional; if it is not registered the view model keeps only
            // what its constructor set.
            IActionBaseExt<AnalysisSignalViewModel> initializeAnalysisModelDescriptorOnSignalDataAction =
                ActionsRepository.GetInstance().GetIAction(
                typeof(
                InitializeAnalysisModelDescriptorOnSignalDataAction)) as
                IActionBaseExt<AnalysisSignalViewModel>;
            if (initializeAnalysisModelDescriptorOnSignalDataAction != null)
                initializeAnalysisModelDescriptorOnSignalDataAction.Execute(_analysisSignalViewModel);
            NotifyPropertyChanged("AnalysisModelDescriptor");
            // The first view model stored for an analysis is kept; a second call for the same
            // analysis builds and fills a view model that is not stored.
            if (!_analysesViewModels.ContainsKey(analysisSignalDescriptor.AnalysisModel))
            {
                _analysesViewModels.Add(analysisSignalDescriptor.AnalysisModel, _analysisSignalViewModel);
            }
            // Offset and factor are copied from the model and also into their text forms, which
            // use the current culture's formatting.
            _analysisSignalViewModel.Offset = analysisSignalDescriptor.AnalysisModel.Offset;
            _analysisSignalViewModel.OffsetText = _analysisSignalViewModel.Offset.ToString();
            _analysisSignalViewModel.Factor = analysisSignalDescriptor.AnalysisModel.Factor;
            // `Gain` shows the factor in full. `FG_UM` and `PPM1_PPM2` show it truncated to an
            // integer, so 12.7 appears as "12". Other formats leave `FactorText` unchanged.
            switch (_analysisSignalViewModel.FactorFormat)
            {
                case FactorFormat.Gain:
                    _analysisSignalViewModel.FactorText = _analysisSignalViewModel.Factor.ToString();
                    break;
                case FactorFormat.FG_UM:
                case FactorFormat.PPM1_PPM2:
                    _analysisSignalViewModel.FactorText =
                        ((int)analysisSignalDescriptor.AnalysisModel.Factor).ToString("D");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Copies one analysis editor's name, factor, offset and input selections back into its
        /// model; an analysis without an editor is left untouched.
        /// </summary>
        private void SetAnalysisByViewModel(AnalysisModel analysisModel)
        {
            if (!_analysesViewModels.ContainsKey(analysisModel))
            {
                return;
            }
            AnalysisSignalViewModel _ansVM = _analysesViewModels[analysisModel];
            analysisModel.Name = _ansVM.Name;
            analysisModel.Factor = _ansVM.Factor;
            analysisModel.Offset = _ansVM.Offset;

            // Each input collection is rebuilt from the editor. Vertical-axis entries are added as
            // signal data, and any horizontal-axis entry instead sets the include-X flag.
            analysisModel.CollectionOne.Clear();
            analysisModel.IncludeAxisXIntoCollectionOne = false;
            foreach (AnalyzedSignalDescriptor signalDescriptor in _ansVM.CollectionOne)
            {
                if (signalDescriptor.IsYAxis)
                    analysisModel.CollectionOne.Add(signalDescriptor.Signal as SignalData);
                else
                    analysisModel.IncludeAxisXIntoCollectionOne = true;
            }

            analysisModel.CollectionTwo.Clear();
            analysisModel.IncludeAxisXIntoCollectionTwo = false;
            foreach (AnalyzedSignalDescriptor signalDescriptor in _ansVM.CollectionTwo)
            {
                if (signalDescriptor.IsYAxis)
                    analysisModel.CollectionTwo.Add(signalDescriptor.Signal as SignalData);
                else
                    analysisModel.IncludeAxisXIntoCollectionTwo = true;
            }

            // The editor is deactivated after its values have been written back.
            _ansVM.Deactivate();
        }
    }
}
