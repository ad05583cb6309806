/*
 * Ribbon panel for device file operations: load, save, reset to factory defaults, and forced
 * upload and download of parameters. Load, reset, upload and download run commands from the
 * command repository, while save runs a SaveDriveAction from the actions repository, all given the
 * tool model. All five buttons share one rule: they are enabled only while the selected drive is
 * connected. EnableButtons recomputes that rule when events are subscribed, when the selected
 * target changes and when a communication event arrives for the selected target. The communication
 * subscription is made once, in the constructor.
 */
using System.Windows;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Controller.Action;
using System;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class FilePanel : TunerPanelBase
    {
        #region Members
        /// <summary>
        /// Enable flags for the five commands. EnableButtons always sets all of them to the same
        /// value.
        /// </summary>
        public bool _loadInDeviceCommandCanExec;
        public bool _saveInDeviceCommandCanExec;
        public bool _resetFactoryDefaultsCommandCanExec;
        public bool _uploadParameterCommandCanExec;
        public bool _downloadParameterCommandCanExec;
        #endregion Members

        #region Properties

        public override bool IsVisibility
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get { return "FilePanel"; }
        }
        #endregion Properties

        #region Commands

        public ICommand LoadInDeviceCommand { get; set; }
        public ICommand SaveInDeviceCommand { get; set; }
        public ICommand ResetFactoryDefaultsCommand { get; set; }
        public ICommand UploadParameterCommand { get; set; }
        public ICommand DownloadParameterCommand { get; set; }

        #endregion Commands

        #region Constructor

        public FilePanel()
        {
            LoadInDeviceCommand = new RelayCommand(LoadInDeviceCommandExec, LoadInDeviceCommandCanExec);
            SaveInDeviceCommand = new RelayCommand(SaveInDeviceCommandExec, SaveInDeviceCommandCanExec);
            ResetFactoryDefaultsCommand = new RelayCommand(ResetFactoryDefaultsCommandExec, ResetFactoryDefaultsCommandCanExec);
            UploadParameterCommand = new RelayCommand(UploadParameterCommandExec, UploadParameterCommandCanExec);
            DownloadParameterCommand = new RelayCommand(DownloadParameterCommandExec, DownloadParameterCommandCanExec);

            // Subscribes through the Prism event aggregator with ThreadOption.UIThread, so
            // SelectedTarget_CommunicationEvent runs on the UI thread.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }
		#endregion Constructor

        #region RelayCommands
		#region LoadInDeviceCommand
		private void LoadInDeviceCommandExec()
		{
			ICommand command = CommandRepository.Instance.GetCommand(typeof(LoadCommand));
			command.Execute(ToolModel);
		}
		#endregion LoadInDeviceCommand

        #region SaveInDeviceCommand
        /// <summary>
        /// Saving goes through SaveDriveAction from the actions repository instead of a repository
        /// command.
        /// </summary>
        private void SaveInDeviceCommandExec()
        {
            SaveDriveAction action = ActionsRepository.Instance.GetIAction(typeof(SaveDriveAction)) as SaveDriveAction;

            action.Execute(ToolModel);
        }
        #endregion SaveInDeviceCommand
        
        #region ResetFactoryDefaultsCommand
        private void ResetFactoryDefaultsCommandExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ResetCommand));
            command.Execute(ToolModel);
        }
        #endregion ResetFactoryDefaultsCommand

        #region UploadParameterCommand
        private void UploadParameterCommandExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ForceUploadCommand));
            command.Execute(ToolModel);
        }
        #endregion UploadParameterCommand

        #region DownloadParameterCommand
        /// <summary>
        /// Only download brackets its command with AllFocused true and false; the other file
        /// commands run without it.
        /// </summary>
        private void DownloadParameterCommandExec()
        {
            ToolModel.AllFocused = true;
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ForceDownloadCommand));
            command.Execute(ToolModel);
            ToolModel.AllFocused = false;
        }
        #endregion DownloadParameterCommand
        #region Can exec functions
        private bool LoadInDeviceCommandCanExec()
        {
            return _loadInDeviceCommandCanExec;
        }
        private bool SaveInDeviceCommandCanExec()
        {
            return _saveInDeviceCommandCanExec;
        }

        private bool ResetFactoryDefaultsCommandCanExec()
        {
            return _resetFactoryDefaultsCommandCanExec;
        }

        private bool UploadParameterCommandCanExec()
        {
            return _uploadParameterCommandCanExec;
        }

        private bool DownloadParameterCommandCanExec()
        {
            return _downloadParameterCommandCanExec;
        }
        #endregion Can exec functions
        #endregion RelayCommands
		/// <summary>
		/// Refreshes button state each time the base subscribes tool-model events, so the panel
		/// reflects the drive's current connection.
		/// </summary>
		protected override void SubscribeToolModelEvents()
		{
			base.SubscribeToolModelEvents();
			EnableButtons();
		}

		/// <summary>
		/// Base handling runs first, then button state is recomputed from SelectedDrive.
		/// </summary>
		protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
		{
			base.ToolModel_SelectedTargetChanged(sender, eventArgs);

			EnableButtons();
		}
        /// <summary>
        /// Only events for the currently selected target, compared by reference, trigger a refresh.
        /// Events for other targets, or with no target, are ignored.
        /// </summary>
        private void SelectedTarget_CommunicationEvent(CommunicationEventData data)
        {
            if (ToolModel != null && data.TargetModel != null &&
                data.TargetModel == ToolModel.SelectedTarget)
            {
                EnableButtons();
            }
        }
        /// <summary>
        /// Dispatcher.Invoke runs the update synchronously on the UI thread. Every flag takes the
        /// drive's connection state, so a null or unconnected drive disables all five buttons.
        /// CanExecuteChanged is raised afterwards so bound buttons query the can-execute functions
        /// again.
        /// </summary>
        private void EnableButtons()
       {
           Application.Current.Dispatcher.Invoke(() =>
                {
                    var isDriveConnected = ((ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected));
                    _resetFactoryDefaultsCommandCanExec = isDriveConnected;
                    _loadInDeviceCommandCanExec = isDriveConnected;
                    _saveInDeviceCommandCanExec = isDriveConnected;
                    _downloadParameterCommandCanExec = isDriveConnected;
                    _uploadParameterCommandCanExec = isDriveConnected;
                    RaiseCanExecuteChanged(LoadInDeviceCommand);
                    RaiseCanExecuteChanged(SaveInDeviceCommand);
                    RaiseCanExecuteChanged(ResetFactoryDefaultsCommand);
                    RaiseCanExecuteChanged(UploadParameterCommand);
                    RaiseCanExecuteChanged(DownloadParameterCommand);
                });
        }

        /// <summary>
        /// Only RelayCommand instances are notified; any other ICommand is skipped.
        /// </summary>
        private static void RaiseCanExecuteChanged(ICommand command)
        {
            var relay = command as RelayCommand;
            if (relay != null)
            {
                relay.RaiseCanExecuteChanged();
            }
        }
    }
}
