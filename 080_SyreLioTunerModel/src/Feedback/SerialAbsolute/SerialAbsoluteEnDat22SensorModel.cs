/*
 * Models an EnDat 2.2 serial absolute sensor. It takes CA[8] as a bitwise error mask, limits the
 * clock to two settings, and counts as supported whenever no drive is connected or the drive
 * firmware meets the EnDat 2.2 minimum.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Core.Base.Strings;
    using SyreLio.Target.Model;

    public class SerialAbsoluteEnDat22SensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteEnDat22SensorModel()
            : base(SensorID.SerialAbsoluteEnDat22)
        {
        }

        public override bool SupportErrorBitwiseMask
        {
            get { return true; }
        }

        public override bool SupportedByDriveVersion
        {
            get
            {
                // With no selected drive, or a disconnected one, the check passes before
                // DriveVersion is compared.
                if (PageModel.ToolModel.SelectedDrive == null || PageModel.ToolModel.SelectedDrive.Connected == false ||
                    DriveVersion >= NotationConventions.SerialEntDat2FirmwareVersion)
                {
                    return true;
                }

                return false;
            }
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            // only 2.5 / 5 MHz is supported
            switch (value)
            {
                case 25000000:
                    ClockFrequency = ClockFrequency.F2500;
                    break;
                // Every value except 25,000,000, including unknown ones, falls through to F5000.
                default:
                    ClockFrequency = ClockFrequency.F5000;
                    break;
            }
        }

        protected override void SetCommunicationParameters(bool initDefaults)
        {
            if (initDefaults)
            {
                InputFilter = 120; // 1 * (120 + 1) = 1 usec
                ClockFrequency = ClockFrequency.F5000; // CA[36] = 50,000,000
            }
            else
            {
                // Outside a reset to defaults, the base implementation sets the filter and clock.
                base.SetCommunicationParameters(initDefaults);
            }
        }

        protected override void SetErrorBitMask(int ca8)
        {
            // The whole CA[8] value is taken as the mask, with no range check.
            ErrorBitMask = ca8;
        }
    }
}
