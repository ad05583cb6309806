/*
 * Models a BiSS sensor of the general protocol on port A by specialising the generic serial
 * protocol base. Bits 5 and 4 of CA[60] are loaded into ResolutionType and BissMode and written
 * back from them. Protocol, LSB and error-bit values read from the drive are forced into fixed
 * ranges before they are stored. ResolutionType then decides the software resolution, the
 * high-bits mask and the multiturn resolution, and whether counts per revolution are calculated
 * here or kept as read and also saved to CA[96].
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Core.Base.Strings;
    using SyreLio.Target.Model;
    using System;

    public class SerialAbsoluteBiSSGeneralPortASensorModel : GenericProtocolSerialSensorModel
    {
        GenBissResolutionType _resolutionType;
        GenBissMode _bissMode;

        public SerialAbsoluteBiSSGeneralPortASensorModel()
            : base(SensorID.SerialAbsoluteBiSSGeneralPortA)
        { }

        public GenBissResolutionType ResolutionType
        {
            // The stored choice is ignored, not cleared, while the sensor is linear or lacks
            // serial data polling, so a later switch to a rotary polling setup brings it back.
            get
            {
                // resolution type is relevant only for rotary motor, and only in combination with SPI Data polling
                if (IsLinear || SupportSerialDataPolling() == false)
                {
                    return GenBissResolutionType.Binary;
                }

                return _resolutionType;
            }
            set
            {
                // The new value is compared against the field, not the getter. On a linear sensor,
                // assigning Binary over a stored NonBinary therefore still runs the Binary branch
                // below.
                if (value != _resolutionType)
                {
                    _resolutionType = value;

                    // NonBinary drops the bit limit: the software resolution follows the full
                    // hardware resolution, and the high-bits mask and multiturn resolution are
                    // reset.
                    if(_resolutionType == GenBissResolutionType.NonBinary)
                    {
                        SwSensorResolution = HwSensorResolution;
                        this.HighBitsMask = HighBitsMask.F0;
                        RotaryMultiturnResolution = 0;
                    }
                    else
                    {
                        int maxBits = 30; // for CA[59] > 17 the MSB always is 39 (BiSS) or 43 (SSI) or 47 (BiSS + SSI). 47-17 = 30.
                        if (IsCommutationSensor() == false || IsLinear)
                        {
                            maxBits = 32; // linear and auxilary BiSS not part of the addidtion
                        }
                        // Example: a rotary commutation sensor with HwSensorResolution 36 and
                        // SwSensorResolution 34 gets a cap of 30 and is cut to 30. With
                        // HwSensorResolution 20 the cap is 20.
                        int maxResolution = Math.Min(HwSensorResolution, maxBits);

                        if (SwSensorResolution > maxResolution)
                        {
                            SwSensorResolution = maxResolution;
                        }

                        // The mask and counts are refreshed only in the Binary branch, after the
                        // clamp, so they see the final software resolution.
                        UpdateResolutionMask();
                        CalculateCountsPerRevolution();
                    }

                    OnPropertyChanged("ResolutionType", true);
                }
            }
        }

        public GenBissMode BissMode
        {
            get
            {
                return _bissMode;
            }
            set
            {
                if (value != _bissMode)
                {
                    _bissMode = value;
                    OnPropertyChanged("BissMode", true);
                }
            }
        }

        #region GenericProtocolSerialSensorModel abstract funcitons implementation

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(SerialAbsoluteBiSSGeneralPortASensorModel));
        
        protected override void SetSensorSpecificConfiguration(Int32 ca60)
        {
            // The enum value is the bit's weight: 32 when bit 5 is set and 16 when bit 4 is set,
            // otherwise 0. Assigning through the properties runs the ResolutionType side effects
            // whenever the loaded value differs from the stored one.
            ResolutionType = (GenBissResolutionType)(ModelUtils.GetBit(ca60, 5) == true ? 32 : 0);
            BissMode = (GenBissMode)(ModelUtils.GetBit(ca60, 4) == true ? 16 : 0);
        }

        protected override void SaveSensorSpecificConfiguration(ref Int32 ca60)
        {
            // Save tests for NonBinary and BMode, so a load-then-save round trip keeps the bits
            // only if those members equal 32 and 16. A linear sensor always clears bit 5 because
            // the getter reports Binary.
            if (ResolutionType == GenBissResolutionType.NonBinary)
            {
                ModelUtils.SetBit(ref ca60, 5);
            }
            else
            {
                ModelUtils.ClearBit(ref ca60, 5);
            }

            if (BissMode == GenBissMode.BMode)
            {
                ModelUtils.SetBit(ref ca60, 4);
            }
            else
            {
                ModelUtils.ClearBit(ref ca60, 4);
            }
        }

        protected override void CalculateCountsPerRevolution()
        {
            // calculate only for binary, CA[96] relevant only for non-binary resolution type
            if (ResolutionType == 0)
            {
                base.CalculateCountsPerRevolution();
            }
        }

        protected override void LoadCountsPerRevolutionValue()
        {
            CountsPerRevolution = (int) GetZValue();
        }

        protected override void SetProtocolBits(int prtclBits, int positionLSBNumber)
        {
            // prtcl bit must be at least HwResolution + 8
            if (prtclBits > 64 || prtclBits < 8)
            {
                // Example: a read value of 70 or 4 with HwSensorResolution 26 becomes 34; values
                // from 8 to 64 pass through unchanged.
                prtclBits = HwSensorResolution + 8;
            }
            ProtocolBits = prtclBits;

            if (positionLSBNumber > 56 || positionLSBNumber < 0) // position LSB limit is 56
            {
                // LSB positions above 56 or below 0 fall back to 8.
                positionLSBNumber = 8;
            }

            PositionLSBNumber = positionLSBNumber;
        }

        protected override void SetErrorBits(int errorBitNumber, int errorBitLogic)
        {
            if (errorBitNumber > 63 || errorBitNumber < -1)
            {
                // Any number outside -1 to 63 becomes -1.
                errorBitNumber = -1;
            }
            ErrorBitNumber = errorBitNumber;

            if (errorBitLogic != 0 && errorBitLogic != 1)
            {
                errorBitLogic = 0;
            }
            // The logic is stored inverted: a raw 0 becomes enum value 1 and a raw 1 becomes 0.
            // SaveErrorBitsLogic applies 1 - x again, so the value written to CA[23] matches the
            // value read.
            ErrorBitLogic = (ErrorBitLogicEnum)(1 - errorBitLogic);
        }

        protected override void SaveErrorBitsLogic()
        {
            PageModel.SafelyUpdateParamByFullName("CA[23]", 1 - (int) ErrorBitLogic);
            // Every parameter written by these save overrides is also recorded in _paramsNames.
            _paramsNames.Add("CA[23]");
        }

        protected override void SaveCountsPerRevolutionValue()
        {
            // The Z value is saved for both resolution types. CA[96] is written only for
            // NonBinary, the type whose counts CalculateCountsPerRevolution leaves untouched.
            SaveZValue(CountsPerRevolution);

            if(ResolutionType == GenBissResolutionType.NonBinary)
            {
                PageModel.SafelyUpdateParamByFullName("CA[96]", CountsPerRevolution);
                _paramsNames.Add("CA[96]");
            }
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            switch (value)
            {
                case 12500000: // 12.5 MHz
                    ClockFrequency = ClockFrequency.F1250;
                    break;
                case 50000000: // 50 MHz
                    ClockFrequency = ClockFrequency.F5000;
                    break;
                // Any value other than 12.5 or 50 MHz, including unknown ones, selects F2500.
                case 25000000:
                default: // 25 MHz
                    ClockFrequency = ClockFrequency.F2500;
                    break;
            }
        }


        #endregion
    }
}
