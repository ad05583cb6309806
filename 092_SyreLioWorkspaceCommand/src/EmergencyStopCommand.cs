/*
 * Implements an emergency-stop UI command that is enabled only while at least one target is
 * connected, counted from communication events. Execute publishes an emergency-stop event, reads
 * two general settings, then works through connected Maestro and single-axis targets in fixed
 * phases: stop user programs, send TW[80]=0 to single-axis targets, stop every Maestro group and
 * axis and each single-axis drive, and, only if the motor-stop setting is on, wait for motion to
 * end and switch motors off. Single-axis drives get text commands, and any nonblank reply other
 * than 0 raises an exception. Maestro groups and axes go through MMC library calls. Most
 * per-target steps catch and log their own exceptions, so one failing target does not skip the
 * others.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Common.Logging;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

using DraleLix.GMAS.MMCLibDotNET;
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;
using SyreLio.Communication.GMAS;
using SyreLio.GmasIEC61131Programming.Helper.Com;

using SyreLio.Main.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.Workspace.Command
{
	public class EmergencyStopCommand:ICommand
	{
		/// <summary>
		/// Public identifier string for this command.
		/// </summary>
		public static string EmergencyStopId = "EmergencyStopCommand";

		/// <summary>
		/// Timeout passed to every SendCommand call on single-axis targets.
		/// </summary>
		private const int CommandTimeout = 400;
		/// <summary>
		/// Homing-mode value that, on older firmware of drives that are not SimpleIQ, makes
		/// EmergencyStop also send TC=0.
		/// </summary>
		private const int TorqueHomingMode = 4;

		private readonly ILog log = LogManager.GetLogger(typeof(EmergencyStopCommand));

		/// <summary>
		/// Both flags are reloaded from the general settings at the start of each Execute.
		/// StopMotors gates the final wait and motor-off phase, and only both together choose KL
		/// over the program stop without motor stop.
		/// </summary>
		private bool StopMotors;
		private bool KillUserProgram;
		/// <summary>
		/// Number of Connect events minus Disconnect events, counting only events that carry a
		/// target model; it never goes below zero.
		/// </summary>
		private int _connectedTargets;

		public EmergencyStopCommand()
		{
			// The handler runs on the UI thread, so the counter and CanExecuteChanged are updated
			// there.
			Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(OnCommunicationEvent, ThreadOption.UIThread);

		}

		public int ConnectedTargets
		{
			get { return _connectedTargets; }
		}


		private void OnCommunicationEvent(CommunicationEventData data)
		{
			// Events without a target model leave the count unchanged.
			if(data.TargetModel == null)
				return;

			if (data.CommunicationEventType == CommunicationEventType.Disconnect)
			{
				// The guard keeps the count at zero on a disconnect with no matching connect.
				if(_connectedTargets > 0)
					_connectedTargets--;

				// Notifies only on the one-to-zero step, when CanExecute turns false; e.g. with 2
				// connected, one disconnect leaves 1 and raises nothing.
				if(_connectedTargets == 0)
				{
					RaiseCanExecuteChanged();
				}
			}
			else if (data.CommunicationEventType == CommunicationEventType.Connect)
			{
				_connectedTargets++;
				// Notifies only on the zero-to-one step, when CanExecute turns true.
				if(_connectedTargets == 1)
				{
					RaiseCanExecuteChanged();
				}
			}
		}

		private void RaiseCanExecuteChanged()
		{
			if (CanExecuteChanged != null)
				CanExecuteChanged(this, new EventArgs());
		}

		public event EventHandler CanExecuteChanged;
		/// <summary>
		/// Enabled while the connected count is positive; the parameter is ignored.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			return _connectedTargets > 0;
		}

	    

	    public void Execute(object parameter)
		{
			try
			{
				// The event is published before any device command, so subscribers hear of the
				// stop even if later steps fail.
				EmergencyStopEventData.Publish();
				StopMotors = MainModel.Instance.SettingsModel.GeneralSettings.IsEmergencyButtonStopMotors;
			    KillUserProgram = MainModel.Instance.SettingsModel.GeneralSettings.IsEmergencyButtonkillProgram;

				log.Debug(string.Format("emergency stop pressed, IsEmergencyButtonStopMotors={0}",StopMotors));
                // Both collections are filled by reference from the workspace targets and reused
                // by every phase below.
                TargetModelsCollection maestroTargetCollection = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroTargets(ref maestroTargetCollection);

                TargetModelsCollection singleAxisTargetCollection = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetSingleAxisTargetTargets(ref singleAxisTargetCollection);

			    

                // Phase 1 stops the IEC runtime on each connected Maestro whatever the settings
                // are. This loop has no per-target catch, so an exception here ends Execute
                // through the outer catch.
                foreach (TargetModel targetModel in maestroTargetCollection)
                {
                    MaestroTargetModel maestroTarget = targetModel as MaestroTargetModel;
                    if (maestroTarget != null && maestroTarget.Connected)
			        {
				        KillProgram(maestroTarget);
			        }
                }
                foreach (TargetModel targetModel in singleAxisTargetCollection)
                {
                    
			        try
			        {
				        if (targetModel.Connected)
				        {
					        // KL is sent only when both settings are on; otherwise
					        // KillProgramWithoutMotorStop picks KL[2] or HP by firmware.
					        if(StopMotors&&KillUserProgram)
						        KillProgram(targetModel as SingleAxisTargetModel);
					        else
						        KillProgramWithoutMotorStop(targetModel as SingleAxisTargetModel);
				        }
			        }
			        catch (Exception ex)
			        {
				        log.Warn(string.Format("exception= {0}", ex));
			        }
                }

                // Phase 2 sends TW[80]=0 to each connected single-axis target, after all program
                // stops are done.
                foreach (TargetModel targetModel in singleAxisTargetCollection)
                {
                    


			        try
			        {
				        if (targetModel.Connected)
				        {
					        KillSinMotion(targetModel as SingleAxisTargetModel);
				        }
			        }
			        catch (Exception ex)
			        {
				        log.Warn(string.Format("exception= {0}", ex));
			        }

                }

                // Phase 3 stops every group and then every axis of each connected Maestro; each
                // call has its own catch, so one failing device does not skip the rest.
                foreach (TargetModel targetModel in maestroTargetCollection)
                {
                    if (targetModel.Connected)
			        {
			            MaestroTargetModel maestroTarget = targetModel as MaestroTargetModel;
			            foreach (TargetModel trg in maestroTarget.Groups)
				        {
				            try
				            {
				                EmergencyStop(trg as GMASGroupTargetModel);
				            }
				            catch (Exception ex)
				            {
				                log.Warn(string.Format("exception= {0}", ex));
				            }
				        }

			            foreach (TargetModel trg in maestroTarget.Axes)
				        {
				            try
				            {
				                EmergencyStop(trg as GMASNetworkTargetModel);
				            }
				            catch (Exception ex)
				            {
				                log.Warn(string.Format("exception= {0}", ex));
				            }
				        }

			        }
                }
                // Phase 4 sends the stop sequence to each connected single-axis drive.
                foreach (TargetModel targetModel in singleAxisTargetCollection)
                {
                    try
                    {
                        if (targetModel.Connected)
                        {
                            EmergencyStop(targetModel as SingleAxisTargetModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("exception= {0}", ex));
                    }
                }

                // With the motor-stop setting off, motors stay powered after the stops above.
                if (StopMotors == false)
				    return;

                foreach (TargetModel targetModel in maestroTargetCollection)
                {
                    if (targetModel.Connected)
                    {
                        MaestroTargetModel maestroTarget = targetModel as MaestroTargetModel;
                        foreach (TargetModel trg in maestroTarget.Groups)
                        {
                            try
                            {
                                // The counter is decremented only while the group still reports
                                // motion, so the wait lasts at most about 100 × 100 ms = 10 s per
                                // group and blocks the calling thread. MotorOff runs whether or
                                // not the motion ended.
                                int TryCounter = 100;
                                while (IsInMotion(trg as GMASGroupTargetModel) && TryCounter-- > 0)
                                {
                                    Thread.Sleep(100);
                                }
                                MotorOff(trg as GMASGroupTargetModel);
                            }
                            catch (Exception ex)
                            {
                                log.Warn(string.Format("exception= {0}", ex));
                            }
                        }

                        foreach (TargetModel trg in maestroTarget.Axes)
                        {
                            try
                            {
                                int TryCounter = 100;
                                // Same bounded wait for each axis, using the status-bit test in
                                // the axis IsInMotion.
                                while (IsInMotion(trg as GMASNetworkTargetModel) && TryCounter-- > 0)
                                {
                                    Thread.Sleep(100);
                                }

                                MotorOff(trg as GMASNetworkTargetModel);
                            }
                            catch (Exception ex)
                            {
                                log.Warn(string.Format("exception= {0}", ex));
                            }
                        }
                    }

                }
			    
                // Last, each connected single-axis drive gets MO=0, with no wait for motion
                // beforehand.
                foreach (TargetModel targetModel in singleAxisTargetCollection)
                {
                    try
                    {

                        if (targetModel.Connected)
                        {
                            MotorOff(targetModel as SingleAxisTargetModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("exception= {0}", ex));
                    }
                }

                
			}
			catch(Exception ex)
			{
				// Catches anything not handled per target, such as a failure while fetching the
				// target lists, and only logs it.
				log.Warn(string.Format("exception= {0}", ex));
			}

		}



		/// <summary>
		/// Sends ST. SimpleIQ drives then always get TC=0. Other drives with firmware older than
		/// STCommandStopTorqueProfileMode are queried for the homing mode and get TC=0 only if the
		/// reply parses to TorqueHomingMode.
		/// </summary>
		private void EmergencyStop(SingleAxisTargetModel trg)
		{
			string answer;

			trg.SendCommand("ST", out answer, CommandTimeout);


			if (trg.TargetType == TargetType.DriveSimpleIQ || trg.TargetType==TargetType.DriveSimpleIQGMASHost)
          
				trg.SendCommand("TC=0", out answer,CommandTimeout);
			else
				if (trg.FirmwareMainVersion < NotationConventions.STCommandStopTorqueProfileMode)
				{
					trg.SendCommand(trg.GetHomingModeOperationDisplayCommand(), out answer, CommandTimeout);

					int homingMode;
					// A reply that does not parse as an integer skips TC=0.
					if (int.TryParse(answer, out homingMode) && homingMode==TorqueHomingMode)
						trg.SendCommand("TC=0", out answer, CommandTimeout);

				}

			// answer holds the reply to the last command sent in this method, which may be ST, the
			// homing-mode query or TC=0. A blank reply or 0 counts as success; e.g. " 0 " passes
			// and "1" throws.
			if((!string.IsNullOrWhiteSpace(answer)) && (answer.Trim()!="0"))
			{
				throw new Exception(string.Format("target {0}, command= {1} response= {2}", trg.Name, "ST", answer));
			}						
		}

		/// <summary>
		/// Sends MO=0 and applies the same reply check as the other single-axis commands.
		/// </summary>
		private void MotorOff(SingleAxisTargetModel trg)
		{
			string answer;

			trg.SendCommand("MO=0",out answer, CommandTimeout);

			if((!string.IsNullOrWhiteSpace(answer)) && (answer.Trim()!="0"))
			{
				throw new Exception(string.Format("target {0}, command= {1} response= {2}", trg.Name, "MO=0", answer));
			}	
		}

		/// <summary>
		/// Sends KL; any nonblank reply other than 0 throws, and Execute catches and logs it for
		/// that target.
		/// </summary>
		private void KillProgram(SingleAxisTargetModel trg)
		{
			string answer;

			trg.SendCommand("KL",out answer, CommandTimeout);

			if((!string.IsNullOrWhiteSpace(answer)) && (answer.Trim()!="0"))
			{
				throw new Exception(string.Format("target {0}, command= {1} response= {2}", trg.Name, "KL", answer));
			}	
		}

        private void KillProgramWithoutMotorStop(SingleAxisTargetModel trg)
        {
            string answer;

            string KillProgramCommand;
            // Firmware at or above SupportKL2 gets KL[2]; older firmware gets HP.
            if (trg.FirmwareMainVersion >= NotationConventions.SupportKL2)
            {
                KillProgramCommand = "KL[2]";
            }
            else
            {
                KillProgramCommand = "HP";
            }

            trg.SendCommand(KillProgramCommand, out answer,CommandTimeout);

            if ((!string.IsNullOrWhiteSpace(answer)) && (answer.Trim() != "0"))
            {
                throw new Exception(string.Format("target {0}, command= {1} response= {2}", trg.Name, KillProgramCommand, answer));
            }
        }


        /// <summary>
        /// Sends TW[80]=0 and throws on any nonblank reply other than 0.
        /// </summary>
        private void KillSinMotion(SingleAxisTargetModel trg)
        {
            string answer;

            trg.SendCommand("TW[80]=0", out answer, CommandTimeout);

            if ((!string.IsNullOrWhiteSpace(answer)) && (answer.Trim() != "0"))
            {
                throw new Exception(string.Format("target {0}, command= {1} response= {2}", trg.Name, "TW[80]=0", answer));
            }
        }

        private void EmergencyStop(GMASNetworkTargetModel trg)
		{
			// Only ds402 device types are stopped; other axis types are skipped without a log
			// entry.
			if (trg.DeviceType == DeviceTypeEnum.ds402)
			{
				trg.Axis.Stop(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
			}
		}

		private void EmergencyStop(GMASGroupTargetModel trg)
		{
			// Uses the group's own StopDeceleration and Jerk, narrowed to float for the library
			// call.
			trg.MmcGroup.GroupStop((float)trg.MmcGroup.StopDeceleration, (float)trg.MmcGroup.Jerk, MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
		}

		private void MotorOff(GMASNetworkTargetModel trg)
		{
			// As with the stop, only ds402 axes are powered off.
			if (trg.DeviceType == DeviceTypeEnum.ds402)
			{
				trg.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
			}
		}

		/// <summary>
		/// Returns true while the Motion bit is set or neither the Disabled nor the Standstill bit
		/// is; the wait loop ends once the axis is disabled or stands still.
		/// </summary>
		private bool IsInMotion(GMASNetworkTargetModel trg)
		{
			DevicePLCStatus s = (DevicePLCStatus)trg.Axis.ReadStatus();
			return ((s & DevicePLCStatus.DISCRETE_MOTION) == DevicePLCStatus.DISCRETE_MOTION) ||
				!(((s & DevicePLCStatus.DISABLED) == DevicePLCStatus.DISABLED) ||
				((s & DevicePLCStatus.STAND_STILL) == DevicePLCStatus.STAND_STILL));
		}
		/// <summary>
		/// Returns true while any of the moving, startup or stopping bits is set; the wait loop
		/// ends once none is.
		/// </summary>
		private bool IsInMotion(GMASGroupTargetModel trg)
		{
			MC_STATE_GROUP s = (MC_STATE_GROUP)trg.MmcGroup.GroupReadStatus();
			return (((s & MC_STATE_GROUP.GROUP_MOVING) == MC_STATE_GROUP.GROUP_MOVING) ||
				((s & MC_STATE_GROUP.GROUP_STARTUP) == MC_STATE_GROUP.GROUP_STARTUP) ||
				((s & MC_STATE_GROUP.GROUP_STOPPING) == MC_STATE_GROUP.GROUP_STOPPING));
		}

		private void MotorOff(GMASGroupTargetModel trg)
		{
			// Disables the whole group in one library call, with no per-axis device-type check.
			trg.MmcGroup.GroupDisable();
		}

	    private void KillProgram(MaestroTargetModel trg)
	    {
            
			// The communication is cast to IGMASCommunication. A false result is logged, not
			// thrown, so Execute goes on.
			if (!MaestroHelper.StopRuntime(trg.Communication as IGMASCommunication))
			{
				log.Warn(string.Format("target {0}, command= {1}", trg.Name, "StopRuntime IEC failed"));
			}	
	    }
	}
}
