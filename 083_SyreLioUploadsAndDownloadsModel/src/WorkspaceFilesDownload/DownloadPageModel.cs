using System;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.WPF.ProgressDialog;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// Model of the download page of the workspace files download: the stages to run, the stage
    /// that runs now, the status of the whole run and the log the stages write to.
    /// </summary>
    public class DownloadPageModel : WFDPageModelBase
    {
        private const int MAX_PROGRESS = 100;

        private readonly ObservableCollection<StageModelDownload> _stagesList = new ObservableCollection<StageModelDownload>();
        private readonly ObservableCollection<ProgressListItemModel> _statusList = new ObservableCollection<ProgressListItemModel>();
        private StageModelDownload _currentStage;
        private ProcessStatusEnum _downloadStatus = ProcessStatusEnum.NotRun;
        private int _currentProgress;

        /// <summary>
        /// Raised when DownloadStatus changes.
        /// </summary>
        public event EventHandler StatusChangedEvent;

        /// <summary>
        /// Raised when the run is to be ended as done.
        /// </summary>
        public event EventHandler IsDoneEvent;

        /// <summary>
        /// Raised by Abort, when the user stops the run.
        /// </summary>
        public event EventHandler ClosingEvent;

        public DownloadPageModel()
        {
            // One stage per download phase, in the order they run.
            _stagesList.Add(new ExtendedStageModelDownload(DownloadStageEnum.Firmware));
            _stagesList.Add(new ExtendedStageModelDownload(DownloadStageEnum.DeviceParameters));
            _stagesList.Add(new ExtendedStageModelDownload(DownloadStageEnum.UserPrograms));
            _stagesList.Add(new ExtendedStageModelDownload(DownloadStageEnum.GmasUserFiles));
            foreach (var stage in _stagesList)
            {
                stage.DownloadThisPhaseChanged += (s, e) => OnDirtyChanged();
            }
        }

        public ObservableCollection<StageModelDownload> StagesList
        {
            get { return _stagesList; }
        }

        public ObservableCollection<ProgressListItemModel> StatusList
        {
            get { return _statusList; }
        }

        public StageModelDownload CurrentStage
        {
            get { return _currentStage; }
            set
            {
                if (_currentStage != value)
                {
                    _currentStage = value;
                    OnPropertyChanged("CurrentStage");
                }
            }
        }

        public ProcessStatusEnum DownloadStatus
        {
            get { return _downloadStatus; }
            set
            {
                if (_downloadStatus != value)
                {
                    _downloadStatus = value;
                    OnPropertyChanged("DownloadStatus");
                    if (StatusChangedEvent != null)
                    {
                        StatusChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        public int CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }
            }
        }

        public int MaxProgress
        {
            get { return MAX_PROGRESS; }
        }

        /// <summary>
        /// Shows only the stages whose phase is chosen on the general settings page.
        /// </summary>
        public void RefreshVisibleStagesList(GeneralSettingsModel generalModel, bool onInit)
        {
            foreach (var stage in _stagesList)
            {
                switch (stage.Stage)
                {
                    case DownloadStageEnum.Firmware: stage.IsVisible = generalModel.IsFirmware; break;
                    case DownloadStageEnum.DeviceParameters: stage.IsVisible = generalModel.IsParametersHandling; break;
                    case DownloadStageEnum.UserPrograms: stage.IsVisible = generalModel.IsUserPrograms; break;
                    case DownloadStageEnum.GmasUserFiles: stage.IsVisible = generalModel.IsGmasUserFiles; break;
                }
            }

            // A phase chosen or dropped by the user is an unsaved change; the first fill is not.
            if (!onInit)
            {
                OnDirtyChanged();
            }
        }

        /// <summary>
        /// Starts the progress of a stage.
        /// </summary>
        public void Begin()
        {
            CurrentProgress = 0;
        }

        /// <summary>
        /// Ends the progress of a stage.
        /// </summary>
        public void End()
        {
            CurrentProgress = MAX_PROGRESS;
        }

        /// <summary>
        /// Tells the running stage that the user stopped the run.
        /// </summary>
        public void Abort()
        {
            if (ClosingEvent != null)
            {
                ClosingEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Moves the progress on when the length of the work is unknown; it starts over when full.
        /// </summary>
        public void EndlessLoopIncrement()
        {
            CurrentProgress = CurrentProgress >= MAX_PROGRESS ? 0 : CurrentProgress + 1;
        }

        public void AddHeadline(string text)
        {
            SetText(new ProgressListItemModel(text, StatusDescriptionType.Headline));
        }

        public void SetText(string text)
        {
            SetText(new ProgressListItemModel(text));
        }

        public void SetText(ProgressListItemModel item)
        {
            // Stages write from the download thread, and the list is bound.
            DispatchService.Invoke(() => _statusList.Add(item));
        }

        public void SetImportant(string text)
        {
            SetText(new ProgressListItemModel(text, StatusDescriptionType.Important));
        }

        public void SetDone(string text)
        {
            SetText(new ProgressListItemModel(text, StatusDescriptionType.Done));
        }

        /// <summary>
        /// Logs an error and marks the running stage as failed.
        /// </summary>
        public void SetError(string text)
        {
            SetErrorWithoutFailedStage(text);
            if (CurrentStage != null)
            {
                CurrentStage.Error = true;
            }
        }

        /// <summary>
        /// Logs an error and leaves the running stage as it is.
        /// </summary>
        public void SetErrorWithoutFailedStage(string text)
        {
            SetText(new ProgressListItemModel(text, StatusDescriptionType.Error));
        }
    }
}
