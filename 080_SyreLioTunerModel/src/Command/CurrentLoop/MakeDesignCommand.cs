using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AE;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentLoop;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// Designs the current controller of the current design page from the selected current plants
    /// and the page's bandwidth and phase margin, then tells the page the design is done. Without
    /// a selected plant nothing is designed and the user is told.
    /// </summary>
    public class MakeDesignCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Reports the design's progress; the page shares it with every run.
        /// </summary>
        public AE6 ProgressModel { get; set; }

        public bool CanExecute(object parameter)
        {
            return parameter is CurrentDesignPageModel;
        }

        public void Execute(object parameter)
        {
            CurrentDesignPageModel model = parameter as CurrentDesignPageModel;
            if (model == null || model.ToolModel == null)
                return;

            TunerGenericModel generic = model.ToolModel.GenericModel;
            CurrentDesignModel designData = generic.CurrentDesignData;

            List<CurrentPlantIdentWrapper> plants;
            if (model.ToolModel.ParamsModel.CloneSelectedCurrentPlants(out plants, model.RelevantPlantTypes) == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "SelctedPlants");
                return;
            }

            generic.Controller.SampleTime = TunerParamsModel.GetSampleTime(Loop.Current, model.ToolModel.SelectedDrive);
            LoopShapingMaker maker = new LoopShapingMaker(generic.Controller)
            {
                Bandwidth = model.Bandwidth,
                PhaseMargin = model.PhaseMargin,
                Plants = plants.Select(p => p.Data).ToList(),
                ProgressModel = ProgressModel ?? new AE6()
            };

            designData.Bandwidth = model.Bandwidth;
            designData.PhaseMargin = model.PhaseMargin;
            designData.DesignProcessOK = maker.MakeController();
            designData.ControllerVerified = designData.DesignProcessOK && generic.Controller.VerifyControllerPresentation();
            if (!designData.DesignProcessOK)
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "LoopShapingDesign");
            designData.DesignProcessDone = true;
        }

        /// <summary>
        /// PI loop shaping: at the bandwidth the open loop of the plant with the highest gain gets
        /// 0 dB and the phase margin asked for.
        /// </summary>
        private class LoopShapingMaker : CurrentControllerMaker
        {
            public LoopShapingMaker(CurrentControllerClass controller) : base(controller) { }

            public override bool MakeController()
            {
                double w = 2 * Math.PI * Bandwidth;
                double ts = Controller.SampleTimeSec;
                List<Complex> responses = Plants.Where(p => p.PlantSize > 0).Select(p => At(p, w)).ToList();
                if (responses.Count == 0)
                    return false;

                Complex plant = responses.OrderByDescending(r => r.Magnitude).First();
                double phase = Math.Min(Math.Max(-180 + PhaseMargin - plant.Phase * 180 / Math.PI, -85), 0);
                Complex target = Complex.FromPolarCoordinates(1 / plant.Magnitude, phase * Math.PI / 180);
                Complex integrator = ts > 0 ? ts / (Complex.FromPolarCoordinates(1, w * ts) - 1) : 1 / (Complex.ImaginaryOne * w);
                double ki = integrator.Imaginary != 0 ? target.Imaginary / integrator.Imaginary : 0;
                double kp = target.Real - ki * integrator.Real;
                if (!(kp > 0) || ki < 0 || double.IsNaN(kp) || double.IsInfinity(kp))
                    return false;

                Kp = kp;
                Ki = ki;
                Controller.RoundController();
                return true;
            }

            /// <summary>
            /// The plant's response at w, from its nearest measured frequency.
            /// </summary>
            private static Complex At(CurrentPlantIdentClass plant, double w)
            {
                var point = plant.PlantResponse.OrderBy(p => Math.Abs(p.Key.W - w)).First();
                return CommandUtils.ToComplex(point.Value.Resp);
            }
        }
    }
}
