/*
 * Models a Hiperface serial absolute sensor whose single-turn resolution (CA[59]), multiturn bits
 * (CA[62]), high bits mask (CA[58]) and multiplication factor must fit in 32 bits. Cycles per
 * revolution follow from the resolution as 2^(resolution − 5), so counts are recomputed from it
 * and not from the saved Z value. Each change of resolution, multiturn bits, mask or factor
 * re-runs CheckBitsSum. Outside init, when the total exceeds 32, CheckBitsSum asks the user to
 * lower the factor or raise the mask and applies the choice through the same setters.
 * UpdateResolutionMask keeps the mask at most 8 and, on rotary sensors, at most the multiturn
 * bits.
 */
using System;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Target;
using SyreLio.Tuner.Model.Commutation;
using SyreLio.Tuner.Model.Properties;

namespace SyreLio.Tuner.Model.Feedback.Analog
{
    public class SerialAbsoluteHiperfaceSensorModel : AnalogSensorModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AnalogSensorModel));

        #region measurement config

        private HighBitsMask _highBitsMask;
        private int _rotaryMultiturnResolution;
        /// <summary>
        /// Starts at 8, the lowest value the setter allows.
        /// </summary>
        private int _sensorResolution = 8;

        #endregion

        public SerialAbsoluteHiperfaceSensorModel() : base(SensorID.SerialAbsoluteHiperface)
        {
        }

        public HighBitsMask HighBitsMask
        {
            get { return _highBitsMask; }
            set
            {
                if (_highBitsMask != value)
                {
                    // A mask above 8, or above the multiturn bits on a rotary sensor, is reset to
                    // F0 instead of being clamped.
                    _highBitsMask = (int)value > 8 || !IsLinear && (int)value > RotaryMultiturnResolution ? HighBitsMask.F0 : value;
                    UpdateResolutionMask();
                    CheckBitsSum();
                    OnPropertyChanged("HighBitsMask");
                }
            }
        }

        public int RotaryMultiturnResolution
        {
            // Linear sensors report zero multiturn bits, whatever the field holds.
            get { return IsLinear ? 0 : _rotaryMultiturnResolution; }
            set
            {
                if (_rotaryMultiturnResolution != value)
                {
                    // Only 0..16 is accepted on rotary sensors; anything else, and any value on a
                    // linear sensor, stores 0.
                    _rotaryMultiturnResolution = !IsLinear && value <= 16 && value >= 0 ? value : 0;
                    UpdateResolutionMask();
                    CheckBitsSum();
                    OnPropertyChanged("RotaryMultiturnResolution");
                }
            }
        }

        public int SensorResolution
        {
            get { return _sensorResolution; }
            set
            {
                if (_sensorResolution != value)
                {
                    // Clamped to 8..32; during init only the field changes, and
                    // LoadCountsPerRevolutionValue derives the cycles afterwards.
                    _sensorResolution = Math.Max(8, Math.Min(value, 32));

                    if (!OnInit)
                    {
                        UpdateResolutionMask();
                        CalculateCyclesPerRevolution();
                        CheckBitsSum();
                    }
                    OnPropertyChanged("SensorResolution");
                }
            }
        }

        protected override void SetMultiplicationFactor(int ca31)
        {
            // The factor range here is 5..14, narrower than the base 2..14.
            MultiplicationFactor = ca31 < 5 ? 5 : (ca31 > 14 ? 14 : ca31);
        }

        private void CalculateCyclesPerRevolution()
        {
            // Example: resolution 17 gives 2^12 = 4096 cycles.
            CyclesPerRevolution = (int)Math.Pow(2, SensorResolution - 5);
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            CalculateCyclesPerRevolution();
            CalculateCountsPerRevolution();
        }

        protected override void OnMultiplicationFactorChanged()
        {
            CheckBitsSum();
        }

        private void CheckBitsSum()
        {
            if (!OnInit)
            {
                try
                {
                    // Bits used in total: resolution 20, 12 multiturn bits, factor 10 and mask 0
                    // give 20 + 12 + 10 − 5 − 0 = 37, five over the limit.
                    int peak = (SensorResolution + RotaryMultiturnResolution + MultiplicationFactor - 5) - (int)HighBitsMask;
                    if (peak>32)
                    {
                        var buttonsList = new System.Collections.Generic.List<DialogButtonModel>();
                        string cA31Str = string.Empty;
                        string cA58Str = string.Empty;
                        string actionStr = string.Empty;
                        // Each fix removes the excess from one setting; it is offered only if it
                        // keeps that setting in range (factor at least 5, mask at most 8 and, on
                        // rotary sensors, at most the multiturn bits).
                        int fixCA31 = MultiplicationFactor - (peak - 32);
                        // In the same example the factor fix is 10 − 5 = 5 and the mask fix is 0 +
                        // 5 = 5, so both buttons are offered.
                        int fixCA58 = (int)HighBitsMask + (peak - 32);
                        if (fixCA31 >= 5)
                        {
                            cA31Str = string.Format(Resources.FixCA31, fixCA31);
                            buttonsList.Add(new DialogButtonModel(Resources.ChangeCA31, DialogResult.Yes));
                        }
                        if (fixCA58 <= 8 && (IsLinear || fixCA58 <= RotaryMultiturnResolution))
                        {
                            cA58Str = string.Format(Resources.FixCA58, fixCA58);
                            buttonsList.Add(new DialogButtonModel(Resources.ChangeCA58, DialogResult.No));
                        }
                        if (!string.IsNullOrEmpty(cA31Str) || !string.IsNullOrEmpty(cA58Str))
                        {
                            actionStr = string.Format(Resources.FixOptions, cA31Str, cA58Str);
                        }
                        // Cancel is always added, so the dialog appears even when neither fix is
                        // possible.
                        buttonsList.Add(new DialogButtonModel(Resources.Cancel, DialogResult.Cancel, true, false, true));
                        string msg = string.Format(Resources.TbnWarning, SensorResolution, RotaryMultiturnResolution, MultiplicationFactor, (int)HighBitsMask, actionStr);
                        var res = MessagePanel.ShowQuestionMessagePanel(Resources.TbnCaption, msg, buttonsList.ToArray());
                        switch (res)
                        {
                            // A fix goes through the property setter, which runs CheckBitsSum
                            // again; Yes lowers the factor, No raises the mask, and Cancel leaves
                            // both unchanged.
                            case DialogResult.Yes:
                                MultiplicationFactor = fixCA31;
                                break;
                            case DialogResult.No:
                                HighBitsMask = (HighBitsMask)fixCA58;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in CheckBitsSum()", ex);
                }
            }
        }

        protected override void AnalogSensorBeforeInit(bool initDefaults)
        {
            // Multiturn bits are loaded before the mask, because the mask setter checks the mask
            // against them.
            SensorResolution = PageModel.ToolModel.GetBestParamValueAsInteger("CA[59]");
            RotaryMultiturnResolution = PageModel.ToolModel.GetBestParamValueAsInteger("CA[62]");
            HighBitsMask = (HighBitsMask)PageModel.ToolModel.GetBestParamValueAsInteger("CA[58]");
        }

        protected override void SensorSpecificAfterSave()
        {
            PageModel.SafelyUpdateParamByFullName("CA[58]", (int)HighBitsMask);
            _paramsNames.Add("CA[58]");

            PageModel.SafelyUpdateParamByFullName("CA[59]", SensorResolution);
            _paramsNames.Add("CA[59]");

            //Multiple loops CA[61] is obsolete;
            PageModel.SafelyUpdateParamByFullName("CA[61]", 0);
            _paramsNames.Add("CA[61]");

            PageModel.SafelyUpdateParamByFullName("CA[62]", RotaryMultiturnResolution);
            _paramsNames.Add("CA[62]");
        }

        private void UpdateResolutionMask()
        {
            var resolution = IsLinear ? 8 : Math.Min(RotaryMultiturnResolution, 8);
            // Sets the field directly, so no PropertyChanged is raised and the setter's checks do
            // not run again.
            _highBitsMask = (HighBitsMask)Math.Min((int)_highBitsMask, resolution);
        }

        protected override AutoPhasingID GetNoHallsCommutationMethod()
        {
            return AutoPhasingID.AbsoluteSerial;
        }
    }
}
