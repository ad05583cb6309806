using System;
using System.Windows.Input;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands.ActualCommands
{
    /// <summary>
    /// One velocity-loop experiment on the drive given as the parameter, framed by what the
    /// experiment configuration asks for before and after it (motor off, unit mode, tuning in
    /// progress). A new plant joins the velocity plants, and the experiment's completion, with the
    /// plant or without one, is told through the general data's ExperimentCompletedEvent.
    /// </summary>
    public abstract class VelocityActualCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VelocityActualCommand));

        protected VelocityActualCommand(VelocityGeneralDataModel generalData, AutomatedIdentificationExperimentProcessModel processModel,
                                        RecorderToolModel recorderModel, VelocityExperimentConfigModel config)
        {
            GeneralData = generalData;
            ProcessModel = processModel;
            // recorderModel holds the drive's recording setup, which the callers swap for a fresh
            // one and put back after the run; the experiment records through the drive itself.
            Config = config;
        }

        public event EventHandler CanExecuteChanged;

        protected VelocityGeneralDataModel GeneralData { get; private set; }

        protected AutomatedIdentificationExperimentProcessModel ProcessModel { get; private set; }

        protected VelocityExperimentConfigModel Config { get; private set; }

        public bool CanExecute(object parameter)
        {
            return parameter is SingleAxisTargetModel;
        }

        public void Execute(object parameter)
        {
            SingleAxisTargetModel target = parameter as SingleAxisTargetModel;
            VelocityPlantIdentWrapper newPlant = null;
            if (target != null && target.Connected)
            {
                if (Config.SetTuningInProgress)
                {
                    target.TuningInProgress = true;
                }
                try
                {
                    if ((!Config.SetMotorOffBeforeExceute || MotorOff(target)) &&
                        (!Config.SetUnitModeBeforeExecute || CommandUtils.SendCommand(target, "UM=" + (int)UnitMode.VelocityLoop)))
                    {
                        newPlant = RunExperiment(target);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Identification experiment failed", e);
                    ProcessModel.SetError(e.Message);
                }
                finally
                {
                    if (Config.SetMotorOffAfterExceute)
                    {
                        MotorOff(target);
                    }
                    if (Config.SetDefaultUnitModeAfterExecute)
                    {
                        CommandUtils.SendCommand(target, "UM=" + (int)UnitMode.PositionLoop);
                    }
                    if (Config.SetTuningInProgress)
                    {
                        target.TuningInProgress = false;
                    }
                }
            }

            if (newPlant != null)
            {
                GeneralData.OnVelocityPlantChanged();
            }
            GeneralData.OnVelocityExperimentCompleted(newPlant != null, newPlant);
        }

        /// <summary>
        /// Runs the experiment on the prepared drive; the new plant, or null when none was
        /// identified.
        /// </summary>
        protected abstract VelocityPlantIdentWrapper RunExperiment(SingleAxisTargetModel target);

        /// <summary>
        /// In operational mode the drive's power belongs to the controller's axis.
        /// </summary>
        protected bool MotorOn(SingleAxisTargetModel target)
        {
            if (Config.UseOpMode)
            {
                Config.NetworkOfSelectedDrive.Axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                return true;
            }
            return CommandUtils.SendMotorCommand(1, target);
        }

        protected bool MotorOff(SingleAxisTargetModel target)
        {
            if (Config.UseOpMode)
            {
                Config.NetworkOfSelectedDrive.Axis.PowerOff(MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                return true;
            }
            return CommandUtils.SendMotorCommand(0, target);
        }
    }
}
