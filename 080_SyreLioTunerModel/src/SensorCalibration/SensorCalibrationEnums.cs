/*
 * Outcome codes for a sensor-calibration simulation calculation and for the excitation calibration
 * steps.
 */
namespace SyreLio.Tuner.Model.SensorCalibration
{
    public enum CalcSimResult
    {
        MotionError,
        ParameterError,
        Successful
    }

    public enum ExcitationCalibrationStatus
    {
        Init,
        CommunicationFail,
        WaitRecordingError,
        DataUploadError,
        AmpTooLow,
        FinishedSuccessful
    }
}
