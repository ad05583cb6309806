/*
 * Provides the move-and-wait loop for Maestro-controlled axes. Subclasses supply Move and Stop,
 * the two state masks and GetBoolParameter, which reads a register by number. After starting the
 * move, the loop reads the status and axis-state registers, whose numbers come from the Maestro
 * personality for the selected version. It stops when bit 10 of the status value is set. Pause
 * stops the axis and waits on RuntimeModel.ResetEvent. Stop starts a 10-second grace period in
 * which polling continues, and a success reported during that time still returns false.
 */
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Threading;
using System.Windows.Forms;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public abstract class MoveMaestroChildCommandStep : MovementCommandStep
    {
        /// <summary>
        /// Bits that GetBoolParameter's axis-state value is tested against. Any set
        /// ErrorOrDisableMask bit ends the step with false. A set StandByMask bit starts the
        /// settling timer.
        /// </summary>
        protected abstract UInt32 ErrorOrDisableMask { get; }
        protected abstract UInt32 StandByMask { get; }

        protected abstract uint GetBoolParameter(uint parameterNumber, int parameterIndex);

        /// <summary>
        /// Holds a parameters to movement.
        /// </summary>
        protected AxisMotionParams AxisMotionParams { get; set; }

        protected override bool MoveAndStand()
        {
            // Set the first time a StandByMask bit is seen and never cleared. The timeout is
            // counted from that first sighting.
            DateTime? axisInCalcFinalSpeedPhase = null;

            if (!ExperimentExecutor.TryContinueProcess(RuntimeModel))
            {
                return false;
            }

            if (!TryMove())
            {
                return false;
            }

            // Bit 10, value 1024. The loop ends when this bit is set in the status register value.
            const UInt32 CMD_EXE_STAT_MASK = (1 << 10);
            UInt32 axisStatus;

            DateTime? cancelRequestTime = null;

            // Sleeps 20 ms before the first read so the registers reflect the newly started move.
            // The same wait follows a resumed move.
            WaitForCycleRefresh();

            MaestroPersonality personality =
                PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, this.RuntimeModel.SelectedMaestro.Version) as MaestroPersonality;

            // The register numbers are looked up by name from the personality's
            // ParametersDictionary for RuntimeModel.SelectedMaestro.Version.
            UInt32 StatusRegister = Convert.ToUInt32((personality.ParametersDictionary["STATUS_REGISTER"] as MaestroParameter).eNumNumber);
            UInt32 AxisStateRegister = Convert.ToUInt32((personality.ParametersDictionary["AXIS_STATE"] as MaestroParameter).eNumNumber);

            do
            {
                // Start check if cancel request was sent by user.
                if (!cancelRequestTime.HasValue)
                {
                    if (GetExperimentState() == ExperimentState.Paused)
                    {
                        Stop();

                        RuntimeModel.ResetEvent.WaitOne();

                        if (GetExperimentState() == ExperimentState.Running)
                        {
                            if (!TryMove())
                            {
                                return false;
                            }
                            WaitForCycleRefresh();
                        }
                    }

                    // A stop request does not end the step at once. The axis is stopped and
                    // polling goes on until the command-finished bit appears or 10 seconds pass.
                    // Pause checks are skipped from then on.
                    if (ExperimentModel.ExperimentProcess.IsExperimentStopped)
                    {
                        Stop();

                        //Enter to the 10 second wait loop
                        cancelRequestTime = DateTime.Now;
                    }
                }
                else
                {
                    //if the 10 second wait period is ended - user must handle the device manually
                    if (DateTime.Now > cancelRequestTime.Value.AddSeconds(10))
                    {
                        // After 10 seconds without the finished bit, the experiment is marked
                        // Aborted and a warning is shown.
                        ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Aborted;

                        ErrorDispatchingService.Instance.ShowErrorMessage(
                            MessageCategoryEnum.Warning, false, "ExperimintStop");
                        return false;
                    }
                }
                // End check if cancel request was sent by user.


                axisStatus = GetBoolParameter(StatusRegister, -1);
                UInt32 axisState = GetBoolParameter(AxisStateRegister, -1);

                if ((axisState & StandByMask) != 0) // StandStil
                {
                    if (!axisInCalcFinalSpeedPhase.HasValue)
                    {
                        axisInCalcFinalSpeedPhase = DateTime.Now;
                    }
                    else if (axisInCalcFinalSpeedPhase.Value.AddSeconds(SettlingTimeout) < DateTime.Now)
                    {
                        Exception exception = new Exception(string.Format("Settling is taking too much time. Target name: {0}", Target.Name));
                        ExperimentUtils.HandleError(exception, RuntimeModel, this, "StandStillTimeOut", false, TargetType, Target.Name);
                        return false;
                    }
                }

                // On an error or disable bit, a GMASNetworkTargetModel has its error refreshed and
                // reported: either its own error, or "MotorDisabled" when it holds none. Other
                // target types return false without any report.
                if ((axisState & ErrorOrDisableMask) != 0)
                {
                    GMASNetworkTargetModel asNetwork = Target as GMASNetworkTargetModel;
                    if (asNetwork != null)
                    {
                        asNetwork.RefreshLastErrorMessage();
                        if (asNetwork.LastErrorMessage.IsError)
                        {
                            ExperimentUtils.HandleError(asNetwork.LastErrorMessage, RuntimeModel);
                        }
                        else
                        {
                            Exception exception = new Exception(string.Format("Motor was disabled during the experiment, Target name: {0}", asNetwork.Name));
                            ExperimentUtils.HandleError(exception, RuntimeModel, this, "MotorDisabled", false);
                        }
                    }

                    return false;
                }

                if ((axisStatus & CMD_EXE_STAT_MASK) == 0)
                {
                    Thread.Sleep(50);
                }

            } while ((axisStatus & CMD_EXE_STAT_MASK) == 0);

            // False whenever a stop request was recorded, even if the axis reached the finished
            // bit within the grace period.
            return (!cancelRequestTime.HasValue);
        }

        /// <summary>
        /// Waits a single refresh cycle before continuing.The delay represents a single cycle updating the axis variables.
        /// </summary>
        private void WaitForCycleRefresh()
        {
            Thread.Sleep(20);
        }
    }
}
