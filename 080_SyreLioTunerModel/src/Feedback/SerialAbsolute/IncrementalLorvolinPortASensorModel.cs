/*
 * Snaps loaded CA[59] widths to 13, 14, 17 or 20 bits and starts new defaults at 13 bits. Counts
 * per revolution use a decimal base for the 14-bit width and powers of two otherwise. When this is
 * the commutation sensor, saving writes CA[17] and CA[20], with different values in stepper axis
 * modes.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Core.Base.Strings;
    using SyreLio.Target.Model;

    /// <summary>
    /// Lorvolin incremental model on port A: no multiturn, no masked bits and a fixed 2500 clock.
    /// </summary>
    public class IncrementalLorvolinPortASensorModel : SerialAbsoluteSensorModel
    {
        public IncrementalLorvolinPortASensorModel()
            : base(SensorID.SerialPanasoniIncremental)
        {
        }

        public override bool SupportedByDriveVersion
        {
            get
            {
                // Available when no drive is selected or the drive is offline. Only a connected
                // drive is checked against the firmware threshold.
                return this.PageModel.ToolModel.SelectedDrive == null 
                       || !this.PageModel.ToolModel.SelectedDrive.Connected
                       || this.DriveVersion >= NotationConventions.LorvolinIncrementalFirmwareVersion;
            }
        }

        protected override void SerialAbsoluteAfterInit(bool initDefaults)
        {
            if (initDefaults)
            {
                this.HwSensorResolution = 13;
            }
        }

        protected override void SaveDigitalHalls()
        {
            if (this.IsCommutationSensor())
            {
                var digitalHallControl = 1;
                var incrementalTrigger = 3;

                // Stepper modes use 2 and 0 in place of 1 and 3. These two parameters are not
                // added to _paramsNames.
                if (GenericModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback || GenericModel.AxisControlConfig == AxisControlEnum.StepperNoFeedback)
                {
                    digitalHallControl = 2;
                    incrementalTrigger = 0;
                }

                this.PageModel.SafelyUpdateParamByFullName("CA[17]", digitalHallControl);
                this.PageModel.SafelyUpdateParamByFullName("CA[20]", incrementalTrigger);
            }
        }

        protected override void SetResolutions(int ca58, int ca59, int ca61, int ca62)
        {
            this.RotaryMultiturnResolution = 0; 

            // 13, 14, 17 and 20 are kept. Below 13 gives 13, 15 or 16 gives 14, and 18, 19 or
            // above 20 gives 17. ca58 and ca62 are ignored.
            var hwSensorResolution = (ca59 == 13 || ca59 == 17) ? ca59
                                                                : (ca59 == 14 || ca59 == 20) ? ca59
                                                                                             : (ca59 >= 13) ? (ca59 <= 17) ? 14 : 17 : 13;

            this.HwSensorResolution = hwSensorResolution;
            this.HighBitsMask = HighBitsMask.F0;
            this.CA61 = ca61;
            this.CalculateCountsPerRevolution();
        }

        protected override void CalculateCountsPerRevolution()
        {
            // 14 bits count as 10000 per turn, halved per CA61 step, so CA61 2 gives 2500. Other
            // widths are powers of two: 17 bits with CA61 2 gives 32768.
            this.CountsPerRevolution = this.HwSensorResolution == 14 ? (10000 >> this.CA61)
                                                                     : (int)System.Math.Pow(2, this.HwSensorResolution - this.CA61);
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            // The CA[36] value is ignored.
            this.ClockFrequency = ClockFrequency.F2500;
        }
    }
}
