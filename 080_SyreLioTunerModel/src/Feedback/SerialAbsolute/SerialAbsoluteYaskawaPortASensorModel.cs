/*
 * Models a Yaskawa serial absolute sensor whose encoder type, held in bits 2 and 6 of CA[60],
 * drives most other settings. Loading picks Absolute when bit 2 is set, else Incremental3 when bit
 * 6 is set, else Incremental. SetHwSensorResolution validates CA[59] against that type, so its
 * result depends on the type being loaded first. Outside init, changing the type resets the
 * hardware resolution, clears multiturn settings for the incremental types and rewrites CA[17] and
 * CA[20]. Clock, filter and communication time are fixed, and counts per revolution are not
 * recalculated during init.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;
    using System;

    public class SerialAbsoluteYaskawaPortASensorModel : SerialAbsoluteSensorModel
    {
        YaskawaEncoderType _encoderType;

        public SerialAbsoluteYaskawaPortASensorModel()
            : base(SensorID.SerialAbsoluteYaskawaPortA)
        { }

        public YaskawaEncoderType EncoderType
        {
            get { return _encoderType; }
            set
            {
                if (_encoderType != value)
                {
                    _encoderType = value;

                    // During init the type is only recorded, so loading CA[60] neither changes
                    // HwSensorResolution nor writes CA[17] and CA[20].
                    if (OnInit == false)
                    {
                        // Yaskawa absolute sensor specific
                        HwSensorResolution = _encoderType == YaskawaEncoderType.Absolute ? 16 : 13;
                        
                        // Both incremental types get 13 bits above and lose multiturn resolution
                        // and the high-bits mask here. Absolute gets 16 bits and keeps them.
                        if (_encoderType == YaskawaEncoderType.Incremental || _encoderType == YaskawaEncoderType.Incremental3)
                        {
                            RotaryMultiturnResolution = 0;
                            HighBitsMask = HighBitsMask.F0;
                        }

                        SaveDigitalHalls();
                    }

                    OnPropertyChanged("EncoderType", true);
                }
            }
        }

        protected override void SetSensorSpecificConfiguration(Int32 ca60)
        {
            // k stands for the position of MSB (CA[60] bit number) 
            const int k_encoderTypeWithJapanTamagawa = 2;
            const int k_encoderType3 = 6;

            // Bit 2 is tested first, so a set bit 2 means Absolute even when bit 6 is also set.
            if (ModelUtils.GetBit(ca60, k_encoderTypeWithJapanTamagawa))
            {
                EncoderType = YaskawaEncoderType.Absolute;
            }
            else if (ModelUtils.GetBit(ca60, k_encoderType3))
            {
                EncoderType = YaskawaEncoderType.Incremental3;
            }
            else
            {
                EncoderType = YaskawaEncoderType.Incremental;
            }
        }

        protected override void SaveSensorSpecificConfiguration(ref Int32 ca60)
        {
            // k stands for the position of MSB (CA[60] bit number) 
            const int k_encoderTypeWithJapanTamagawa = 2;
            const int k_encoderType3 = 6;

            // For Absolute, bit 6 is left as it was; the load ignores it because bit 2 is tested
            // first.
            if (EncoderType == YaskawaEncoderType.Absolute)
            {
                ModelUtils.SetBit(ref ca60, k_encoderTypeWithJapanTamagawa);
            }
            else
            {
                // Every non-Absolute type clears bit 2, and bit 6 is then set only for
                // Incremental3.
                ModelUtils.ClearBit(ref ca60, k_encoderTypeWithJapanTamagawa);

                if (EncoderType == YaskawaEncoderType.Incremental3)
                {
                    ModelUtils.SetBit(ref ca60, k_encoderType3);
                }
                else
                {
                    ModelUtils.ClearBit(ref ca60, k_encoderType3);
                }
            }
        }

        protected override SerialDataPolling GetDataPollingForTSBetween100And60()
        {
            return SerialDataPolling.EveryTwoTS;
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            // Incremental and Absolute each accept a fixed set of CA[59] values. Any other value
            // becomes that type's default, the same 13 or 16 that the EncoderType setter assigns.
            if (EncoderType == YaskawaEncoderType.Incremental)
            {
                // CA[59] = 13, 17 or 19
                switch (ca59)
                {
                    case 13:
                    case 17:
                    case 19:
                        break;
                    default:
                        ca59 = 13;
                        break;
                }
            }
            else if (EncoderType == YaskawaEncoderType.Absolute)
            {
                // CA[59] = 16, 17 or 20
                if (ca59 != 16 && ca59 != 17 && ca59 != 20)
                {
                    ca59 = 16;
                }
            }
            else
            {
                // CA[59] = 8 - 20
                if (ca59 < 8)
                {
                    // Incremental3 is clamped rather than reset: 5 becomes 8 and 24 becomes 20.
                    ca59 = 8;
                }
                else if (ca59 > 20)
                {
                    ca59 = 20;
                }
            }

            HwSensorResolution = ca59;
        }

        protected override void SetCommunicationParameters(bool initDefaults)
        {
            // Clock and filter are fixed whether or not defaults are being restored, and the base
            // implementation is never called.
            ClockFrequency = ClockFrequency.F1250; // CA[36] = 12,500,000
            InputFilter = 53;   // 1 * (53 + 3) = 0,44 usec
        }

        protected override void SaveDigitalHalls()
        {
            // chech if the sensor is commutation or feedback
            if (IsCommutationSensor())
            {
                // Non-stepper Incremental and Incremental3 keep 1 and 2. The stepper check comes
                // first, so an Absolute encoder on a stepper axis gets 2 and 0, not 5 and 0.
                int ca17 = 1;
                int ca20 = 2;

                if (GenericModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback ||
                    GenericModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback)
                {
                    ca17 = 2;
                    ca20 = 0;
                }
                else if (EncoderType == YaskawaEncoderType.Absolute)
                {
                    ca17 = 5;
                    ca20 = 0;
                }

                // Only the commutation sensor reaches these writes; a feedback-only sensor leaves
                // CA[17] and CA[20] untouched.
                PageModel.SafelyUpdateParamByFullName("CA[17]", ca17);
                PageModel.SafelyUpdateParamByFullName("CA[20]", ca20);
            }
        }

        public override void UpdateCA95()
        {
            // The same value is used for every encoder type and ignores all other settings.
            CommunicationTime = 79;
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            // Counts per revolution are taken from the Z value, cast to int.
            CountsPerRevolution = (int)GetZValue();
        }

        protected override void CalculateCountsPerRevolution()
        {
            // While OnInit is true nothing is recalculated and CountsPerRevolution keeps its
            // current value. SerialAbsoluteAfterInit calls the base method directly to get past
            // this guard.
            if (OnInit == false)
            {
                base.CalculateCountsPerRevolution();
            }
        }

        protected override void SerialAbsoluteAfterInit(bool initDefaults)
        {
            // A normal init keeps the loaded counts; only a reset to defaults recalculates them.
            if (initDefaults == true)
            {
                // after reset to default retieve the counts per rev from drive. Set to 0 for multiturn
                base.CalculateCountsPerRevolution();
            }
        }
    }
}
