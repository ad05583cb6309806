namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// The kinds of axis setup the tuner can handle.
    /// </summary>
    public enum AxisControlEnum
    {
        SingleAxis,
        StepperNoFeedback,
        StepperWithFeedback,
        Gantry,
        Planar,
        Duet,
        Other,
		SynchronizedCurrent,
		VPFAmplifier
    }
}
