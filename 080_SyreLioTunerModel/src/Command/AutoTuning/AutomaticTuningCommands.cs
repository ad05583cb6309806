using System;
using System.Linq;
using System.Windows.Input;
using SyreLio.Core.Base.Enums;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Command.Commutation;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Tuner.Command.SensorCalibration;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.Commutation;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.AutoTuning
{
    /// <summary>
    /// Runs the auto tuning of the selected drive: from the start stage on, each stage the drive
    /// needs runs the same command as its page (current identification and design, sensor
    /// calibration, auto phasing, velocity identification and design), the designed controllers
    /// are applied, and the tool is told each stage ended. A failed stage or an abort ends the run.
    /// </summary>
    public class AutomaticTuningCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            AutomaticTuningModel model = parameter as AutomaticTuningModel;
            return model != null && model.Current != null && model.AutoTuningStatus != ProcessStatusEnum.Started;
        }

        public void Execute(object parameter)
        {
            AutomaticTuningModel model = parameter as AutomaticTuningModel;
            if (model == null || model.ToolModel == null || model.Current == null)
                return;

            TunerToolModel toolModel = model.ToolModel;
            SingleAxisTargetModel target = toolModel.SelectedDrive;
            if (target == null || !target.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "NoSelectedTarget");
                return;
            }

            model.IsAborting = false;
            model.AutoTuningStatus = ProcessStatusEnum.Started;
            bool started = false;
            foreach (StageModel stage in model.StagesList)
            {
                started = started || stage == model.Current.StartPhase;
                if (!started || !stage.IsVisible)
                    continue;
                if (model.IsAborting)
                    break;

                model.CurrentStage = stage;
                stage.Error = false;
                bool ok = RunStage(stage.Stage, toolModel);
                stage.Done = ok;
                stage.Error = !ok;
                toolModel.GenericModel.OnStageEnded(stage.Stage);
                if (!ok)
                    break;
            }
            model.End();
        }

        private static bool RunStage(AutoTuningStageEnum stage, TunerToolModel toolModel)
        {
            TunerGenericModel generic = toolModel.GenericModel;
            switch (stage)
            {
                case AutoTuningStageEnum.CurrentIdentification:
                    int plants = toolModel.ParamsModel.CurrentPlantIdents.Count;
                    new CurrentExperimentCommand().Execute(new CurrentIdentificationPageModel { CurrentIdData = generic.CurrentIdentData, GenericModel = generic, ToolModel = toolModel });
                    return toolModel.ParamsModel.CurrentPlantIdents.Count > plants;

                case AutoTuningStageEnum.CurrentDesign:
                    CurrentDesignPageModel design = new CurrentDesignPageModel { GenericModel = generic, ToolModel = toolModel };
                    new MakeDesignCommand().Execute(design);
                    return generic.CurrentDesignData.DesignProcessOK
                        && toolModel.SendParamCheckErr("KP[1]", (float)generic.Controller.Kp)
                        && toolModel.SendParamCheckErr("KI[1]", (float)generic.Controller.Ki);

                case AutoTuningStageEnum.SensorCalibration:
                    new SensorCalibrationCommand().Execute(new SensorCalibrationPageModel { SensorCalibrationModel = generic.SensorCalibrationData, GenericModel = generic, ToolModel = toolModel });
                    return generic.SensorData.IsSucceeded;

                case AutoTuningStageEnum.Commutation:
                    bool phased = false;
                    EventHandler done = (s, e) => phased = true;
                    CommutationPageModel commutation = new CommutationPageModel { GenericModel = generic, ToolModel = toolModel };
                    // Auto phasing moves the held motor, as the page's hold button leaves it.
                    new HoldCommand().Execute(commutation);
                    generic.CommutationData.AutoPhasingDoneEvent += done;
                    new AutoPhasingCommand().Execute(commutation);
                    generic.CommutationData.AutoPhasingDoneEvent -= done;
                    new ReleaseCommand().Execute(commutation);
                    return phased;

                case AutoTuningStageEnum.VPIdentification:
                    bool identified = false;
                    EventHandler<VelocityExperimentCompletedEventArgs> completed = (s, e) => identified = e.CompletedSuccessfully;
                    generic.VelocityGeneralData.ExperimentCompletedEvent += completed;
                    new VelocityLoopFastIdCommand().Execute(new VelocityPositionIdentificationModel
                    {
                        FastIdData = generic.VelocityIdData,
                        TrackingLimits = generic.VelocityIdData.TrackingLimits,
                        VelPosDesignData = generic.VelPosDesignData,
                        ToolModel = toolModel
                    });
                    generic.VelocityGeneralData.ExperimentCompletedEvent -= completed;
                    return identified;

                case AutoTuningStageEnum.VPDesign:
                    VelocityPositionDesignModel velocityDesign = new VelocityPositionDesignModel { VelPosDesignData = generic.VelPosDesignData, ToolModel = toolModel };
                    bool designed = false;
                    velocityDesign.MakeVelocityDesignDoneEvent += (s, e) => designed = true;
                    new MakeVelocityDesignCommand().Execute(velocityDesign);
                    return designed
                        && toolModel.SendParamCheckErr("KP[2]", (float)velocityDesign.VelocityController.Kp)
                        && toolModel.SendParamCheckErr("KI[2]", (float)velocityDesign.VelocityController.Ki);

                default:
                    return true;
            }
        }
    }

    /// <summary>
    /// Aborts a running auto tuning: the stage running now ends the run and the drive's motion
    /// stops.
    /// </summary>
    public class AutoTuningCloseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is AutomaticTuningModel;
        }

        public void Execute(object parameter)
        {
            AutomaticTuningModel model = parameter as AutomaticTuningModel;
            if (model == null || model.Current == null)
                return;

            model.IsAborting = true;
            model.AutoTuningStatus = ProcessStatusEnum.Closing;
            SingleAxisTargetModel target = model.ToolModel != null ? model.ToolModel.SelectedDrive : null;
            if (target != null && target.Connected)
                CommandUtils.StopMotion(target);
        }
    }
}
