using System;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands.ActualCommands
{
    /// <summary>
    /// Fast identification: the drive records its current command and its velocity while the axis
    /// is jogged at its profiler speed under the fast identification's controller settings, and
    /// the plant is read out of the recording.
    /// </summary>
    public class VelocityFastIdActualCommand : VelocityActualCommand
    {
        private readonly VelocityFastIdDataModel _fastIdData;
        private readonly VelocityFastIdModel _fastIdModel;

        public VelocityFastIdActualCommand(VelocityGeneralDataModel generalData, VelocityFastIdDataModel fastIdData, VelocityFastIdModel fastIdModel,
                                           AutomatedIdentificationExperimentProcessModel processModel, RecorderToolModel recorderModel,
                                           VelocityExperimentConfigModel config)
            : base(generalData, processModel, recorderModel, config)
        {
            _fastIdData = fastIdData;
            _fastIdModel = fastIdModel;
        }

        protected override VelocityPlantIdentWrapper RunExperiment(SingleAxisTargetModel target)
        {
            _fastIdModel.ProgressAccessor = ProcessModel;
            _fastIdModel.Init(target, false, false, _fastIdData);

            bool motorOn = target.GetMotorStatus();
            int gap = Math.Max(_fastIdModel.FastVelocityDesimation, 1);
            int length = _fastIdModel.FastVelocityExcitationLength > 0 ? _fastIdModel.FastVelocityExcitationLength : 1024;
            double sampleTime = TunerParamsModel.GetSampleTime(Loop.Current, target) * 1e-6 * gap;

            double[][] data = null;
            bool recorded = _fastIdModel.InitVelocityControllerParams(motorOn)
                && _fastIdModel.ControllerParams.SendAllParametersToDrive(false)
                && (motorOn || MotorOn(target))
                && CommandUtils.RecordSignals(target, new[] { CommandUtils.CurrentCommandSignal, CommandUtils.VelocitySignal }, length, gap,
                                              () => CommandUtils.Jog(target, target.PTPProfilerSpeed), out data);

            CommandUtils.StopMotion(target);
            _fastIdModel.RestoreBackupParams();

            if (!recorded)
            {
                ProcessModel.SetError(Properties.Resources.ExecuteExperiment);
                return null;
            }

            _fastIdModel.Plant = VelocityLoopFastIdCommand.Identify(data[0], data[1], sampleTime, _fastIdModel);
            return _fastIdModel.AddVelocityPlantIdent(GeneralData.VelocityPlantIdents, _fastIdModel.ContiniousCurrentLevel);
        }
    }
}
