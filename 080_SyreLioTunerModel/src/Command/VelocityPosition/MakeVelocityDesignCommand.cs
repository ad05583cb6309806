using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A.AE;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.VelocityLoop;

namespace SyreLio.Tuner.Command.VelocityPosition
{
    /// <summary>
    /// Designs the velocity controller of a velocity/position design page from the selected
    /// identified plants and the page's design targets (bandwidth, phase and gain margin,
    /// objective, scheduling). Without a selected plant nothing is designed and the user is told.
    /// </summary>
    public class MakeVelocityDesignCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Reports the design's progress; the page shares it with every run.
        /// </summary>
        public AE6 ProgressModel { get; set; }

        public bool CanExecute(object parameter)
        {
            VelocityPositionDesignModel model = parameter as VelocityPositionDesignModel;
            return model != null && model.CanMakeDesign;
        }

        public void Execute(object parameter)
        {
            VelocityPositionDesignModel model = parameter as VelocityPositionDesignModel;
            if (model == null || model.ToolModel == null)
                return;

            List<VelocityPlantIdentClass> plants;
            if (model.ToolModel.ParamsModel.CloneSelectedVelocityPlants(out plants, model.RelevantPlantTypes) == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "SelctedPlants");
                return;
            }

            VelPosDesignDataModel designData = model.VelPosDesignData;
            VelocityControllerMaker maker = new VelocityControllerMaker(model.VelocityController)
            {
                Bandwidth = designData.Bandwidth,
                PhaseMargin = designData.VelocityPhaseMargin,
                GainMargin = designData.VelocityGainMargin,
                Objective = designData.SelectedObjective,
                SchedulingModel = designData.SelectedScheduling,
                Plants = plants,
                ProgressModel = ProgressModel ?? new AE6()
            };

            if (!maker.MakeController())
                return;

            model.RefreshVelocityControllerPresentation();
            model.RefreshAchievedVelocityPerformance();
            model.OnVelocityMakeDesignDone();
        }
    }
}
