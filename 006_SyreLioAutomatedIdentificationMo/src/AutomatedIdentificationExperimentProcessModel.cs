/*
 * Acts as the progress sink for an identification run and also as its process-state model. Status
 * text enters through either SetText overload. The string form classifies the text by substring
 * match against success and failure patterns. The model form logs it at a level picked by its
 * type, then appends it to StatusList on the dispatcher. Begin clears an abort flag and Abort sets
 * it, read through IsAborting; End raises EndEvent, and BeforeHandleError settles the stopping and
 * running state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using Common.Logging;
using SyreLio.Recorder.Model;

namespace SyreLio.AutomatedIdentification.Model
{
    public class AutomatedIdentificationExperimentProcessModel : ExperimentProcessModel, IProgressAccessor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationExperimentProcessModel));

        ObservableCollection<ProgressListItemModel> _statusList = new ObservableCollection<ProgressListItemModel>();
        public ObservableCollection<ProgressListItemModel> StatusList
        {
            get { return _statusList; }
            set
            {
                if (this._statusList != value)
                {
                    this._statusList = value;
                    base.OnPropertyChanged("StatusList");
                }
            }
        }

        public event EventHandler SingleExperimentRunningChanged;
        bool _singleExperimentRunning;
        /// <summary>
        /// Raises PropertyChanged and then SingleExperimentRunningChanged, only when the value
        /// actually changes; BeforeHandleError reads it to decide whether to mark the run done.
        /// </summary>
        public bool SingleExperimentRunning
        {
            get { return _singleExperimentRunning; }
            set
            {
                if (_singleExperimentRunning != value)
                {
                    _singleExperimentRunning = value;
                    base.OnPropertyChanged("SingleExperimentRunning");
                    if (SingleExperimentRunningChanged != null)
                        SingleExperimentRunningChanged(this, EventArgs.Empty);
                }
            }
        }

        VelocityGeneralDataModel _velocityGeneralData = new VelocityGeneralDataModel();
        public VelocityGeneralDataModel VelocityGeneralData { get {return _velocityGeneralData;} }

        RecorderToolModel _recorederModel = new RecorderToolModel { AllowSaveRecordingSetups = false };
        public RecorderToolModel RecorderModel { get { return _recorederModel; } }

        public AutomatedIdentificationExperimentProcessModel()
        {
            // Each resource string is split at every semicolon into substrings that
            // SetText(string) matches ordinally, so matching is case-sensitive.
            FailureMessagePatterns = Properties.Resources.FailureMessagePatterns.Split(';');
            SuccessMessagePatterns = Properties.Resources.SuccessMessagePatterns.Split(';');
        }
        public event EventHandler EndEvent;
        public void Begin(int minimum, int maximum)
        {
            // minimum and maximum are unused; the only effect is to clear a previous abort request
            // before a new run.
            isAborting = false;
        }
        public void Begin()
        {
            Begin(0, 100);
        }
        public void SetRange(int minimum, int maximum)
        {
     
        }

        private delegate void SetTextDelegate(ProgressListItemModel StatusModel);

        public void SetText(ProgressListItemModel StatusModel)
        {
            // OnlyLog is logged as Error, MessageDisplay as Debug, and OnlyStatusList and
            // ClearMessageDisplay as Info; any other type is not logged but is still listed.
            switch (StatusModel.StatusDescriptionType)
            {
                case StatusDescriptionType.OnlyLog:
                    log.Error(StatusModel.StatusDescripton);
                    break;
                case StatusDescriptionType.MessageDisplay:
                    log.Debug(StatusModel.StatusDescripton);
                    break;
                case StatusDescriptionType.OnlyStatusList:
                case StatusDescriptionType.ClearMessageDisplay:
                    log.Info(StatusModel.StatusDescripton);
                    break;
            }

            // The observable collection is changed through DispatchService so its change notices
            // fire on the dispatcher thread, whatever thread reported the text.
            DispatchService.Invoke(() => StatusList.Add(StatusModel));
        }

        public void SetError(string text)
        {
            // Prefixes the text with the resource error lead-in and routes it as OnlyLog, so it is
            // logged at Error level.
            SetText(new ProgressListItemModel(string.Format("{0} {1}",Properties.Resources.ErrorInitialText, text), StatusDescriptionType.OnlyLog));
        }


        public void StepTo(int val)
        {
        }

        public void Increment(int val)
        {
        }

        public void EndlessLoopIncrement()
        {
        }

        public void End()
        {
            try
            {
                // Handler exceptions are logged and swallowed, so End does not throw back to the
                // progress caller.
                if (EndEvent != null)
                    EndEvent(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                log.Error("Exception in End()", ex);
            }
        }

        public void BeforeHandleError()
        {
            DispatchService.Invoke(() =>
            {
                IsStopping = false;
                // During a single experiment the overall state is left alone; otherwise the run is
                // marked RunningDone.
                if (!SingleExperimentRunning)
                {
                    ExperimentState = ExperimentState.RunningDone;
                }
            });
        }
        private bool isAborting;
        public void Abort()
        {
            isAborting = true;
        }
        public bool IsAborting { get { return isAborting; } }

        public string[] FailureMessagePatterns { get; set; }
        public string[] SuccessMessagePatterns { get; set; }

        /// <summary>
        /// Sets the status of the matching process
        /// </summary>
        /// <param name="text"></param>
        public void SetText(String text)
        {
            // Success patterns are checked first, so text containing both a success and a failure
            // pattern becomes ClearMessageDisplay; text matching neither goes through the
            // one-argument constructor.
            if(SuccessMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))    
            {
                SetText(new ProgressListItemModel(text, StatusDescriptionType.ClearMessageDisplay));
            }
            else if(FailureMessagePatterns.Any(pattern => text.IndexOf(pattern, StringComparison.Ordinal) != -1))
            {
                SetText(new ProgressListItemModel(text, StatusDescriptionType.OnlyLog));
            }
            else
            {
                SetText(new ProgressListItemModel(text));
            }
        }
    }
}
