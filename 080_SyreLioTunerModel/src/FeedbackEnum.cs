/*
 * Lists feedback arrangements: single, dual, none, and several special cases.
 */
namespace SyreLio.Tuner.Model
{
    public enum FeedbackEnum
    {
        Single,
        Dual,
        NoFeedback,
        SingleOrDualLoops,
        Motor_only,
        INCREMENTAL_ENCODER_AS_PRIMARY
    }
}
