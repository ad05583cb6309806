using System;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Communication.Base;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Elements;
using SyreLio.Workspace.Model.WorkspaceTree;
using System.ComponentModel;
using SyreLio.Communication.GMAS;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.Core.UI;
using System.Threading;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action.Properties;

namespace SyreLio.Workspace.Action
{
	/// <summary>
	/// the action resets the maestro. It wait for the maestro to come out of
	/// reset mode. 
	/// it returns ResetGmasStatus in the event: RecoverdFromReset: ok
	/// FailedToRecover: timeout, exception or a critical error
	/// </summary>
	public partial class ResetMaestroAction : IActionBaseExt<TargetModel>
	{
		/// <summary>
		/// Shared logger for every instance of this action.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(typeof(ResetMaestroAction));

		/// <summary>
		/// Seconds slept between recovery checks in DoWork.
		/// </summary>
		private readonly int TIME_Interval = 1; // [sec] 
		/// <summary>
		/// Upper bound on recovery checks; with a 1 second interval this gives about 30 seconds,
		/// e.g. 30 checks of 1 sec each.
		/// </summary>
		private readonly int TIMEOUT = 30; //[sec]

		/// <summary>
		/// Number of recovery checks done so far; reset to zero on every Execute so a second reset
		/// gets the full timeout again.
		/// </summary>
		private int TimeoutCount;
        BackgroundWorker _worker;
		MaestroTargetModel maestro;
		private LoadingControl _loading;

        public event EventHandler<ResetGmasEventArgs> ResetStatus;


        #region IActionBaseExt implementation
        /// <summary>
        /// Stops polling, checks the target can be reset, sends the reset command and then polls
        /// for recovery on a background worker while a loading dialog is shown. Every early exit
        /// raises ResetNotExecute or MMCLibFailed before returning.
        /// </summary>
        public void Execute(TargetModel param)
        {
			// Must be cleared before the worker starts, since DoWork counts up from this value.
			TimeoutCount = 0;

			maestro = param as MaestroTargetModel;
			if (maestro == null)
			{
				log.Error("target is not MaestroTargetModel");
                SendEvent(ResetGmasStatus.ResetNotExecute, false);
				return;
			}

			// all stop!
			maestro.DisablePollingThreads = true;

			// we can't reset if this critical data is invalid
			if (maestro.CommunicationInfo == null ||
				maestro.CommunicationInfo.IpInfo == null ||
				maestro.CommunicationInfo.IpInfo.Address == null)

			{
				log.Error("CommunicationInfo or IpInfo or IpAdress is null");
                SendEvent(ResetGmasStatus.ResetNotExecute, false);
                return;
			}
			// we assume communication is GMAS
			var gmasCommunication = maestro.Communication as IGMASCommunication;
			if (gmasCommunication == null)
			{
				log.Error("maestro.Communication is not iGMASCommunication");
				// aint talkin' 'bout no reset!
				SendEvent(ResetGmasStatus.ResetNotExecute, false);
				return;
			}

            // The motors-off verification stops the reset when the controller is not in a state that
            // allows it; the out values are not used further here.
            bool isDSPFlashEnviornment;
            DeviceErrorMessage deviceError;
            if (!GMASStateVerification.CheckMaestroStateUtil(maestro, out isDSPFlashEnviornment, out deviceError,  VerificationStates.AxesMotorIsOff))            
                    {
				// error syndrom already handled in CheckMaestroStateUtil
				SendEvent(ResetGmasStatus.ResetNotExecute, false);
                return;
            }

			// execute reset command
			var error = new GMAS_ERROR();

			// The command goes over the existing connection handle, so it has to be sent before
			// any disconnect below.
			COMMAND_RESULT result = gmasCommunication.ResetControl(gmasCommunication.ConnectionHandle, ref error);
			if (result != COMMAND_RESULT.COMMAND_OK)
			{
				log.Error("iGMASCommunication.ResetControl failed, " + error);
				// send event
				SendEvent(ResetGmasStatus.MMCLibFailed, false);

				// a critical error is a problem. it is similiar
				// to a timeout
				var errorMessage = new DeviceErrorMessage();

				// The controller error id is turned into a device message for its version so the
				// user sees the same text as for other controller errors.
				DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID, maestro.Version, out errorMessage);
				ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
				return;
			}

			// if we are connected, then disconnect
			// (so we will start polling asap)
			if (maestro.Connected)
			{
				// If the disconnect action is not registered, the reset still goes ahead while
				// connected.
				IActionBaseExt<TargetModel> disAction = 
					ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as IActionBaseExt<TargetModel>;

				if (disAction != null)
					disAction.Execute(maestro);
			}

			_loading = new LoadingControl();
			_loading.LoadingText = Resources.ResetGmasDialogText; //"Trying to recover from GMAS reset..."
			_loading.CenterInMainWindow();

