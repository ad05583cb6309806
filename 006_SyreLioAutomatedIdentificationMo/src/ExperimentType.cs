/*
 * Lists the three experiment kinds the settings can select, fixed at values 0 to 2.
 */
namespace SyreLio.AutomatedIdentification.Model
{
    public enum ExperimentType
    {
        SineSweepIdentification = 0,
        FastIdentification = 1,
        ClosedLoopBodeVerification = 2
    }
}
