/*
 * Drives a progress dialog from a long-running job. The job calls Begin, then SetText or SetError
 * together with StepTo, Increment or EndlessLoopIncrement, and finally End, while the dialog binds
 * to the notifying properties and to ItemList. Begin and every SetText push their list changes
 * onto the WPF dispatcher with a blocking Invoke, so a worker thread can call them. A private
 * TuningStage, together with IsAborting, ties the job to the single dialog button: the first press
 * of CancelExpertTuningCommand aborts, and a later press, or End, raises CloseDialogSignal for the
 * view to act on. Messages are classified by configured substrings and logged at a matching level.
 */
namespace SyreLio.Core.UI.WPF.ProgressDialog
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Input;

    using Common.Logging;

    using GalaSoft.MvvmLight.Command;

    public class ProgressDialogViewModel : IProgressAccessor, INotifyPropertyChanged
    {
        private delegate void BeginDelegate(int minimum, int maximum);

        private delegate void SetTextDelegate(ProgressListItemModel StatusModel);

        /// <summary>
        /// Stages of the dialog button. Init is the state before Begin, and a press then does
        /// nothing. Begin moves to Cancel, where a press aborts. A press in Cancel moves to Stop,
        /// and End moves to Ended; a press in either of those closes the dialog.
        /// </summary>
        private enum TuningStage
        {
            Init,

            Cancel,

            Stop,

            Ended
        }

        static readonly ILog log = LogManager.GetLogger(typeof(ProgressDialogViewModel));

        /// <summary>
        /// Width of the bar. CurrentProgress is a zero-based offset into it rather than a raw value
        /// inside the caller's range.
        /// </summary>
        private int _maxProgress = 100;

        private BetterObservableCollectionUI<ProgressListItemModel> _itemList = new BetterObservableCollectionUI<ProgressListItemModel>();

        private int _currentProgress;

        private bool _expertTuningStatus;

        private bool closeDialogSignal;

        private string _buttonText;

        private string title;

        public ProgressDialogViewModel()
        {
            this.InitializeComponent();

            // Each resource is a ';'-separated list. SetText(string) checks whether any entry
            // occurs inside the text, using an ordinal, case-sensitive comparison.
            this.FailureMessagePatterns = Properties.Resources.FailureMessagePatterns.Split(new[]{';'});
            this.SuccessMessagePatterns = Properties.Resources.SuccessMessagePatterns.Split(new[] { ';' });
            this.CancelExpertTuningCommand = new RelayCommand<Window>(OnCancelExpertTuning);
        }

        public event EventHandler EndEvent;

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the UI thread has run the body. Any exception
        /// is logged and swallowed, so Begin never throws to the job.
        /// </summary>
        public void Begin (int minimum, int maximum)
        {
            // invoke begin on UI thread
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    this.SetRange(minimum, maximum);
                    this.ExpertTuningStatus = true;
                    // Arms the button so that the next press aborts instead of closing.
                    this.tuningStage = TuningStage.Cancel;
                    // Discards the lines of an earlier run. This happens on the UI thread because
                    // the view binds to the collection.
                    this.ItemList.Clear();
                }
                catch
                {
                    log.Error("Exception in Begin()");
                }

            }));
        }

        public void Begin ()
        {
            Begin(0, 100);
        }

        public void SetRange (int minimum, int maximum)
        {
            // Example: with a range of 20 to 70, MaxProgress becomes 50, and a later StepTo(45)
            // shows 45 - 20 = 25 of 50.
            this.MaxProgress = maximum - minimum;
            this.MinimumRange = minimum;
            this.MaximumRange = maximum;
            this.CurrentProgress = 0;
        }

        public void SetText (string text)
        {
            // Success patterns are checked first, so a text that matches both lists is shown as
            // Done. A text that matches neither gets the model's default type.
            if (this.SuccessMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))
            {
                this.SetText(new ProgressListItemModel(text, StatusDescriptionType.Done));
            }
            else if (this.FailureMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))
            {
                this.SetText(new ProgressListItemModel(text, StatusDescriptionType.Error));
            }
            else 
            {
                this.SetText(new ProgressListItemModel(text));
            }
        }

        public void SetText (ProgressListItemModel StatusModel)
        {
            // Errors are logged as errors, plain text as debug, and headlines and done lines as
            // info. Any other type is added to the list without being logged.
            switch (StatusModel.StatusDescriptionType)
            {
                case StatusDescriptionType.Error: log.Error(StatusModel.StatusDescripton); break;
                case StatusDescriptionType.Text:  log.Debug(StatusModel.StatusDescripton); break;
                case StatusDescriptionType.Headline:
                case StatusDescriptionType.Done:  log.Info(StatusModel.StatusDescripton);  break;
            }
        
        
            // The blocking Invoke keeps the order of calls from the job thread the same as the
            // order of lines in the list.
            Application.Current.Dispatcher.Invoke(new Action(() => this.ItemList.Add(StatusModel)));
        }

        public void SetError(string text)
        {
            // Prefixes the localized error caption to the given text and adds it as an Error line.
            this.SetText(new ProgressListItemModel(String.Format("{0} {1}", SyreLio.Core.Resources.Properties.Resources.ErrorInitialText, text), StatusDescriptionType.Error));
        }

        /// <summary>
        /// Clamps instead of throwing. A value above the range fills the bar, and a value below it
        /// empties the bar; both cases are logged. Once aborting, the call is ignored.
        /// </summary>
        public void StepTo (int val)
        {
            if (this.IsAborting)
            {
                return;
            }

            if (val > this.MaximumRange)
            {
                log.Error(String.Format("ProgressBar Value to Step to {0} exceeded the maximum range {1}", val, this.MaximumRange));
                this.CurrentProgress = this.MaxProgress;
                return;
            }

            if (val < this.MinimumRange)
            {
                log.Error(String.Format("ProgressBar Value to Step to {0} is lower from the minimum range {1}", val, this.MinimumRange));
                this.CurrentProgress = 0;
                return;
            }

            this.CurrentProgress = val - this.MinimumRange; 
        }

        public void Increment (int val)
        {
            if (this.IsAborting)
            {
                return;
            }

            // Not clamped: the value can move past MaxProgress or below zero.
            this.CurrentProgress += val;
        }

        public void EndlessLoopIncrement()
        {
            if (this.IsAborting)
            {
                return;
            }

            // Wraps around for work with no known length. With MaxProgress 100, a value of 100
            // becomes 101 and is then reset to 0.
            this.CurrentProgress = this.CurrentProgress + 1;

            if (this.CurrentProgress > this.MaxProgress)
            {
                this.CurrentProgress = 0;
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls are removed when the calling code is compiled
        /// without DEBUG. DebugMode is therefore set only in debug builds, and the dialog then
        /// stays open after End.
        /// </summary>
        [Conditional("DEBUG")]
        public void IsDebugMode ()
        {
            this.DebugMode = true;
        }

        public void End()
        {
            // After a cancel, End leaves the stage at Stop and does not close the dialog on its
            // own. The user closes it with a second press.
            if (this.IsAborting)
            {
                return;
            }

            try
            {
                // Ended makes the next button press close the dialog, and the button now shows the
                // close text.
                this.tuningStage = TuningStage.Ended;
                this.ButtonText = SyreLio.Core.Resources.Properties.Resources.CloseBtnTxt;
                this.CurrentProgress = this.MaxProgress;

                if (this.EndEvent != null)
                {
                    // Runs the handlers before the close signal is set. An exception thrown by a
                    // handler skips the signal and is only logged.
                    this.EndEvent(this, EventArgs.Empty);
                }

                if (!this.DebugMode)
                {
                    this.CloseDialogSignal = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in End()", ex);
            }
        }

        public void BeforeHandleError()
        {
        }

        /// <summary>
        /// Set by the first cancel press. While it is true, StepTo, Increment, EndlessLoopIncrement
        /// and End do nothing, so the bar stays at the reset value.
        /// </summary>
        public bool IsAborting { get; set; }

        public string[] FailureMessagePatterns { get; set; }

        public string[] SuccessMessagePatterns { get; set; }

        private bool DebugMode { get; set; }

        private int MinimumRange { get; set; }

        private int MaximumRange { get; set; }

        public int MaxProgress
        {
            get
            {
                return this._maxProgress;
            }

            set
            {
                // Raises PropertyChanged only when the value actually changes, unlike the bool and
                // string properties below, which notify on every set.
                if (this._maxProgress != value)
                {
                    this._maxProgress = value;
                    this.OnPropertyChanged("MaxProgress");
                }
            }
        }

        public int CurrentProgress
        {
            get
            {
                return this._currentProgress;
            }

            set
            {
                if (this._currentProgress != value)
                {
                    this._currentProgress = value;
                    this.OnPropertyChanged("CurrentProgress");
                }
            }
        }

        public bool ExpertTuningStatus
        {
            get
            {
                return this._expertTuningStatus;
            }

            set 
            {
                this._expertTuningStatus = value;
                this.OnPropertyChanged("ExpertTuningStatus");
            }
        }

        public bool CloseDialogSignal
        {
            get
            {
                return this.closeDialogSignal;
            }

            set 
            {
                // Notifies even when the value is already true, so a repeated close request
                // reaches the view again.
                this.closeDialogSignal = value;
                this.OnPropertyChanged("CloseDialogSignal");
            }
        }

        public BetterObservableCollectionUI<ProgressListItemModel> ItemList
        {
            get 
            {
                return this._itemList;
            }

            private set
            {
                if (this._itemList != value)
                {
                    this._itemList = value;
                }
                this.OnPropertyChanged("ItemList");
            }
        }

        public string ButtonText
        {
            get
            {
                return this._buttonText;
            }

            set
            {
                this._buttonText = value;
                this.OnPropertyChanged("ButtonText");
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set 
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public ICommand CancelExpertTuningCommand { get; set; }

        public RelayCommand<CancelEventArgs> OnClosingCommand { get; set; }

        private void OnClosingCommandExecuted (CancelEventArgs cancelEventArgs)
        {
            cancelEventArgs.Cancel = false;
        }

        private TuningStage tuningStage { get; set; }
        
        private void OnCancelExpertTuning (Window window)
        {
            // First press during a run: marks the run as aborting, resets the bar and adds an
            // Error line built from the localized cancel text and Title. The window argument is
            // not used.
            if (this.tuningStage == TuningStage.Cancel)
            {
                this.ButtonText = SyreLio.Core.Resources.Properties.Resources.CloseBtnTxt;
                this.IsAborting = true;
                this.tuningStage = TuningStage.Stop;
                this.CurrentProgress = 0;
                this.SetText(new ProgressListItemModel(String.Format(SyreLio.Core.Resources.Properties.Resources.ProgressDialogCanceledText, this.Title), StatusDescriptionType.Error));
            }
            else if (this.tuningStage == TuningStage.Stop || this.tuningStage == TuningStage.Ended)
            {
                // A press in Stop or Ended asks the view to close. A press in Init matches no
                // branch and has no effect.
                this.CloseDialogSignal = true;
            }
        }

        /// <summary>
        /// Starting state. The button shows the cancel text, and the stage is Init until Begin is
        /// called.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonText = SyreLio.Core.Resources.Properties.Resources.CancelBtnTxt;
            this.ExpertTuningStatus = false;
            this.tuningStage = TuningStage.Init;
            this.DebugMode = false;
        }
           

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Exceptions from bound handlers are logged here, so a property set from the job
            // thread never throws back into the job.
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        #endregion
    }
}
