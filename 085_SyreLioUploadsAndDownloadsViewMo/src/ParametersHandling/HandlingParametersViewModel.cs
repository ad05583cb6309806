/*
 * View models that move parameter data between a file and target devices: a base class holding the
 * bindable state, and a download subclass. The base keeps the settings, file path, progress flags,
 * result message and output log that the window binds to, with helpers for cancelling, filtering
 * and showing message panels. The download subclass forwards its item list and settings to a
 * source view model, subscribes to that object's events in its constructor and unsubscribes when
 * the window closes. Each finished worker raises a completion event that logs a per-device result.
 * Once no workers and no GMAS progress remain, one overall success, partial or failure message is
 * set.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;

	using SyreLio.Core.Model;
	using SyreLio.Workspace.Model;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.Main.Model;
	using DraleLix.Common.EASComponents;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.Communication.Base;
	using SyreLio.Core.UI.NotifyDirty;
	using SyreLio.Core.UI.DynamicDialog;
	using SyreLio.ErrorProcessing;

	using GalaSoft.MvvmLight.Command;
	using System.IO;
	using DraleLix.Common.EASComponents.Personality;
	using ErrorItem = SyreLio.UploadsAndDownloads.Model.ErrorItem;
	using SyreLio.Tools.Model;
	using SyreLio.Settings.Model;
	using SyreLio.Settings.Model.ToolSettings;

	// Parameters Handling
	public class HandlingParametersViewModel : ToolModel
	{
		public const string PARAMETERS_FILE = "Parameters-file";
		public const string TYPE = "Type";
		public const string NAME = "Name";
		public const string PARENT_NAME = "Parent";
		public const string NETWORKID = "NetworkID";

		public delegate void CrossThreadCallbackShowMessageDialog(string title, string text, System.Windows.Forms.MessageBoxIcon icon, System.Windows.Forms.MessageBoxButtons buttons);

		public GalaSoft.MvvmLight.Command.RelayCommand UpDownloadCommand { get; set; }

		public GalaSoft.MvvmLight.Command.RelayCommand CancelCommand { get; set; }

		public ApplicationParametersToolSettingsModel _settingsModel;
		/// <summary>
		/// Resolved lazily from the current application settings under SettingsID. If no entry
		/// exists, a new model gets its folders reset from the user file settings and is stored
		/// back, so later reads share that instance.
		/// </summary>
		public override ToolSettingsModel SettingsModel
		{
			get
			{
				if (_settingsModel == null)
				{
					SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
					string settingsId = ApplicationParametersToolSettingsModel.SettingsID;

					if (settingsModel.ToolSettings.ContainsKey(settingsId))
					{
						_settingsModel = settingsModel.ToolSettings[settingsId] as ApplicationParametersToolSettingsModel;
					}
					else
					{
						_settingsModel = new ApplicationParametersToolSettingsModel();
						_settingsModel.ResetFolders(settingsModel.UserFilesSettings);
						settingsModel.ToolSettings[settingsId] = _settingsModel;
					}
				}
				return _settingsModel;
			}

			set
			{
				// A value of another settings type becomes null here, so the next get looks it up
				// or creates it again.
				_settingsModel = value as ApplicationParametersToolSettingsModel;
			}
		}

		private string _upDownloadBtnName;
		public string UpDownloadBtnName
		{
			get
			{
				return _upDownloadBtnName;
			}

			set
			{
				_upDownloadBtnName = value;
			}
		}

		private string _browseFileTitle;
		public string BrowseFileTitle
		{
			get
			{
				return _browseFileTitle;
			}

			set
			{
				_browseFileTitle = value;
			}
		}

		private string _upDownloadFilePath;
		/// <summary>
		/// Created with NotifyOnCollectionChanged turned off. The download subclass never uses this
		/// field because it overrides UpDownloadList.
		/// </summary>
		private NotifyDirtyCollection<UploadDownloadViewModel> _upDownloadList = new NotifyDirtyCollection<UploadDownloadViewModel> { NotifyOnCollectionChanged = false };
		public virtual NotifyDirtyCollection<UploadDownloadViewModel> UpDownloadList
		{
			get
			{
				return _upDownloadList;
			}

			set
			{
				_upDownloadList = value;
				OnPropertyChanged("UpDownloadList");
			}
		}

		public string UpDownloadFilePath
		{
			get
			{
				return _upDownloadFilePath;
			}
		   
			set
			{
				_upDownloadFilePath = value;
				OnPropertyChanged("UpDownloadFilePath");
			}
		}

		private ListCollectionView cvsDownloadList;
		public ListCollectionView CvsDownloadList
		{
			get
			{
				return cvsDownloadList;
			}

			set
			{
				cvsDownloadList = value;
				OnPropertyChanged("CvsDownloadList");
			}
		}

		private ListCollectionView lcvSourceTargetList;
		public ListCollectionView LcvSourceTargetList
		{
			get
			{
				return lcvSourceTargetList;
			}

			set
			{
				lcvSourceTargetList = value;
				OnPropertyChanged("LcvSourceTargetList");
			}
		}

		private bool _isInProgress;
		public bool IsInProgress
		{
			get
			{
				return _isInProgress;
			}

			set
			{
				_isInProgress = value;
				OnPropertyChanged("IsInProgress");
			}
		}

		private bool _isWorsapceTreeModelEnabled = true;
		public bool IsWorsapceTreeModelEnabled
		{
			get
			{
				return _isWorsapceTreeModelEnabled;
			}

			set
			{
				_isWorsapceTreeModelEnabled = value;
				OnPropertyChanged("IsWorsapceTreeModelEnabled");
			}
		}
		private bool _isCancelUpDownload;
		public bool IsCancelUpDownload
		{
			get
			{
				return _isCancelUpDownload;
			}

			set
			{
				_isCancelUpDownload = value;
				OnPropertyChanged("IsCancelUpDownload");
			}
		}

		private string _upDownloadMessage;
		public string UpDownloadMessage
		{
			get
			{
				return _upDownloadMessage;
			}

			set
			{
				_upDownloadMessage = value;
				OnPropertyChanged("UpDownloadMessage");
			}
		}

		public Dictionary<string, TargetModel> DriveCommunications = new Dictionary<string, TargetModel>();
		private ObservableCollection<ErrorItem> _upDownloadOutputLogList = new ObservableCollection<ErrorItem>();
		public ObservableCollection<ErrorItem> UpDownloadOutputLogList
		{
			get
			{
				return _upDownloadOutputLogList;
			}

			set
			{
				_upDownloadOutputLogList = value;
				OnPropertyChanged("UpDownloadOutputLogList");
			}
		}

        private bool _isSuccsess;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsSuccess
		{
			get { return _isSuccsess; }
			set
			{
				if (_isSuccsess != value)
				{
					_isSuccsess = value;
					OnPropertyChanged("IsSuccess");
				}
			}
		}

        /// <summary>
        /// True for UploadHandlingParametersViewModel instances, including any subclass of it.
        /// </summary>
        public bool IsUpload => this is UploadHandlingParametersViewModel;

        /// <summary>
        /// Clears the progress flags and sets IsCancelUpDownload. Afterwards Download returns at
        /// once, and WorkerCompleted reports the cancelled message instead of a result. Nothing in
        /// this class clears the flag again. Every item in the list is also marked as cancelled,
        /// with its indeterminate progress stopped.
        /// </summary>
        public void Cancel()
        {
            IsInProgress = false;
            IsWorsapceTreeModelEnabled = true;
            IsCancelUpDownload = true;
            foreach (var model in UpDownloadList)
            {
                model.UpDownloadModel.IsProgressIndeterminate = false;
                model.IsCancelProgress = true;
            }
        }

        public virtual void CloseWindow(Window window)
        {
            if (window == null)
            {
                return;
            }

            window.Close();
        }

        /// <summary>
        /// Predicate for the collection view: an item stays visible only when its
        /// IsSourceForDisplay is true.
        /// </summary>
        public bool Filter(object model)
        {
            var viewModel = model as UploadDownloadViewModel;

                if (viewModel.IsSourceForDisplay)
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Falls back to the resource text for an unknown version when the target is null or its
        /// version is empty or whitespace.
        /// </summary>
        public string GetDeviceVersion(TargetModel target)
        {
            if (target != null && !string.IsNullOrWhiteSpace(target.Version))
            {
                return target.Version;
            }

            return SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.UnknownTargetVersion;
        }

		public void ShowMessageDialog(string title, string text, System.Windows.Forms.MessageBoxIcon icon, System.Windows.Forms.MessageBoxButtons buttons)
		{
			// Runs synchronously on the UI dispatcher, so it can be called from worker threads;
			// the caller waits until the panel call returns.
			System.Windows.Application.Current.Dispatcher.Invoke(() => SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowMessagePanel(title, text, buttons, icon));
		}

		/// <summary>
		/// Retrieves the ID of the network target that matches the given target in the workspace
		/// </summary>
		/// <param name="target">the target</param>
		protected string GetTargetId(TargetModel target)
		{
			// Only targets with a parent GMAS name can match; any other target yields an empty
			// string.
			if (!string.IsNullOrEmpty(target.ParentGMASName))
			{
				// Compares the last dot-separated part of the name, so "A.B.Drive1" matches a
				// workspace target named "Drive1" with the same parent, if that target is a
				// GMASNetworkTargetModel.
				var originalTarget = MainModel.Instance.Workspace.Targets.FirstOrDefault(x => x.Name == target.Name.Split('.').Last() && x.ParentGMASName == target.ParentGMASName && x is GMASNetworkTargetModel);

				if (originalTarget != null)
				{
					return originalTarget.ID.ToString();
				}
			}

			return string.Empty;
		}

        /// <summary>
        /// The base always reports that no path exists; the download subclass overrides this with a
        /// real file check.
        /// </summary>
        public virtual bool CheckPathExists()
        {
            return false;
        }
    }

    /// <summary>
    /// Download view model that wraps a DownloadHandlingParamsSourceVM for its item list, settings
    /// and worker handling. It reacts to the source's events to filter the list, log results and
    /// pick the final message.
    /// </summary>
    public class DownloadHandlingParamsViewModel : HandlingParametersViewModel
	{
		private System.Timers.Timer tm;

		private bool downloadInProgress = false;

		/// <summary>
		/// Reset by Download and set when any worker reports Success. Together with
		/// downloadCompletedSuccessfully it picks between the partial and the failed message.
		/// </summary>
		private bool downloadPartialSuccess = false;

		private DownloadHandlingParamsSourceVM _sourceVM;
		public DownloadHandlingParamsSourceVM SourceVM
		{
			get
			{
				return _sourceVM;
			}
			set
			{
				_sourceVM = value;
				OnPropertyChanged("SourceVM");
			}
		}

		private readonly Dictionary<DeviceType, List<TargetModel>> _targetsByDeviceType = new Dictionary<DeviceType, List<TargetModel>>();

		public UploadDownloadViewModel selectedModel;
		public UploadDownloadViewModel SelectedModel
		{
			get { return selectedModel; }
			set { selectedModel = value; OnPropertyChanged("SelectedModel"); }
		}
		DownloadControlModel downloadControlModel = new DownloadControlModel();
		/// <summary>
		/// Forwards to SourceVM, so the base Cancel loop walks the source's list. SourceVM must
		/// exist before any access, which is why the constructor creates it first.
		/// </summary>
		public override NotifyDirtyCollection<UploadDownloadViewModel> UpDownloadList
		{
			get
			{
				return SourceVM.UpDownloadList;
			}

			set
			{
				SourceVM.UpDownloadList = value;
				OnPropertyChanged("UpDownloadList");
			}
		}

		/// <summary>
		/// Also forwarded to SourceVM, so SetDefaultPath and the source share one settings object.
		/// </summary>
		public override ToolSettingsModel SettingsModel
		{
			get
			{
				return SourceVM.SettingsModel;
			}

			set
			{
				SourceVM.SettingsModel = value;
			}
		}

		public RelayCommand<UploadDownloadViewModel> SourceChangedCommand { get; set; }

		public RelayCommand<Window> CloseWindowCommand { get; private set; }


		public DownloadHandlingParamsViewModel()
		{
			// SourceVM is created first because the overridden list and settings properties and
			// SetDefaultPath all read from it.
			SourceVM = new DownloadHandlingParamsSourceVM() { IsFromDownloadWorkspaceParameters = true};
			// Handlers are attached before InitDataSource runs, so any events that call raises
			// reach this instance.
			SourceVM.SourcesCmbSelectedChangedEvent += SourceVM_SourcesCmbSelectedChanged;
			SourceVM.InitDataChangedEvent += SourceVM_InitDataSourceChanged;
			SourceVM.DownloadErrorEvent += DownloadWorkerCheckError;
			SourceVM.WorkerCompletedEvent += WorkerCompleted;
			// The starting path is the LoadSavePath from the source's settings.
			UpDownloadFilePath = SetDefaultPath();
			UpDownloadBtnName = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadMessage;
			BrowseFileTitle = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadBrowseFileMessage;
			SourceVM.FindMatchSourceToTargets = true;
			SourceVM.InitDataSource(UpDownloadFilePath);
			CloseWindowCommand = new RelayCommand<Window>(CloseWindow);
			UpDownloadCommand = new RelayCommand(Download);
			CancelCommand = new RelayCommand(Cancel);
		}

		/// <summary>
		/// Detaches all four handlers so SourceVM no longer calls into this instance, then closes
		/// the window through the base.
		/// </summary>
		public override void CloseWindow(Window window)
		{
			SourceVM.SourcesCmbSelectedChangedEvent -= SourceVM_SourcesCmbSelectedChanged;
			SourceVM.InitDataChangedEvent -= SourceVM_InitDataSourceChanged;
			SourceVM.DownloadErrorEvent -= DownloadWorkerCheckError;
			SourceVM.WorkerCompletedEvent -= WorkerCompleted;

			base.CloseWindow(window);
		}

		void SourceVM_SourcesCmbSelectedChanged(object sender, EventArgs e)
		{
			// Reapplies filter and sort after the source selection changes. CvsDownloadList must
			// already have been built by the init handler.
			CvsDownloadList.Refresh();
		}

		void SourceVM_InitDataSourceChanged(object sender, EventArgs e)
		{
			// Takes the default WPF view of the source list. Filter and sort are attached only
			// when missing, so repeated init events do not replace them.
			CvsDownloadList = (ListCollectionView)CollectionViewSource.GetDefaultView(this.UpDownloadList);
			if (CvsDownloadList != null)
			{
				if (CvsDownloadList.Filter == null)
				{
					CvsDownloadList.Filter = new Predicate<object>(Filter);
				}

				if (CvsDownloadList.CustomSort == null)
				{
					CvsDownloadList.CustomSort = new SortCustom();
				}
				CvsDownloadList.Refresh();
			}
		}

		public string SetDefaultPath()
		{
			return SourceVM.SettingsModel.LoadSavePath;
		}

		private void Download()
		{
            // Once Cancel has run, the command does nothing.
            if (IsCancelUpDownload)
            {
                return;
            }

			downloadPartialSuccess = false;
			// Starts optimistic; WorkerCompleted clears this flag when a device fails.
			downloadCompletedSuccessfully = true;

			// A false return from the source is reported as a cancelled download.
			if (!SourceVM.Download())
				{
					IsInProgress = false;
					UpDownloadMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadCancelledMessage;
				}
		}
		private void DownloadEndSucess()
		{
			// Reached from WorkerCompleted once all workers and GMAS progress have finished.
			IsInProgress = false;
			// Any Failed device rules out the success message: the partial message shows when
			// other devices succeeded, else the failed message.
			if (downloadCompletedSuccessfully)
			{
				// Example: two devices succeed and none fail, so the success message is set. If
				// one of them fails instead, the partial message is set.
				IsSuccess = true;
				UpDownloadMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.LogFirmwareDownloadCompletedSuccessfully;
			}
			else
			{
				IsSuccess = false;
				if (downloadPartialSuccess == true)
				{
					UpDownloadMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.ParamsDownloadCompletedPartialSuccess;
				}
				else
				{
					UpDownloadMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.ParamsDownloadFailed;
				}
			}
        }

		/// <summary>
		/// Cleared on any Failure status. With no Failed device it selects the success message.
		/// </summary>
		bool downloadCompletedSuccessfully = true;

		public override bool CheckPathExists()
        {
            // True only for a non-empty path to an existing file; any other case shows an error
            // panel and returns false.
            if ((UpDownloadFilePath.Length > 0) && File.Exists(UpDownloadFilePath))
            {
                return true;
            }

            try
            {
                this.ShowMessageDialog(SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadParamsFileTitle, Path.GetFileName(UpDownloadFilePath) + "\n" + SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.FileNotFoundMessage, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);

                return false;
            }
            catch
            {
                // If building the first message throws, for instance when Path.GetFileName rejects
                // the path, the panel is shown without the file name.
                this.ShowMessageDialog(SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadParamsFileTitle, SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.FileNotFoundMessage, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);

                return false;
            }
        }

        private void WorkerCompleted(object sender, EventArgs e)
		{
				// Completion events from anything other than an UploadDownloadWorker are ignored.
				var uw = sender as UploadDownloadWorker;
				if(uw == null)return;
						switch (uw.UploadHandlingParamsVM.UpDownloadModel.Status)
						{
							// A cancelled device is only logged; it changes neither success flag.
							case UpDownloadStaus.Canceled:
						AddMessageToLog(new ErrorItem(uw.UploadHandlingParamsVM.UpDownloadParamsModel.Target.Name, SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.Canceled));
								break;
							// A failure hides the device's progress bar, sets its failed text and
							// rules out the overall success message.
							case UpDownloadStaus.Failure:
						uw.UploadHandlingParamsVM.UploadFailedMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadFailedMessage;
						downloadCompletedSuccessfully = false;
						uw.UploadHandlingParamsVM.IsProgressVisible = false;
						AddMessageToLog(new ErrorItem(uw.UploadHandlingParamsVM.UpDownloadParamsModel.Target.Name, SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.Failed));
						break;
							case UpDownloadStaus.Success:
						downloadPartialSuccess = true;
						// Counts the error entries already logged under this device's name.
						// Example: 3 such entries give the warnings text for a Maestro target and
						// the failed-parameters text for others, each formatted with 3.
						int failedCount = UpDownloadOutputLogList.Count(x => x.IsError && x.Device == uw.UploadHandlingParamsVM.UpDownloadParamsModel.Target.Name);
						string resultMessage;
						if (failedCount == 0)
						{
							resultMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.CompletedSuccessfully;
						}
						else if (uw.UploadHandlingParamsVM.UpDownloadParamsModel.Target.IsMaestro())
						{
							resultMessage = string.Format(SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.CompletedWithWarnings, failedCount);
						}
						else
						{
							resultMessage = string.Format(SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.CompletedXParametersFailed, failedCount);
						}
						AddMessageToLog(new ErrorItem(uw.UploadHandlingParamsVM.UpDownloadParamsModel.Target.Name, resultMessage));
								break;
						}
					// The overall message is set only after the last worker is gone and the GMAS
					// progress is zero. If Cancel ran, the cancelled message is set instead.
					if (SourceVM.WorkersList.Count == 0 && SourceVM.DownloadGmasProgressAmount == 0)
					{
				if (!IsCancelUpDownload)
					DownloadEndSucess();
				else
				{
					UpDownloadMessage = SyreLio.UploadsAndDownloads.ViewModel.Properties.Resource.DownloadCancelledMessage;
				}
			}
		}

		/// <summary>
		/// Error items logged here are the entries the Success branch later counts per device, when
		/// they are flagged IsError.
		/// </summary>
		private void DownloadWorkerCheckError(object sender, UploadDownloadErrorEventArgs e)
		{
			if (e != null)
			{
				AddMessageToLog(e.Error);
			}

		}

		private void AddMessageToLog(ErrorItem error)
		{
			// Runs on the UI dispatcher because the bound log collection must change on the UI
			// thread; worker threads call this and wait.
			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {UpDownloadOutputLogList.Add(error); }));
		}
		
		public override string HelpKey
		{
			get
			{
				// Key that identifies this window's help topic.
				return "DownloadWorkspaceParameters";
			}
		}
	}

}
