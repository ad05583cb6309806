/*
 * Gates a parameter upload or download, started from a WPF button, on the state of the drives
 * listed in the button's HandlingParametersViewModel. For upload it finds connected single-axis
 * drives with an enabled motor, asks the user to confirm, and sends each one a motor-off command.
 * For download it first rejects targets that have more than one display source. It then collects
 * drives whose motor is on, that are recording or that run a user program, and lists them in a
 * modal dialog. The outcome reaches the view model only through IsCancelUpDownload, IsInProgress
 * and Cancel(). The _viewModel field is set on each click and read by the helper methods.
 */
namespace SyreLio.UploadsAndDownloads.View.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using SyreLio.Core.Base.Threading;
    using SyreLio.Core.Controls.Workspace;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Controls.ViewModel;
    using SyreLio.ErrorProcessing;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.ErrorHandling;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;
    using SyreLio.UploadsAndDownloads.View.Properties;
    using SyreLio.Core.Programs;
    /// <summary>
    /// Behavior for CheckDriveState command that checks if in GMAS output parameters list there are drives that are enabled or that are recording
    /// </summary>
    public class CheckDriveStateBehavior: Behavior<Button>
    {
        #region Fields (1) 

        /// <summary>
        /// ViewModel object that handle UpDownload operations 
        /// </summary>
        private HandlingParametersViewModel _viewModel;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Default constructor
        /// </summary>
        public CheckDriveStateBehavior() 
        {            
        }
       
        #endregion Constructors 

        #region Overrides (2) 

        /// <summary>
        /// Attaches the behavior to an object
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is removed in OnDetaching; a new RoutedEventHandler over the same method
            // compares equal, so the -= there removes this subscription.
            this.AssociatedObject.Click +=
            new RoutedEventHandler(this.AssociatedObject_Click);
        }

        /// <summary>
        /// Detaches the behavior from an object
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Click -=
            new RoutedEventHandler(this.AssociatedObject_Click);
        }

        #endregion Overrides 

        #region Event Handling (1) 

        /// <summary>
        /// Handles the associated button click
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event arguments</param>
        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // The view model is read from the button's DataContext on every click rather than once
            // at attach time, so a changed DataContext is picked up; both check methods depend on
            // this field being set first.
            _viewModel = this.AssociatedObject.DataContext as HandlingParametersViewModel;
            if (_viewModel == null)
            {
                return;
            }
            _viewModel.UpDownloadMessage = "";
            // The cancel flag is raised before any check, so every early return below leaves the
            // operation cancelled; only the success paths clear it.
            _viewModel.IsCancelUpDownload = true;
            if (_viewModel.UpDownloadList.Count == 0)
            {
                return;
            }
            if (!_viewModel.CheckPathExists())
            {
                return;
            }

            if (_viewModel.IsUpload)
            {
                if (this.CheckDriveStateForUpload())
                {
                    _viewModel.IsCancelUpDownload = false;
                }
            }
            else
            {   //Download
                _viewModel.UpDownloadOutputLogList.Clear();
                _viewModel.IsInProgress = true;
                // Groups the display-source entries by target name and keeps every entry after the
                // first in each group, so any result means a target has more than one display
                // source. Example: entries for A, A, B yield only the second A.
                var tmpSourcesForDisplay = (from up in _viewModel.UpDownloadList.Where(up => up.IsSourceForDisplay) group up by (up.UpDownloadParamsModel.Target.Name) into grp from item in grp.Skip(1) select item).ToList();
                if (tmpSourcesForDisplay != null && tmpSourcesForDisplay.Count > 0)
                {
                    string maestroNames = "";
                    foreach (var grp in tmpSourcesForDisplay)
                    {
                        // One line is added per extra entry, so a target with three display
                        // sources appears twice in the message.
                        maestroNames += "\n" + grp.UpDownloadParamsModel.Target.Name + " " + grp.UpDownloadParamsModel.DeviceVersion;
                    }
                    MessagePanel.ShowMessagePanel(Resources.DownloadParametersMessageTitle, Resources.DownloadParametersMessageContent + maestroNames, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                    // IsInProgress was set true just above, so it is reset here while
                    // IsCancelUpDownload stays true.
                    _viewModel.IsInProgress = false;
                    return;
                }
                // The flag is cleared before the drive check, so a failed check stops the download
                // through Cancel() rather than through the flag.
                _viewModel.IsCancelUpDownload = false;
                if (!CheckDriveStateForDownload())
                {
                    _viewModel.Cancel();
                }
            }
        }

        #endregion Event Handling 

        #region Methods (3) 

        /// <summary>
        /// Method that checks the state of the drives in upload parameters list
        /// </summary>
        /// <returns>
        ///   <c>True</c> if current command may proceed, else <c>False</c>
        /// </returns>
        private bool CheckDriveStateForUpload()
        {
            bool isCanceled = false;
            List<TargetModel> motorOnTargets = new List<TargetModel>();
            // Every entry in the list is checked, not only display sources. A drive qualifies when
            // it is a connected SingleAxisTargetModel with no connection error, CheckDriveStatus
            // passes with its parent looked up by ParentGMASName, and its motor is enabled.
            foreach (var up in _viewModel.UpDownloadList)
            {
                var singleAxisTarget = up.UpDownloadParamsModel.Target as SingleAxisTargetModel;
                if (singleAxisTarget != null && singleAxisTarget.Connected && !up.IsConnectionError)
                {
                    if (TargetModelUtils.CheckDriveStatus(singleAxisTarget, MainModel.Instance.Workspace.Targets.GetTarget(singleAxisTarget.ParentGMASName) as MaestroTargetModel) &&
                        singleAxisTarget.CurrentStatus.MotorIsEnabled)
                    {
                         motorOnTargets.Add(singleAxisTarget);
                    }
                }
            }

            if (motorOnTargets.Count > 0)
            {
                // Any answer other than Yes cancels, and no commands are sent.
                isCanceled = !(MessagePanel.ShowWarningMessagePanel(Resources.UploadParametersHandlingTitle, Resources.MotorsEnabledWarning, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes);
                if (!isCanceled)
                {
                    foreach (SingleAxisTargetModel target in motorOnTargets)
                    {
                        string response;
                        DeviceErrorMessage outError;
                        // On the first failure the error is shown and the loop stops; drives
                        // earlier in the list have already received MO=0, and later ones are left
                        // unchanged.
                        if (!target.SendCommandCheckErr("MO=0", out response, out outError, 1000))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(outError);
                            isCanceled = true;
                            break;
                        }
                    }
                }
            }

            // True when no drive had its motor on, or when the user agreed and every MO=0 command
            // succeeded.
            return !isCanceled;
        }

        /// <summary>
        /// Method that checks the state of the drives in download parameters list
        /// </summary>
        /// <returns>
        ///   <c>True</c> if current command may proceed, else <c>False</c>
        /// </returns>
        private bool CheckDriveStateForDownload()
        {
            List<TargetModel> motorOnTargets = new List<TargetModel>();
            List<TargetModel> inReocordingTargets = new List<TargetModel>();
            List<TargetModel> userProgramRunningTargets = new List<TargetModel>();
            // Only display-source entries whose target is not a Maestro are checked. A drive
            // counts only if it is connected, passes CheckDriveStatus and AnalyzeDriveErrorCode
            // returns false. One drive can appear in more than one of the three lists.
            foreach (var up in _viewModel.UpDownloadList.Where(up => up.IsSourceForDisplay && !up.UpDownloadParamsModel.Target.IsMaestro()))
            {
                if (up.UpDownloadParamsModel.Target.Connected)
                {
                    SingleAxisTargetModel singleAxisTarget = up.UpDownloadParamsModel.Target as SingleAxisTargetModel;
                    if (singleAxisTarget != null && TargetModelUtils.CheckDriveStatus(singleAxisTarget, MainModel.Instance.Workspace.Targets.GetTarget(singleAxisTarget.ParentGMASName) as MaestroTargetModel)
                        && !DeviceErrorProcessor.Instance.AnalyzeDriveErrorCode(singleAxisTarget))
                    {
                        if (singleAxisTarget.CurrentStatus.MotorIsEnabled)
                        {
                            motorOnTargets.Add(singleAxisTarget);
                        }
                        // Recording is detected either from the status flag RProgress or from
                        // IsInRecordingMode.
                        if (singleAxisTarget.CurrentStatus.RecordingState == RrFlag.RProgress || singleAxisTarget.IsInRecordingMode)
                        {
                            inReocordingTargets.Add(singleAxisTarget);
                        }
                        if (singleAxisTarget.CurrentStatus.ProgramStatus == ProgramStatus.Running)
                        {
                            userProgramRunningTargets.Add(singleAxisTarget);
                        }
                    }
                }
            }

            // If all three lists are empty, the download proceeds without a dialog.
            if (motorOnTargets.Count > 0 || inReocordingTargets.Count > 0 || userProgramRunningTargets.Count > 0)
            {
                // isCanceled starts true, so the download is treated as cancelled unless the
                // dialog's view model reports otherwise.
                bool isCanceled = true;
                DispatchService.Invoke(new Action(() =>
                    {
                        CloseSingleAxisUploadDownloadPreventingProcessesViewModel closePreventingProcessesViewModel = new CloseSingleAxisUploadDownloadPreventingProcessesViewModel()                                               
                                                                                                                          { 
                                                                                                                             MotorOnTargets = motorOnTargets,
                                                                                                                             InReocordingTargets = inReocordingTargets,
                                                                                                                             UserProgramRunningTargets = userProgramRunningTargets 
                                                                                                                          };

                        CloseSingleAxisUploadDownloadPreventingProcesses msgObj = new CloseSingleAxisUploadDownloadPreventingProcesses()
                                                                                  { 
                                                                                    DataContext = closePreventingProcessesViewModel 
                                                                                  };
                        // The dialog is owned by the window that contains the button, found by
                        // walking its visual tree. ShowDialog is modal, so IsCanceled is read only
                        // after the user closes it.
                        msgObj.Owner = GetWindow();
                        msgObj.ShowDialog();
                        // The dialog's view model holds the user's decision, and it is copied out
                        // inside the dispatched action.
                        isCanceled = closePreventingProcessesViewModel.IsCanceled;
                    }));
                
                return !isCanceled;
            }
            return true;
        }

        /// <summary>
        /// Gets current window
        /// </summary>
        /// <returns>Window object</returns>
        private Window GetWindow()
        {
            DependencyObject parent = AssociatedObject;
            do
            {
                // The loop stops only at a Window, not at the tree root, so the button must sit in
                // a Window's visual tree for this method to return.
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            while (!(parent is Window));
            return parent as Window;
        }
        
        #endregion Methods 
    }
}
