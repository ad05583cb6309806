/*
 * Models a virtual absolute sensor on port B whose resolution, 10 to 12 bits from CA[21], sets
 * cycles per revolution to 2^resolution. The input filter is loaded from CA[35] as (value + 1) ×
 * 400 and reported back through OnParameterChanged in the reverse form. Counts are recomputed from
 * the resolution, not from the saved Z value.
 */
using System;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Model.Feedback.Analog
{
    public class VirtualAbsoluteGurleyPortBSensorModel : AnalogSensorModel
    {
        private int _inputFilter;
        private int _sensorResolution;

        public VirtualAbsoluteGurleyPortBSensorModel() : base(SensorID.VirtualAbsoluteGurleyPortB)
        {
        }

        public int InputFilter
        {
            get { return _inputFilter; }
            set
            {
                if (value != _inputFilter)
                {
                    _inputFilter = value > 1200 || value < 1200 ? 1200 : value;
                    OnPropertyChanged("InputFilter");
                    // Inverse of the load formula: 1200 / 400 − 1 = 2.
                    int glitchFilter = (int)Math.Round(InputFilter / 400d) - 1;
                    OnParameterChanged("CA[35]", glitchFilter);
                }
            }
        }

        public int SensorResolution
        {
            get { return _sensorResolution; }
            set
            {
                // A zero value passes even when unchanged, so a field still at its initial 0 is
                // replaced by 12.
                if (_sensorResolution != value || value == 0)
                {
                    // Values outside 10..12 become 12.
                    _sensorResolution = value > 12 || value < 10 ? 12 : value;
                    CalculateCyclesPerRevolution();
                    OnPropertyChanged("SensorResolution");
                }
            }
        }

        protected override void AnalogSensorBeforeInit(bool initDefaults)
        {
            // Defaults use 12 bits and an input filter of 1200; otherwise a CA[35] value of 2
            // gives (2 + 1) × 400 = 1200.
            SensorResolution = initDefaults ? 12 : PageModel.ToolModel.GetBestParamValueAsInteger("CA[21]");
            int inputFilter = PageModel.ToolModel.GetBestParamValueAsInteger("CA[35]");
            InputFilter = initDefaults ? 1200 : (int)Math.Round((inputFilter + 1) * 400d);
        }

        protected override void SensorSpecificAfterSave()
        {
            PageModel.SafelyUpdateParamByFullName("CA[21]", SensorResolution);
            _paramsNames.Add("CA[21]");
        }

        private void CalculateCyclesPerRevolution()
        {
            // Example: 12 bits gives 4096 cycles, which the factor then scales.
            CyclesPerRevolution = (int)Math.Pow(2, SensorResolution);
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            CalculateCyclesPerRevolution();
            CalculateCountsPerRevolution();
        }

        protected override AutoPhasingID GetNoHallsCommutationMethod()
        {
            return AutoPhasingID.Gurley;
        }
    }


}
