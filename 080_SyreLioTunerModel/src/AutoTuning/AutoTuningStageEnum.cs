/*
 * Stages of auto-tuning in order from Idle (0) through VPDesign (7), with Unknown last at 8.
 */
namespace SyreLio.Tuner.Model.AutoTuning
{
    public enum AutoTuningStageEnum
    {
        Idle,
        Initialization,
        CurrentIdentification,
        CurrentDesign,
        SensorCalibration,
        Commutation,
        VPIdentification,
        VPDesign,
        Unknown
    }
}
