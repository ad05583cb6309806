namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// The current loop's step response test: the tool and target it runs on and the vectors
    /// recorded by the test (time, current command, phase currents and phase voltages).
    /// </summary>
    public class StepResponseTestModel : BaseLoopModel
    {
        public TunerToolModel ToolModel { get; set; }

        /// <summary>
        /// The current levels the step runs between.
        /// </summary>
        public double StepMinValue { get; set; }
        public double StepMaxValue { get; set; }

        public double[] TimeVector { get; set; }
        public double[] CurrentCommandVector { get; set; }
        public double[] CurrentPhaseAVector { get; set; }
        public double[] CurrentPhaseBVector { get; set; }
        public double[] CurrentPhaseCVector { get; set; }
        public double[] CurrentVoltageAVector { get; set; }
        public double[] CurrentVoltageBVector { get; set; }
        public double[] CurrentVoltageCVector { get; set; }

        public override int GetTimeStep()
        {
            return TunerParamsModel.GetSampleTime(Loop.Current, _targetModel);
        }
    }
}
