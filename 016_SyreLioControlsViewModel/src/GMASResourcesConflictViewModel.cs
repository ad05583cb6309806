/*
 * Drives a dialog shown when a Maestro target's resources conflict with the workspace. It offers
 * upload, download, a new EtherCAT configuration or a disconnect. The constructor picks the mode:
 * an EtherCAT Maestro with no Config.xml in the workspace resource folder gets
 * UploadOrNewConfiguration, and every other target gets SelectAction. Upload and download save the
 * workspace, subscribe to the events of a shared UpDownloadModel and start an injected action. The
 * success or failure callback then unsubscribes and raises CloseTrigger. PerformedAction records
 * what the user chose, so the caller can read it after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Controls.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Common.Logging;

namespace SyreLio.Controls.ViewModel
{
    public class GMASResourcesConflictViewModel : INotifyPropertyChanged, IHelpService
    {
        #region Properties

        public MaestroTargetModel Target
        {
            get;
            private set;
        }

        /// <summary>
        /// These three actions are injected through the constructor, and the upload and download
        /// actions receive the UpDownloadModel built there.
        /// </summary>
        private IActionBase SaveWorkspace;
        private IActionBaseExt<UpDownloadModel> UploadResourcesFile;
        private IActionBaseExt<UpDownloadModel> DownloadResourcesFile;

        public UpDownloadModel UpDownloadModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned only in the constructor, so the two visibility properties that depend on it
        /// never change and raise no notifications.
        /// </summary>
        private GMASResourcesConflictModes mode;
        public GMASResourcesConflictModes Mode
        {
            get { return this.mode; }
            private set { this.mode = value; }
        }

        /// <summary>
        /// Stays None when the user disconnects or closes without choosing. It is set before any
        /// work starts, so it reflects the choice even if that work then fails.
        /// </summary>
        private GMASResourcesConflicPreformedActions performedAction = GMASResourcesConflicPreformedActions.None;
        public GMASResourcesConflicPreformedActions PerformedAction
        {
            get { return this.performedAction; }
            private set { this.performedAction = value; }
        }

        public Visibility IsDownloadResourcesVisible
        {
            get
            {
                if (this.Mode == GMASResourcesConflictModes.SelectAction)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility IsNewEthVisible
        {
            get
            {
                if (this.Mode == GMASResourcesConflictModes.UploadOrNewConfiguration)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        private Visibility isProgressbarVisible = Visibility.Collapsed;
        public Visibility IsProgressbarVisible
        {
            get { return this.isProgressbarVisible; }
            set
            {
                this.isProgressbarVisible = value;
                this.NotifyPropertyChanged("IsProgressbarVisible");
            }
        }

        /// <summary>
        /// While false, GetIsIdle makes every command's can-execute return false, which blocks a
        /// second action while one is running.
        /// </summary>
        private bool isIdle = true;
        public bool IsIdle
        {
            get { return this.isIdle; }
            set
            {
                this.isIdle = value;
                this.NotifyPropertyChanged("IsIdle");
            }
        }

        private Boolean GetIsIdle()
        {
            return IsIdle;
        }

        private string progressStage;
        public string ProgressStage
        {
            get { return progressStage; }
            set
            {
                this.progressStage = value;
                NotifyPropertyChanged("ProgressStage");
            }
        }

        private int progressPrecent;
        public int ProgressPrecent
        {
            get { return progressPrecent; }
            set
            {
                this.progressPrecent = value;
                NotifyPropertyChanged("ProgressPrecent");
            }
        }

        /// <summary>
        /// Set to true on success, on failure, on disconnect and when switching to a new EtherCAT
        /// configuration; the view watches it to close.
        /// </summary>
        private bool closeTrigger;
        public bool CloseTrigger
        {
            get { return this.closeTrigger; }
            set { this.closeTrigger = value; this.NotifyPropertyChanged("CloseTrigger"); }
        }

        #endregion
                
        public RelayCommand UploadResourcesCommand { get; set; }
        public RelayCommand DownloadResourcesCommand { get; set; }
        public RelayCommand NewEthConfigurationCommand { get; set; }
        public RelayCommand DisconnectCommand { get; set; }

        /// <summary>
        /// The order matters: Target is assigned first because CheckIfConfigFileExist builds the
        /// folder path from Target.Name.
        /// </summary>
        public GMASResourcesConflictViewModel(MaestroTargetModel target, IActionBase saveWorkspaceAction , IActionBaseExt<UpDownloadModel> uploadResourceFileAction, IActionBaseExt<UpDownloadModel> downloadResourceFileAction)
        {
            this.Target = target;
            bool isConfigFileMissing = this.Target.IsEthercatMaestro() && !CheckIfConfigFileExist();
            Mode = isConfigFileMissing ? GMASResourcesConflictModes.UploadOrNewConfiguration : GMASResourcesConflictModes.SelectAction;
            this.SaveWorkspace = saveWorkspaceAction;
            this.UploadResourcesFile = uploadResourceFileAction;
            this.DownloadResourcesFile = downloadResourceFileAction;
            this.UploadResourcesCommand = new RelayCommand(UploadResources, GetIsIdle);
            // Only one of DownloadResourcesCommand and NewEthConfigurationCommand is created, and
            // the other stays null for the chosen mode.
            if (this.Mode == GMASResourcesConflictModes.SelectAction)
            {
                this.DownloadResourcesCommand = new RelayCommand(DownloadResources, GetIsIdle);
            }
            else
            {
                this.NewEthConfigurationCommand = new RelayCommand(NewEthConfiguration, GetIsIdle);
            }
            this.DisconnectCommand = new RelayCommand(Disconnect, GetIsIdle);

            // One model is shared by both transfer directions. It carries the target and the
            // workspace resource folder as its path.
            this.UpDownloadModel = new UpDownloadModel();
            this.UpDownloadModel.Target = this.Target;
            this.UpDownloadModel.Path = GetGMASResourcePath();
           
        }

        /// <summary>
        /// A failure to save the workspace is shown to the user but does not stop the upload.
        /// Events are subscribed before Execute so progress and completion reports are caught.
        /// </summary>
        private void UploadResources()
        {
            PerformedAction = GMASResourcesConflicPreformedActions.Upload;
            this.IsIdle = false;
            this.IsProgressbarVisible = System.Windows.Visibility.Visible;
            try
            {
                SaveWorkspace.Execute();
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IoError, true, "CannotSaveTheWorkspace", new string[] { ex.Message });
            }
            this.RegisterModelEvents();
            UploadResourcesFile.Execute(this.UpDownloadModel);
        }

        /// <summary>
        /// Same sequence as UploadResources, except it records Download and runs the download
        /// action.
        /// </summary>
        private void DownloadResources()
        {
            PerformedAction = GMASResourcesConflicPreformedActions.Download;
            this.IsIdle = false;
            this.IsProgressbarVisible = System.Windows.Visibility.Visible;
            try
            {
                SaveWorkspace.Execute();
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IoError, true, "CannotSaveTheWorkspace", new string[] { ex.Message });
            }
            this.RegisterModelEvents();
            DownloadResourcesFile.Execute(this.UpDownloadModel); 
            
        }

        /// <summary>
        /// Disconnects first and closes this dialog, then runs the "NewEtherCATConfigCommand"
        /// command from the repository with a tree node that wraps the target. If the command is
        /// not registered, nothing more happens.
        /// </summary>
        private void NewEthConfiguration()
        {
            this.Target.Disconnect();
            PerformedAction = GMASResourcesConflicPreformedActions.EthConfig;
            WorkspaceTreeNodeModel targetNode = new WorkspaceTreeNodeModel();
            targetNode.Target = this.Target;
            this.CloseTrigger = true;
            // Call the command newEtherCAT
            ICommand newEhterCATCommand = CommandRepository.Instance.GetCommand("NewEtherCATConfigCommand");
            if (newEhterCATCommand != null)
            {
                newEhterCATCommand.Execute(targetNode);
            }
        }

        /// <summary>
        /// Resets PerformedAction to None so the caller sees that no resource action was taken.
        /// </summary>
        private void Disconnect()
        {
            PerformedAction = GMASResourcesConflicPreformedActions.None;
            this.Target.Disconnect();
            this.CloseTrigger = true;
        }

        /// <summary>
        /// Drops the last two segments of the settings path and appends Targets, the target name
        /// and Resources. For example, C:\Ws\Settings\a.xml with target T1 gives
        /// C:\Ws\Targets\T1\Resources.
        /// </summary>
        private string GetGMASResourcePath()
        {
            string[] directories = MainModel.Instance.Workspace.SettingsPath.Split('\\');

            string workspacePath = string.Join("\\", directories, 0, directories.Length - 2);

            workspacePath = Path.Combine(workspacePath, "Targets");

            workspacePath = Path.Combine(workspacePath, this.Target.Name);

            return Path.Combine(workspacePath, "Resources");
        }

        /// <summary>
        /// Checks only for the file Config.xml inside the resource folder; any other content of the
        /// folder is ignored.
        /// </summary>
        private bool CheckIfConfigFileExist()
        {
            string destinationPath = Path.Combine(this.GetGMASResourcePath(), "Config.xml");
            return File.Exists(destinationPath);
        }

        static readonly ILog log = LogManager.GetLogger(typeof(GMASResourcesConflictViewModel));
        /// <summary>
        /// Paired with UnRegisterModelEvents, which each completion callback calls, so running
        /// another transfer does not stack duplicate handlers.
        /// </summary>
        private void RegisterModelEvents()
        {
            this.UpDownloadModel.StatusFailure += OnFailure;
            this.UpDownloadModel.StatusSuccess += OnSucces;
            this.UpDownloadModel.UpdateProgressParam += OnProgress;
        }

        private void UnRegisterModelEvents()
        {
            this.UpDownloadModel.StatusFailure -= OnFailure;
            this.UpDownloadModel.StatusSuccess -= OnSucces;
            this.UpDownloadModel.UpdateProgressParam -= OnProgress;
        }

        /// <summary>
        /// Runs for upload and download failures alike: it unsubscribes, disconnects the target and
        /// closes the dialog.
        /// </summary>
        public void OnFailure()
        {
            log.Error("Failed to download resource file");
            this.UnRegisterModelEvents();
            this.Target.Disconnect();
            this.CloseTrigger = true;
        }

        public void OnSucces()
        {
            this.UnRegisterModelEvents();
            this.CloseTrigger = true;
        }

        /// <summary>
        /// Copies the stage text and percentage to the bound properties, and the end flag is
        /// ignored.
        /// </summary>
        public void OnProgress(string description, int percent, Boolean end)
        {
            ProgressStage = description;
            ProgressPrecent = percent;
        }

        #region Notify/Notifible Support
        
        /// <summary>
        /// Occurs when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify Property Changed event
        /// </summary>
        /// <param name="propertyName">Name of property value that changed</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 
	
        /// <summary>
        /// Implemented explicitly, so the fixed help key is visible only through the IHelpService
        /// interface.
        /// </summary>
        string IHelpService.HelpKey 
        {
            get 
            {
                return "GmasResourceCoordinator";
            }
        }
    }
}