			// The wait runs off the UI thread so the loading dialog stays responsive during up to
			// TIMEOUT seconds of sleeping.
			_worker = new BackgroundWorker();
			_worker.DoWork += DoWork;

			_worker.RunWorkerAsync();
			// Started after RunWorkerAsync; the worker closes the dialog through its Dispatcher on
			// every exit path.
			_loading.StartLoading();
		}

		// this function may take a while.
		private void DoWork(object sender, DoWorkEventArgs e)
		{
			// Each pass sleeps first, so the first check happens one interval after the reset
			// command.
			while (TimeoutCount < TIMEOUT)
			{
				//sleep a bit
				Thread.Sleep(TIME_Interval * 1000);
				TimeoutCount++;

				// check if reset completed
				if (WaitMaestroRecoverCompleted())
				{
					// we are out!
					// event sent in the function above
					return;
				}
			}

			// TimeoutCount >= TIMEOUT
			// Timeout
			log.Info("Maestro failed to recover from reset, due to timeout");

			// send an update
			SendEvent(ResetGmasStatus.FailedToRecover, false);
			// Marks the target as lost through a communication fault once the timeout has run out.
			maestro.IsDisconnectedDueToCommunicationFault = true;


			//close dialog
			_loading.Dispatcher.Invoke(new System.Action(() =>
			{
				_loading.EndLoading();
			}));
		}

		/// <summary>
		/// Returns true when the worker should stop: either the controller is back in operational
		/// mode or an exception occurred. Returns false to keep polling. While not connected it
		/// only tries to connect, so recovery takes at least two passes.
		/// </summary>
		private bool WaitMaestroRecoverCompleted()
		{
			try
			{
				log.Info("Trying To Reconnect After Reset");
				// update status
				SendEvent(ResetGmasStatus.TryingToReconnectAfterReset, true);

				// are we connected (The Matrix)?
				if (maestro.Connected)
				{
					// check maestro state?
					if (CheckOperationalMode(maestro))
					{
						//close dialog, wait 1sec, disconnect, connect
						Thread.Sleep(1000); // maestro sending errors at this point, should clean them up
						// Drops the connection made while polling so the connect action below can
						// build a fresh one.
						maestro.Disconnect();

						// The dialog and the connect action run on the dialog's UI thread, because
						// this method is called from the worker thread.
						_loading.Dispatcher.Invoke(new System.Action(() =>
						{
							_loading.EndLoading();
							IActionBaseExt<TargetModel> conAction =
								ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction)) as
								IActionBaseExt<TargetModel>;

							conAction.Execute(maestro);
						}));

						log.Info("Maestro recovered from reset");
						// send an update
						SendEvent(ResetGmasStatus.RecoveredFromReset, false);

						return true;
					}
					log.Error("master is not up yet!");
				}
				else
				{
					// try to connect
					maestro.Connect();
				}

				// we aint out yet...
				return false;
			}
			catch (Exception ex)
			{
				// Any exception ends the wait at once rather than retrying until the timeout.
				log.Error("exception on resetting maestro, ex = " + ex);

				_loading.Dispatcher.Invoke(new System.Action(() =>
				{
					_loading.EndLoading();
				}));

				// send an update
				SendEvent(ResetGmasStatus.FailedToRecover, false);
                maestro.IsDisconnectedDueToCommunicationFault = true;
				
				// kill the our worker
				return true;
			}
		}

		/// <summary>
		/// The controller is back from the reset when its master is operational again.
		/// </summary>
		private bool CheckOperationalMode(MaestroTargetModel maestroTarget)
		{
			return MaestroActionUtils.IsMasterOperational(maestroTarget);
		}

		 /// <summary>
		 /// Raises ResetStatus, if there are subscribers, and sets polling to match the reset mode.
		 /// Polling threads stay disabled while isInResetMode is true and are enabled again when it
		 /// is false.
		 /// </summary>
		 private void SendEvent(ResetGmasStatus status, bool isInResetMode)
        {
			if (ResetStatus != null)
            {
				ResetStatus(this, new ResetGmasEventArgs
                {
					status = status
                });
            }
			// Writes only when the value differs, which avoids needless property sets on the
			// target.
			if (maestro != null && maestro.DisablePollingThreads != isInResetMode)
			{
				maestro.DisablePollingThreads = isInResetMode;
			}
		}

        #endregion ispapb

        #region implement IActionBase. not used!
        public void Execute()
        {
            // This action needs a target; use Execute(TargetModel).
            throw new NotSupportedException();
        }
        #endregion not used
    }

	/// <summary>
	/// Payload of ResetStatus.
	/// </summary>
	public class ResetGmasEventArgs : EventArgs
    {
		public ResetGmasStatus status;
	}

}
