/*
 * Builds the dialog state for statistics or step-response analysis of one signal on the active
 * chart. The constructor copies that chart's signals and picks captions, units and title by
 * AnalysisType. It then runs the CalculateStatisticMinMaxIndexes action before the first
 * calculation. SignalChangedCommandExecute reads the selected signal's samples between
 * StatisticIndexMin and StatisticIndexMax and writes formatted text into the Value, Unit and
 * Description properties. The FullSignal and BetweenCursors setters switch
 * ToolModel.StatisticMode, rerun the action and recalculate. CloseCommand sets IsCloseDialog for
 * the view to react to.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Action;
using SyreLio.Controller.Action;
using System.Collections.Generic;
using DraleLix.Common.EASComponents.Recording;
using RecorderToolAction = SyreLio.Recorder.Action.RecorderToolAction;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// Most setters raise PropertyChanged only when the value really changes. IsCloseDialog is the
    /// exception and raises on every assignment. HelpKey supplies the IHelpService key.
    /// </summary>
    public class StatisticSignalsViewModel : System.ComponentModel.INotifyPropertyChanged, SyreLio.Core.Model.IHelpService
    {
        #region private fields
        /// <summary>
        /// Threshold below which the mean's magnitude is treated as zero when turning a spread into
        /// a percentage, so no division by a near-zero mean takes place.
        /// </summary>
        private const double Epsilon = 1e-100;
        string _description;
        string _title;
        bool? _isCloseDialog;
        #endregion

        #region constructors

        public StatisticSignalsViewModel(StatisticSignalsModel toolModel)
        {
            ToolModel = toolModel;
            CloseCommand = new RelayCommand(CloseCommandExecute);

            Signals = new List<Model.SignalDisplayDataEx>();
            // Only the chart at ActiveNumChart is read. Signals is a separate list filled once
            // here, so later changes to the chart's own list do not show up in it.
            foreach (SignalDisplayDataEx sd in ToolModel.ToolModel.DispData.ChartDataList[ToolModel.ToolModel.ActiveNumChart].SignalDisplayDataList)
            {
                Signals.Add(sd);
            }

            // Any other analysis type falls to default and leaves captions, units and title unset
            // (null).
            switch (ToolModel.AnalysisType)
            {
                case Model.Analysis.AnalysisType.Statistic:

                    Caption1 = Recorder.ViewModel.Properties.Resources.Average;
                    Caption2 = Recorder.ViewModel.Properties.Resources.RMS_AC; 
                    Caption3 = Recorder.ViewModel.Properties.Resources.RMS_DC; 
                    Caption4 = Recorder.ViewModel.Properties.Resources.Minimum; ;
                    Caption5 = Recorder.ViewModel.Properties.Resources.Maximum; ;
                    Caption6 = Recorder.ViewModel.Properties.Resources.Tolerance;
                    Unit1 = string.Empty;
                    Unit2 = string.Empty;
                    Unit3 = string.Empty;
                    Unit4 = string.Empty;
                    Unit5 = string.Empty;
                    Item5Visible = false;
                    Title = Recorder.ViewModel.Properties.Resources.AnalyzeStatisticsTitle;

                    break;
                case Model.Analysis.AnalysisType.StepAnalyze:

                    Caption1 = Recorder.ViewModel.Properties.Resources.Damping;
                    Caption2 = Recorder.ViewModel.Properties.Resources.Bandwidth; 
                    Caption3 = Recorder.ViewModel.Properties.Resources.PeakValue; ;
                    Caption4 = Recorder.ViewModel.Properties.Resources.PeakTime;
                    Unit1 = string.Empty;
                    Unit2 = Recorder.ViewModel.Properties.Resources.Hz_Unit;
                    Unit3 = string.Empty;
                    Unit4 = Recorder.ViewModel.Properties.Resources.Sec_Unit;
                    Item5Visible = true;
                    Title = Recorder.ViewModel.Properties.Resources.AnalyzeStepAnalysisTitle;

                    break;
                default:
                    break;
            }

            // The backing fields are set directly rather than through the setters, so no action
            // runs and no notification fires while constructing. The dialog always starts in
            // full-signal mode.
            _fullSignal = true;
            // Between-cursors mode is offered only when both the left and right cursor of the
            // active chart exist. A single cursor is not enough.
            _betweenCursorsEnabled = (toolModel.ToolModel.DispData.ChartDataList[toolModel.ToolModel.ActiveNumChart]).ChartVolatile.CursorLeft != null && (toolModel.ToolModel.DispData.ChartDataList[toolModel.ToolModel.ActiveNumChart]).ChartVolatile.CursorRight != null;
            _betweenCursors = false;
            ToolModel.StatisticMode = StatisticMode.FullSignal;
            // With no signals, nothing is selected, no action runs and the Value properties stay
            // null.
            if (Signals.Count > 0)
            {
                SignalSelected = Signals[0];

                IActionBaseExt<StatisticSignalsModel> action;

                // StatisticMode was set just above, before this action runs. If the repository
                // returns nothing usable as IActionBaseExt<StatisticSignalsModel>, the action is
                // skipped and the signal's current index bounds are used as they are.
                action = ActionsRepository.Instance.GetIAction(typeof(RecorderToolAction.CalculateStatisticMinMaxIndexes)) as IActionBaseExt<StatisticSignalsModel>;
                if (action != null) action.Execute(ToolModel);
                // The first calculation always uses the first signal, which is also the initial
                // selection.
                SignalChangedCommandExecute(Signals[0]);
            }
        }

        #endregion

        #region public properties

        public Model.StatisticSignalsModel ToolModel { get; private set; }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            // No equality check here, so assigning the same value still raises the notification.
            set { _isCloseDialog = value; NotifyPropertyChanged("IsCloseDialog"); }
        }

        public string Caption1 { get; set; }
        public string Caption2 { get; set; }
        public string Caption3 { get; set; }
        public string Caption4 { get; set; }
        public string Caption5 { get; set; }
        public string Caption6 { get; set; }

        string _unit1;
        public string Unit1 { get { return _unit1; } set { if (_unit1 != value) { _unit1 = value; NotifyPropertyChanged("Unit1"); } } }
        string _unit2;
        public string Unit2 { get { return _unit2; } set { if (_unit2 != value) { _unit2 = value; NotifyPropertyChanged("Unit2"); } } }
        string _unit3;
        public string Unit3 { get { return _unit3; } set { if (_unit3 != value) { _unit3 = value; NotifyPropertyChanged("Unit3"); } } }
        string _unit4;
        public string Unit4 { get { return _unit4; } set { if (_unit4 != value) { _unit4 = value; NotifyPropertyChanged("Unit4"); } } }
        string _unit5;
        public string Unit5 { get { return _unit5; } set { if (_unit5 != value) { _unit5 = value; NotifyPropertyChanged("Unit5"); } } }
        string _unit6;
        public string Unit6 { get { return _unit6; } set { if (_unit6 != value) { _unit6 = value; NotifyPropertyChanged("Unit6"); } } }

        bool _item5Visible;
        public bool Item5Visible { get { return _item5Visible; } set { if (_item5Visible != value) { _item5Visible = value; NotifyPropertyChanged("Unit5Visible"); } } }


        string _value1;
        public string Value1 { get { return _value1; } set { if (_value1 != value) { _value1 = value; NotifyPropertyChanged("Value1"); } } }
        string _value2;
        public string Value2 { get { return _value2; } set { if (_value2 != value) { _value2 = value; NotifyPropertyChanged("Value2"); } } }
        string _value3;
        public string Value3 { get { return _value3; } set { if (_value3 != value) { _value3 = value; NotifyPropertyChanged("Value3"); } } }
        string _value4;
        public string Value4 { get { return _value4; } set { if (_value4 != value) { _value4 = value; NotifyPropertyChanged("Value4"); } } }
        string _value5;
        public string Value5 { get { return _value5; } set { if (_value5 != value) { _value5 = value; NotifyPropertyChanged("Value5"); } } }
        string _value6;
        public string Value6 { get { return _value6; } set { if (_value6 != value) { _value6 = value; NotifyPropertyChanged("Value6"); } } }



        public List<Model.SignalDisplayDataEx> Signals { get; set; }

        SignalDisplayDataEx _signalSelected;
        public Model.SignalDisplayDataEx SignalSelected
        {
            get { return _signalSelected; }
            set { if (_signalSelected != value) { _signalSelected = value; NotifyPropertyChanged("SignalSelected"); } }
        }

        bool _fullSignal;
        /// <summary>
        /// Only switching the flag on does work. It clears _betweenCursors through the field, so no
        /// BetweenCursors notification is raised. It then sets the model mode, reruns the index
        /// action and recalculates the selected signal. Switching it off only stores the value and
        /// notifies.
        /// </summary>
        public bool FullSignal
        {
            get { return _fullSignal; }
            set
            {
                if (this._fullSignal != value)
                {
                    _fullSignal = value;
                    if (_fullSignal)
                    {
                        _betweenCursors = false;
                        ToolModel.StatisticMode = StatisticMode.FullSignal;
                        IActionBaseExt<StatisticSignalsModel> action;

                        action = ActionsRepository.Instance.GetIAction(typeof(RecorderToolAction.CalculateStatisticMinMaxIndexes)) as IActionBaseExt<StatisticSignalsModel>;
                        if (action != null) action.Execute(ToolModel);
                        SignalChangedCommandExecute(this.SignalSelected);
                    }
                    NotifyPropertyChanged("FullSignal");
                }
            }
        }

        bool _betweenCursors;
        /// <summary>
        /// Mirror of FullSignal that uses StatisticMode.BetwwenCursors. It does not check
        /// BetweenCursorsEnabled itself, and it clears _fullSignal without notifying.
        /// </summary>
        public bool BetweenCursors
        {
            get { return _betweenCursors; }
            set
            {
                if (this._betweenCursors != value)
                {
                    _betweenCursors = value;
                    if (_betweenCursors)
                    {
                        _fullSignal = false;
                        ToolModel.StatisticMode = StatisticMode.BetwwenCursors;
                        IActionBaseExt<StatisticSignalsModel> action;

                        action = ActionsRepository.Instance.GetIAction(typeof(RecorderToolAction.CalculateStatisticMinMaxIndexes)) as IActionBaseExt<StatisticSignalsModel>;
                        if (action != null) action.Execute(ToolModel);
                        SignalChangedCommandExecute(this.SignalSelected);
                    }
                    NotifyPropertyChanged("BetweenCursors");
                }
            }
        }

        bool _betweenCursorsEnabled;
        public bool BetweenCursorsEnabled
        {
            get { return _betweenCursorsEnabled; }
            set { if (this._betweenCursorsEnabled != value) { _betweenCursorsEnabled = value; NotifyPropertyChanged("BetweenCursorsEnabled"); } }
        } 


        public ICommand CloseCommand { get; set; }

        #endregion

        #region public methods

        public void CloseCommandExecute()
        {
            // Setting true on every call re-raises the notification even if the flag is already
            // true.
            IsCloseDialog = true;
        }

        /// <summary>
        /// Recalculates and publishes results for the given signal over its index range
        /// StatisticIndexMin..StatisticIndexMax. A null argument changes nothing, not even
        /// Description.
        /// </summary>
        public void SignalChangedCommandExecute(SignalDisplayDataEx signalDisplayData)
        {
            var descriptionText = string.Empty;
            if (signalDisplayData != null)
            {
                // This local Description hides the property inside this method and holds the
                // running peak in the step branch. It starts at Double.MinValue so that the first
                // scanned sample always replaces it.
                double Description = Double.MinValue;
                double Y;
                double averageAC = 0;
                double averageDC = 0;
                double averageSum = 0;
                double min = Double.MaxValue;
                double max = Double.MinValue;

                // The range text shows the chart's X axis name and the X values at the signal's
                // two index bounds.
                descriptionText = string.Format(SyreLio.Recorder.ViewModel.Properties.Resources.XRangeDescription, 
                    ToolModel.ToolModel.DispData.ChartDataList[ToolModel.ToolModel.ActiveNumChart].ChartPersistent.XAxisName,
                    signalDisplayData.SignalData.DataCollection.GetX(signalDisplayData.StatisticIndexMin),
                    signalDisplayData.SignalData.DataCollection.GetX(signalDisplayData.StatisticIndexMax));

                // A RiderData left cursor is checked first. Any other non-null left cursor counts
                // as markers. Outside BetweenCursors mode neither suffix is added.
                if (BetweenCursors && ToolModel.ToolModel.DispData.ChartDataList[ToolModel.ToolModel.ActiveNumChart].ChartVolatile.CursorLeft is RiderData)
                    descriptionText += SyreLio.Recorder.ViewModel.Properties.Resources.RidersRange;
                else if (BetweenCursors && ToolModel.ToolModel.DispData.ChartDataList[ToolModel.ToolModel.ActiveNumChart].ChartVolatile.CursorLeft != null)
                    descriptionText += SyreLio.Recorder.ViewModel.Properties.Resources.MarkersRange;

                switch (ToolModel.AnalysisType)
                {
                    case Model.Analysis.AnalysisType.Statistic:
                        #region Analysis.AnalysisType.Statistic

                        descriptionText += SyreLio.Recorder.ViewModel.Properties.Resources.StatisticAnalysisDescription;
                        int i;
                        // First pass collects the sum, min and max over the inclusive index range.
                        for (i = signalDisplayData.StatisticIndexMin; i <= signalDisplayData.StatisticIndexMax; i++)
                        {
                            Y = signalDisplayData.SignalData.DataCollection.GetY(i);
                            averageSum += Y;
                            min = Math.Min(Y, min);
                            max = Math.Max(Y, max);
                        }

                        // The divisor is the sample count, clamped to at least 1. If the range is
                        // empty the loops never run: the mean stays 0 and min and max keep their
                        // starting values Double.MaxValue and Double.MinValue.
                        averageSum /= Math.Max(1, signalDisplayData.StatisticIndexMax - signalDisplayData.StatisticIndexMin + 1);

                        // The second pass needs the finished mean. AC RMS uses deviations from it,
                        // DC RMS uses the raw values. Example with samples 1, 2, 3: mean 2, AC RMS
                        // sqrt(2/3)=0.816, DC RMS sqrt(14/3)=2.160.
                        for (i = signalDisplayData.StatisticIndexMin; i <= signalDisplayData.StatisticIndexMax; i++)
                        {
                            Y = signalDisplayData.SignalData.DataCollection.GetY(i);
                            var diff = (Y - averageSum);
                            averageAC += diff * diff;
                            averageDC += Y * Y;
                        }

                        averageAC = Math.Sqrt(averageAC / Math.Max(1, (signalDisplayData.StatisticIndexMax - signalDisplayData.StatisticIndexMin + 1)));
                        averageDC = Math.Sqrt(averageDC / Math.Max(1, (signalDisplayData.StatisticIndexMax - signalDisplayData.StatisticIndexMin + 1)));

                        this.Value1 = string.Format("{0:F3}", averageSum);
                        this.Value2 = string.Format("{0:F3}", averageAC);
                        // The percentage is AC RMS relative to |mean|. A mean below Epsilon forces
                        // 101, so the text reads ">100%". With the example, 0.816/2*100 shows
                        // "40.825%".
                        var perc = Math.Abs(averageSum) < Epsilon ? 101 : (averageAC / Math.Abs(averageSum)) * 100;
                        this.Unit2 = perc > 100 ? ">100%" : string.Format("{0:F3}%", perc);
                        this.Value3 = string.Format("{0:F3}", averageDC);
                        perc = Math.Abs(averageSum) < Epsilon ? 101 : (averageDC / Math.Abs(averageSum)) * 100;


                        this.Value4 = string.Format("{0:F3}", min);
                        this.Value5 = string.Format("{0:F3}", max);
                        this.Value6 = string.Format("{0:F3}", max - min);
                        // The percentage is the range relative to |mean|. In the example,
                        // (3-1)/2*100 = 100, which is not above 100, so Unit6 shows "100.000%"
                        // rather than ">100%".
                        perc = Math.Abs(averageSum) < Epsilon ? 101 : ((max - min) / Math.Abs(averageSum)) * 100; ;
                        this.Unit6 = perc > 100 ? ">100%" : string.Format("{0:F3}%", perc);
                        #endregion

                        break;
                    case Model.Analysis.AnalysisType.StepAnalyze:
                        #region Analysis.AnalysisType.StepAnalyze

                        descriptionText += SyreLio.Recorder.ViewModel.Properties.Resources.StepAnalysisDescription;

                        int maxIndx;
                        int pkIndx;
                        // The peak search scans from StatisticIndexMin up to, but not including,
                        // StatisticIndexMax. The strict comparison keeps the first index among
                        // equal maxima in maxIndx.
                        for (pkIndx = maxIndx = signalDisplayData.StatisticIndexMin; pkIndx < signalDisplayData.StatisticIndexMax; pkIndx++)
                        {
                            Y = signalDisplayData.SignalData.DataCollection.GetY(pkIndx);
                            if (Y <= Description) continue;

                            Description = Y;
                            maxIndx = pkIndx;
                        }

                        // Peak height, time to peak and steady state are all measured from the
                        // first sample of the range. The steady state is the last scanned sample,
                        // at StatisticIndexMax - 1.
                        Description = Description - signalDisplayData.SignalData.DataCollection.GetY(signalDisplayData.StatisticIndexMin);
                        double timeToPeak = signalDisplayData.SignalData.DataCollection.GetX(maxIndx) - signalDisplayData.SignalData.DataCollection.GetX(signalDisplayData.StatisticIndexMin);
                        double steadyState = signalDisplayData.SignalData.DataCollection.GetY(signalDisplayData.StatisticIndexMax - 1) - signalDisplayData.SignalData.DataCollection.GetY(signalDisplayData.StatisticIndexMin);
                        // OS is the log of the overshoot ratio (peak - steady)/|steady|, with both
                        // sides clamped to 1e-100 so Log stays finite. The damping is then
                        // sqrt(ln²/(ln²+π²)). Example: start 0, peak 1.2, steady 1.0 gives ln 0.2
                        // = -1.609, squared 2.590, damping sqrt(2.590/12.460)=0.456.
                        double OS = Math.Log(Math.Max(1e-100, (Description - steadyState)) / Math.Max(1e-100, Math.Abs(steadyState)));
                        OS = OS * OS;
                        double overshoot = Math.Sqrt(OS / (OS + 3.141593 * 3.141593));

                        // The variable named overshoot is the value shown in the first row, under
                        // the Damping caption.
                        this.Value1 = string.Format("{0:F3}", overshoot);
                        // Bandwidth is 1/(2·timeToPeak·sqrt(1-overshoot²)) with the denominator
                        // clamped. With damping 0.456 and the peak 0.5 after the start, it gives
                        // 1/(1.0·0.890)=1.124, shown with the Hz unit.
                        double bandwidth = 1 / Math.Max(1e-100, 2 * timeToPeak * Math.Sqrt(1 - overshoot * overshoot));
                        this.Value2 = string.Format("{0:F3}", bandwidth);
                        this.Value3 = string.Format("{0:F3}", Description);
                        this.Value4 = string.Format("{0:F3}", timeToPeak);
                        #endregion

                        break;
                }

                // Description is published only after all values, so a listener sees the new text
                // together with finished results.
                this.Description = descriptionText;
            }
        }

        public string HelpKey
        {
            // A fixed key for the help system, the same for both analysis types.
            get { return "StatisticSignalsView"; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The name passed must match the
        /// bound property name, or the view does not refresh that binding.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        #endregion


    }
}
