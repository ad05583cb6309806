/*
 * Backs a dialog that lists targets blocking an upload or download because a motor is on, a
 * recording is running or a user program is running, and offers a stop action for each group. Each
 * Stop method acts on one list, sets that list to null and then calls CheckDialogNeedsToBeClosed.
 * That check closes the dialog and clears IsCanceled once all three lists are null or empty.
 * Stopping recordings is asynchronous: a DispatcherTimer polls the recording targets once per
 * second, and gives up after a fixed number of ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyreLio.Controls.ViewModel;
using Common.Logging;
using System.Windows.Threading;

namespace SyreLio.Controls.ViewModel
{
    public class CloseSingleAxisUploadDownloadPreventingProcessesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only CheckDialogNeedsToBeClosed sets this to true, and the change notification is what
        /// lets a bound view close the window.
        /// </summary>
        public bool CloseDialogSignal
        {
            get { return closeDialogSignal; }
            set { closeDialogSignal = value; NotifyPropertyChanged("CloseDialogSignal"); }
        }

        private bool closeDialogSignal;
        private string prefixHeaderText;
        private string headerText = "To continue please do the following:";
        /// <summary>
        /// Starts as true, so the dialog reports a cancel unless every list gets cleared.
        /// StopMotors also overwrites it through the out argument for each target.
        /// </summary>
        private bool isCanceled = true;
        private Cursor cursor;

        public string PrefixHeaderText
        {
            get { return prefixHeaderText; }
            set { prefixHeaderText = value; }
        }

        /// <summary>
        /// Puts the prefix on its own line above the header when the prefix is not blank. For
        /// example, prefix "Axis X" gives "Axis X", a newline, and then the header text.
        /// </summary>
        public string HeaderText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(prefixHeaderText))
                    return prefixHeaderText + Environment.NewLine + headerText;

                return headerText;
            }
            set
            {
                headerText = value;
            }
        }
        public bool IsCanceled // return value for the dialog if OK\Cancel
        {
            get { return isCanceled; }
            set { isCanceled = value; }
        }

        public Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; NotifyPropertyChanged("Cursor"); }
        }

        #region Logic

        /// <summary>
        /// The nested ifs mean all three lists must be null or have zero items before IsCanceled is
        /// cleared and the close signal is raised. If any list still holds targets, nothing
        /// changes.
        /// </summary>
        private void CheckDialogNeedsToBeClosed()
        {
            if (this.MotorOnTargets == null || MotorOnTargets.Count == 0)
                if (this.InReocordingTargets == null || InReocordingTargets.Count == 0)
                    if (this.UserProgramRunningTargets == null || UserProgramRunningTargets.Count == 0)
                    {
                        IsCanceled = false;
                        this.CloseDialogSignal = true;
                    }
        }

        #endregion

        #region Targets List

        /// <summary>
        /// The setter raises change events for the matching text and visibility properties, because
        /// those read the backing field. Setting the list to null is how StopMotors marks this
        /// group as handled.
        /// </summary>
        public List<TargetModel> MotorOnTargets
        {
            get { return motorOnTargets; }
            set
            {
                motorOnTargets = value;
                NotifyPropertyChanged("motorOnTargetsString");
                NotifyPropertyChanged("IsMotorOnTargetsVisibile");
                NotifyPropertyChanged("IsOkButtonEnable");
            }
        }
        private List<TargetModel> motorOnTargets;

        /// <summary>
        /// Collapsed when the list is null or empty, so only groups that still have targets are
        /// shown.
        /// </summary>
        public Visibility IsMotorOnTargetsVisibile
        {
            get
            {
                if (this.MotorOnTargets == null)
                    return Visibility.Collapsed;

                if (motorOnTargets.Count == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Joins target names with a comma and a space. For example, targets named A and B give "A,
        /// B", and a null list gives an empty string.
        /// </summary>
        public string motorOnTargetsString
        {
            get
            {
                if (motorOnTargets == null)
                    return string.Empty;

                return string.Join(", ", motorOnTargets.Select(x => x.Name));
            }
        }

        /// <summary>
        /// Works the same way as MotorOnTargets. The timer handler sets it to null once polling
        /// finishes or times out.
        /// </summary>
        public List<TargetModel> InReocordingTargets
        {
            get { return inReocordingTargets; }
            set
            {
                inReocordingTargets = value;
                NotifyPropertyChanged("inReocordingTargetsString");
                NotifyPropertyChanged("InReocordingTargetsVisibile");
                NotifyPropertyChanged("IsOkButtonEnable");
            }
        }
        private List<TargetModel> inReocordingTargets;

        public Visibility InReocordingTargetsVisibile
        {
            get
            {
                if (this.InReocordingTargets == null)
                    return Visibility.Collapsed;

                if (InReocordingTargets.Count == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public string inReocordingTargetsString
        {
            get
            {
                if (inReocordingTargets == null)
                    return string.Empty;

                return string.Join(", ", InReocordingTargets.Select(x => x.Name));
            }
        }

        public List<TargetModel> UserProgramRunningTargets
        {
            get { return userProgramRunningTargets; }
            set
            {
                userProgramRunningTargets = value;
                NotifyPropertyChanged("userProgramRunningTargetsString");
                NotifyPropertyChanged("UserProgramRunningTargetsVisibile");
                this.NotifyPropertyChanged("IsOkButtonEnable");
            }
        }
        private List<TargetModel> userProgramRunningTargets;

        public Visibility UserProgramRunningTargetsVisibile
        {
            get
            {
                if (this.UserProgramRunningTargets == null)
                    return Visibility.Collapsed;

                if (UserProgramRunningTargets.Count == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public string userProgramRunningTargetsString
        {
            get
            {
                if (userProgramRunningTargets == null)
                    return string.Empty;

                return string.Join(", ", UserProgramRunningTargets.Select(x => x.Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Shows the wait cursor, stops each motor-on target through UploadDownloadUtils, then
        /// clears the list and rechecks whether the dialog can close.
        /// </summary>
        public void StopMotors()
        {
            this.Cursor = Cursors.Wait;
            foreach (TargetModel motorModel in this.MotorOnTargets)
            {
                // The out argument writes into the isCanceled field, so after the loop the field
                // holds the value from the last target. CheckDialogNeedsToBeClosed may then reset
                // it to false.
                UploadDownloadUtils.StopSingleAxisMotorOn(motorModel, out this.isCanceled);
            }
            this.MotorOnTargets = null;
            CheckDialogNeedsToBeClosed();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Only raises StopRecordingFlag on targets that are still recording and then returns. The
        /// list is cleared later by the timer handler, not here, and the wait cursor stays on until
        /// TryToCloseRecorderManualy resets it.
        /// </summary>
        public void StopRecordings()
        {
            this.Cursor = Cursors.Wait;
            foreach (TargetModel target in this.InReocordingTargets)
            {
                if (target.IsInRecordingMode)
                    target.StopRecordingFlag = true;
            }

            // Resets the tick counter and stops any earlier timer before creating a new one, so a
            // repeated call does not leave two timers polling the same list.
            currentIteration = 0;
            if (this.timer != null)
                this.timer.Stop();
            this.timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += CheckIfAllTargetsFinishedClosingRecorder;
            timer.Start();

        }
        static readonly ILog log = LogManager.GetLogger(typeof(CloseSingleAxisUploadDownloadPreventingProcessesViewModel));
        /// <summary>
        /// Runs on the dispatcher thread once per tick. It returns early while any target is still
        /// recording or still has its stop flag set, and when all are done it stops the timer and
        /// finishes the same way as on timeout.
        /// </summary>
        private void CheckIfAllTargetsFinishedClosingRecorder(object sender, EventArgs e)
        {
            // With timeout 30, ticks 1 to 30 each raise currentIteration from 0 up to 30 while
            // polling. Tick 31 sees 30 >= 30 and forces the finish, so the wait lasts about 31
            // seconds at most.
            if (currentIteration >= timeout)
            {
                timer.Stop();
                TryToCloseRecorderManualy();

                this.InReocordingTargets = null;
                CheckDialogNeedsToBeClosed();
                return;
            }
            currentIteration++;
            
            // loop over targets
            foreach (TargetModel t in this.InReocordingTargets)
            {
                // if target is still recording, return
                if (t.IsInRecordingMode || t.StopRecordingFlag)
                    return;
            }
            // else stop the timer
            timer.Stop();
            // This must run before the list is set to null, because TryToCloseRecorderManualy
            // loops over InReocordingTargets.
            TryToCloseRecorderManualy();

            this.InReocordingTargets = null;
            CheckDialogNeedsToBeClosed();
        }

        /// <summary>
        /// For x32, ix32, x128 and ix128 targets, it reads "RR" and writes "RR=0" when the reply
        /// parses to a positive integer. Other target types are skipped, and finally the cursor set
        /// by StopRecordings is restored.
        /// </summary>
        private void TryToCloseRecorderManualy()
        {
            foreach (TargetModel t in this.InReocordingTargets)
            {
                switch (t.TargetType)
                {
                    case TargetType.x32:
                    case TargetType.ix32:
                    case TargetType.x128:
                    case TargetType.ix128:
                        string retValue;
                        string info;
                        int rrValue;

                        // The `as` cast relies on targets of these types being
                        // SingleAxisTargetModel instances.
                        if ((t as SingleAxisTargetModel).SendCommandCheckErr("RR", out retValue, out info, 500))
                        {
                            // A reply that is not numeric, or is zero or less, sends nothing more
                            // to the target.
                            if (int.TryParse(retValue, out rrValue) && rrValue > 0)
                            {
                                if ((t as SingleAxisTargetModel).SendCommandCheckErr("RR=0", out retValue, out info, 500))
                                {
                                    log.Error("recorder tool failed to turn the recording process, sending manualy rr=0 also failed with the error = " + info);
                                }
                            }
                        }
                        break;
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Follows the same pattern as StopMotors: stop each target's user program, clear the list,
        /// and recheck whether the dialog can close.
        /// </summary>
        public void StopUserPrograms()
        {
            this.Cursor = Cursors.Wait;
            foreach (TargetModel motorModel in this.UserProgramRunningTargets)
            {
                UploadDownloadUtils.StopSingleAxisUserProgeam(motorModel);
            }
            this.UserProgramRunningTargets = null;
            CheckDialogNeedsToBeClosed();
            this.Cursor = Cursors.Arrow;
        }
  
        private int currentIteration;
        private DispatcherTimer timer;
        /// <summary>
        /// Counted in timer ticks, and with the one-second interval set in StopRecordings this is
        /// about 30 seconds.
        /// </summary>
        private readonly int timeout = 30; // 30 seconds
        

        #endregion
    }
}
